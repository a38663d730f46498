// Stand-in for Xamarin.Essentials' Browser, Launcher and Share: the phone's browser, app launcher and share sheet.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Android.App;
using Android.Content;

namespace Xamarin.Essentials
{
    public static class Browser
    {
        // The browser loads only pages on this machine (loopback or 10.23.0.0/24), signed in as PHONE_BROWSER_ACCOUNT
        // (cookie account=<name>), and follows their redirects itself; a redirect to an app's scheme goes to the
        // activity that registers it as a new intent. Any other address is only printed, never fetched.
        public static Task OpenAsync(Uri uri, BrowserLaunchOptions options) => Task.Run(() => Show(uri));

        /// <summary>
        /// The options are ignored here, while Xamarin.Essentials uses them to pick the launch mode
        /// and toolbar colours; the task from OpenAsync ends only after this fetch or print is
        /// done, and errors are printed instead of faulting it.
        /// </summary>
        static async Task Show(Uri uri)
        {
            var account = Environment.GetEnvironmentVariable("PHONE_BROWSER_ACCOUNT");
            try
            {
                using (var http = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false, UseCookies = false, UseProxy = false }))
                {
                    for (int hops = 0; hops < 20; hops++)
                    {
                        if (uri.Scheme != Uri.UriSchemeHttp && uri.Scheme != Uri.UriSchemeHttps)
                        {
                            var intent = new Intent(Intent.ActionView, Android.Net.Uri.Parse(uri.OriginalString)).AddCategory(Intent.CategoryBrowsable);
                            Console.WriteLine(Phone.Deliver(intent) ? "[browser] -> " + uri.OriginalString : "[browser] " + uri.OriginalString + ": no app opens this address");
                            return;
                        }
                        if (!OnThisMachine(uri))
                        {
                            Console.WriteLine("[browser] " + uri);
                            return;
                        }
                        var request = new HttpRequestMessage(HttpMethod.Get, uri);
                        if (!string.IsNullOrEmpty(account))
                        {
                            request.Headers.Add("Cookie", "account=" + account);
                        }
                        using (var response = await http.SendAsync(request).ConfigureAwait(false))
                        {
                            var location = response.Headers.Location?.OriginalString;
                            if ((int)response.StatusCode / 100 == 3 && location != null)
                            {
                                uri = location.Contains("://") ? new Uri(location) : new Uri(uri, location);
                                continue;
                            }
                            var text = Regex.Replace(await response.Content.ReadAsStringAsync().ConfigureAwait(false), "<[^>]*>|\\s+", " ").Trim();
                            Console.WriteLine("[browser] " + uri + " (" + (int)response.StatusCode + ") " + (text.Length > 300 ? text.Substring(0, 300) + "..." : text));
                            return;
                        }
                    }
                    Console.WriteLine("[browser] " + uri + ": too many redirects");
                }
            }
            catch (Exception e)
            {
                Console.WriteLine("[browser] " + uri + ": " + e.Message);
            }
        }

        static bool OnThisMachine(Uri uri)
        {
            if (!IPAddress.TryParse(uri.Host, out var address))
            {
                return uri.Host == "localhost";
            }
            var bytes = address.GetAddressBytes();
            return IPAddress.IsLoopback(address) || bytes.Length == 4 && bytes[0] == 10 && bytes[1] == 23 && bytes[2] == 0;
        }
    }

    public class BrowserLaunchOptions
    {
        public BrowserLaunchMode LaunchMode { get; set; }
        public BrowserTitleMode TitleMode { get; set; }
        public System.Drawing.Color PreferredToolbarColor { get; set; }
        public System.Drawing.Color PreferredControlColor { get; set; }
    }

    public enum BrowserLaunchMode
    {
        SystemPreferred,
    }

    public enum BrowserTitleMode
    {
        Default,
        Show,
    }

    public static class Launcher
    {
        /// <summary>
        /// Unlike Xamarin.Essentials, which asks the phone to open the address in the app that
        /// handles it, this stub only prints it and completes at once.
        /// </summary>
        public static Task OpenAsync(string uri)
        {
            Console.WriteLine("[launcher] " + uri);
            return Task.CompletedTask;
        }
    }

    public static class Share
    {
        /// <summary>
        /// Xamarin.Essentials shows the system share sheet for the file; this stub only prints the
        /// title, content type and path, and ignores PresentationSourceBounds.
        /// </summary>
        public static Task RequestAsync(ShareFileRequest request)
        {
            Console.WriteLine("[share] " + request.Title + " (" + request.File.ContentType + "): " + request.File.FullPath);
            return Task.CompletedTask;
        }
    }

    public class ShareFileRequest
    {
        public string Title { get; set; }
        public ShareFile File { get; set; }
        public System.Drawing.Rectangle PresentationSourceBounds { get; set; }
    }

    public class ShareFile
    {
        static readonly Dictionary<string, string> types = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            [".csv"] = "text/csv",
            [".txt"] = "text/plain",
            [".png"] = "image/png",
            [".jpg"] = "image/jpeg",
            [".pdf"] = "application/pdf",
        };

        public ShareFile(string fullPath) { FullPath = fullPath; }
        public string FullPath { get; }
        public string ContentType => types.TryGetValue(Path.GetExtension(FullPath), out var type) ? type : "application/octet-stream";
    }
}
