// Test helpers: Phone drives the launcher (the phone with its text screen) as a user would; Cloud talks to the cloud
// stand-in over its real surfaces (hosted sign-in, REST API, sensor publish) as one account or as a sensor.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Newtonsoft.Json.Linq;
using Xunit;
using Xunit.Sdk;

namespace WiFiCO2Sensor.Tests
{
    // One run of the launcher with its own data folder, browser account and settings.
    sealed class Phone : IDisposable
    {
        static readonly string LauncherExe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Launcher.exe");
        readonly Process process;
        readonly StringBuilder output = new StringBuilder();
        int read;   // how far the commands have consumed the output

        public string DataFolder { get; }

        // settings: NAME=value pairs added to (or overriding) the environment the tests run in
        public Phone(string account, string dataFolder = null, params string[] settings)
        {
            DataFolder = dataFolder ?? NewFolder();
            var psi = new ProcessStartInfo("mono", "\"" + LauncherExe + "\"")
            {
                UseShellExecute = false,
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                StandardOutputEncoding = Encoding.UTF8,
            };
            psi.EnvironmentVariables["PHONE_DATA"] = DataFolder;
            psi.EnvironmentVariables["PHONE_BROWSER_ACCOUNT"] = account;
            psi.EnvironmentVariables["XDG_DATA_HOME"] = Path.Combine(DataFolder, "files");
            psi.EnvironmentVariables["LANG"] = "en_US.UTF-8";
            foreach (var s in settings)
            {
                psi.EnvironmentVariables[s.Substring(0, s.IndexOf('='))] = s.Substring(s.IndexOf('=') + 1);
            }
            process = new Process { StartInfo = psi };
            process.OutputDataReceived += (_, e) => Append(e.Data);
            process.ErrorDataReceived += (_, e) => Append(e.Data == null ? null : "(stderr) " + e.Data);
            process.Start();
            process.BeginOutputReadLine();
            process.BeginErrorReadLine();
            Screen = LastScreen(Wait("start", 60));
        }

        // Folders of this run, removed when the run ends
        static readonly string Root = Path.Combine(Path.GetTempPath(), "wfco2-tests-" + Process.GetCurrentProcess().Id);

        static Phone()
        {
            EventHandler remove = (_, __) =>
            {
                try
                {
                    Directory.Delete(Root, true);
                }
                catch (Exception)
                {
                }
            };
            AppDomain.CurrentDomain.DomainUnload += remove;
            AppDomain.CurrentDomain.ProcessExit += remove;
        }

        public static string NewFolder()
        {
            var dir = Path.Combine(Root, Guid.NewGuid().ToString("N").Substring(0, 12));
            Directory.CreateDirectory(dir);
            return dir;
        }

        // The last screen printed
        public string Screen { get; private set; }

        public string Output
        {
            get { lock (output) return output.ToString(); }
        }

        void Append(string line)
        {
            if (line == null) return;
            lock (output)
            {
                output.Append(line).Append('\n');
                Monitor.PulseAll(output);
            }
        }

        // Runs a text-screen command; returns what was printed since the previous command ended, up to its end.
        // A command the screen cannot carry out, or an exception in the app's main loop, fails the test.
        public string Do(string command, int timeoutSeconds = 30)
        {
            process.StandardInput.WriteLine(command);
            process.StandardInput.Flush();
            var text = Wait(command, timeoutSeconds);
            if (text.Contains("! error:") || text.Contains("! exception:"))
            {
                throw new XunitException("'" + command + "' failed:\n" + text);
            }
            Screen = LastScreen(text) ?? Screen;
            return text;
        }

        // Waits until text is on screen (at most seconds)
        public string Until(string text, int seconds) => Do("until " + text + " " + seconds, seconds + 30);

        string Wait(string command, int timeoutSeconds)
        {
            var marker = "--- done: " + command + " ---\n";
            var end = DateTime.UtcNow.AddSeconds(timeoutSeconds);
            lock (output)
            {
                while (true)
                {
                    var all = output.ToString();
                    int at = all.IndexOf(marker, read, StringComparison.Ordinal);
                    if (at >= 0)
                    {
                        var text = all.Substring(read, at - read);
                        read = at + marker.Length;
                        return text;
                    }
                    if (process.HasExited && end > DateTime.UtcNow.AddSeconds(2))
                    {
                        end = DateTime.UtcNow.AddSeconds(2);    // what is left of its output is still coming in
                    }
                    var left = end - DateTime.UtcNow;
                    if (left <= TimeSpan.Zero)
                    {
                        throw new XunitException("no end of '" + command + "' after " + timeoutSeconds + " s:\n" + all.Substring(read));
                    }
                    Monitor.Wait(output, left < TimeSpan.FromSeconds(1) ? left : TimeSpan.FromSeconds(1));
                }
            }
        }

        static string LastScreen(string text)
        {
            int start = text.LastIndexOf("=== SCREEN", StringComparison.Ordinal);
            int end = start < 0 ? -1 : text.IndexOf("=== END ===", start, StringComparison.Ordinal);
            return end < 0 ? null : text.Substring(start, end - start);
        }

        // Waits until the phone's output (screen or what it prints: shares, notifications, logs) holds text
        public string WaitOutput(string text, int seconds)
        {
            var end = DateTime.UtcNow.AddSeconds(seconds);
            lock (output)
            {
                while (!output.ToString().Contains(text))
                {
                    if (DateTime.UtcNow > end)
                    {
                        throw new XunitException("'" + text + "' not printed after " + seconds + " s:\n" + output);
                    }
                    Monitor.Wait(output, 500);
                }
                return output.ToString();
            }
        }

        // The number of the list row on screen that shows text
        public int Row(string text)
        {
            var m = Regex.Match(Screen, @"^  (\d+)\. .*" + Regex.Escape(text), RegexOptions.Multiline);
            Assert.True(m.Success, "no list row shows '" + text + "':\n" + Screen);
            return int.Parse(m.Groups[1].Value);
        }

        public void Select(string rowText) => Do("select " + Row(rowText));

        // Application.Properties as the phone keeps them (the property store in its data folder)
        public string Property(string key) => Property(DataFolder, key);

        public static string Property(string dataFolder, string key)
        {
            var file = Directory.GetFiles(dataFolder, "PropertyStore*").Single();
            var m = Regex.Match(File.ReadAllText(file), "<Key>" + Regex.Escape(key) + "</Key><Value[^>]*>([^<]*)</Value>");
            return m.Success ? m.Groups[1].Value : null;
        }

        // Quits (the app sleeps and keeps its properties) and waits for the launcher to end
        public void Quit()
        {
            if (!process.HasExited)
            {
                process.StandardInput.WriteLine("quit");
                process.StandardInput.Close();
                process.WaitForExit(20000);
            }
        }

        public void Dispose()
        {
            try
            {
                Quit();
            }
            catch (Exception)
            {
            }
            if (!process.HasExited)
            {
                process.Kill();
                process.WaitForExit(5000);
            }
        }
    }

    // One account on the cloud stand-in, signed in through the hosted sign-in as the phone's browser would be.
    sealed class Cloud
    {
        public static readonly string Api = Setting("WFCO2HOST", "http://10.23.0.1:8080/prod");
        static readonly string Root = Api.Substring(0, Api.LastIndexOf('/'));
        static readonly HttpClient http = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false, UseCookies = false });
        const string Redirect = "sensorapp://redirect";

        public string Account { get; }
        public string IdToken { get; }
        public string Sub { get; }

        public Cloud(string account)
        {
            Account = account;
            var token = JObject.Parse(Send(HttpMethod.Post, Setting("URI_COGNITO_SNS_TOKEN", Root + "/oauth2/token"), null,
                new FormUrlEncodedContent(new Dictionary<string, string>
                {
                    ["grant_type"] = "authorization_code", ["code"] = Code(account), ["redirect_uri"] = Redirect, ["client_id"] = "tests",
                })));
            IdToken = (string)token["id_token"];
            var payload = IdToken.Split('.')[1].Replace('-', '+').Replace('_', '/');
            Sub = (string)JObject.Parse(Encoding.UTF8.GetString(Convert.FromBase64String(payload.PadRight(payload.Length + (4 - payload.Length % 4) % 4, '='))))["sub"];
        }

        // A unique account name for one test
        public static string NewAccount(string test) => test + "-" + Guid.NewGuid().ToString("N").Substring(0, 8);

        static string Setting(string name, string fallback) => Environment.GetEnvironmentVariable(name) ?? fallback;

        // An authorization code of the hosted sign-in for the account the browser is signed in as
        public static string Code(string account)
        {
            var request = new HttpRequestMessage(HttpMethod.Get, Setting("URI_COGNITO_SNS_LOGIN", Root + "/login")
                + "?client_id=tests&redirect_uri=" + Redirect + "&response_type=code");
            request.Headers.Add("Cookie", "account=" + account);
            using (var response = http.SendAsync(request).Result)
            {
                var location = response.Headers.Location?.OriginalString ?? throw new XunitException("sign-in gave no redirect");
                return location.Substring(location.IndexOf("code=", StringComparison.Ordinal) + 5);
            }
        }

        static string Send(HttpMethod method, string url, string token, HttpContent body = null)
        {
            var request = new HttpRequestMessage(method, url) { Content = body };
            if (token != null)
            {
                request.Headers.TryAddWithoutValidation("Authorization", token);
            }
            using (var response = http.SendAsync(request).Result)
            {
                return response.Content.ReadAsStringAsync().Result;
            }
        }

        static StringContent Json(object body) => new StringContent(JObject.FromObject(body).ToString(), Encoding.UTF8, "application/json");

        public JObject Get(string path) => JObject.Parse(Send(HttpMethod.Get, Api + path, IdToken));

        public JObject Delete(string path) => JObject.Parse(Send(HttpMethod.Delete, Api + path, IdToken));

        // This account's sensors: id -> settings
        public JObject Sensors() => (JObject)Get("/sensors")["sensors"];

        // Registers a new sensor (a MAC address of its own) under this account; publishes its version when given
        public string AddSensor(string name, string version = "1.0.0")
        {
            var mac = Guid.NewGuid().ToString("N").Substring(0, 12);
            var cert = Get("/sensors/cert?mac=" + mac);
            var id = (string)cert["sensorId"];
            var res = JObject.Parse(Send(HttpMethod.Post, Api + "/sensors", IdToken,
                Json(new { sensorId = id, mac, certificateId = (string)cert["certificateId"], name })));
            Assert.Equal(20000, (int)res["errorCode"]);
            if (version != null)
            {
                Publish(id, "version", new { WFCO2ID = id, version });
            }
            return id;
        }

        // The sensor publishes a reading, as the sensor stand-in does
        public static void Reading(string sensorId, DateTime at, double temperature, double humidity, int co2) =>
            Publish(sensorId, "data", new { WFCO2ID = sensorId, datetime = at.ToString("yyyy-MM-ddTHH:mm:ss", CultureInfo.InvariantCulture), temperature, humidity, co2 });

        static void Publish(string sensorId, string kind, object body) =>
            Send(HttpMethod.Post, Root + "/topics/airmil2w/" + sensorId + "/" + kind, null, Json(body));

        // Polls the cloud until what holds (at most seconds)
        public static void Eventually(Func<bool> what, int seconds, string message)
        {
            var end = DateTime.UtcNow.AddSeconds(seconds);
            while (!what())
            {
                Assert.True(DateTime.UtcNow < end, message);
                Thread.Sleep(200);
            }
        }

        // The firmware version the cloud reports for a sensor (null: offline)
        public string Version(string sensorId) => (string)Get("/version/sensors/" + sensorId)["version"];

        // The endpoint the cloud's push service holds for a platform application and device token
        public static string Endpoint(string application, string token)
        {
            var xml = Send(HttpMethod.Post, Root + "/", null, new FormUrlEncodedContent(new Dictionary<string, string>
            {
                ["Action"] = "CreatePlatformEndpoint", ["PlatformApplicationArn"] = application, ["Token"] = token,
            }));
            return Regex.Match(xml, "<EndpointArn>([^<]*)</EndpointArn>").Groups[1].Value;
        }
    }
}
