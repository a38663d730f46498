// Stand-in for the sensor maker's cloud: what it holds in memory (sensors with their certificates, versions and
// readings; each user's sensor settings; sign-in codes; SNS endpoints) and the tokens of its hosted sign-in
// (Cognito-style JWTs, HS256, whose "sub" is stable per account).
using System.Globalization;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Text.Json.Nodes;

namespace Cloud;

public record Reading(DateTime At, double Temperature, double Humidity, int Co2)
{
    // The shape of the app's DataClass.SensorData.
    public object Json() => new { datetime = Store.Text(At), Temperature, Humidity, CO2 = Co2 };
}

public class Sensor
{
    public string Id, Mac, CertificateId, CertificatePem, PrivateKey, Version, PendingUpdate, PreviousVersion;
    public DateTime LastSeen, OfflineFrom, OfflineUntil;
    public SortedList<DateTime, Reading> Readings = new();
}

// One user's settings of one sensor (the app's DataClass.SensorSettings).
public class Setting
{
    public string name { get; set; }
    public string sensorId { get; set; }
    public string snsEndpointArn { get; set; }
    public int interval { get; set; }
    public int times { get; set; }
    public int state { get; set; }
    public long registered { get; set; }
    public int notify_temp { get; set; } = 28;
    public int notify_temp_time { get; set; } = 10;
    public bool notify_temp_on { get; set; }
    public int notify_co2 { get; set; } = 1000;
    public int notify_co2_time { get; set; } = 10;
    public bool notify_co2_on { get; set; }
    public Setting Copy() => (Setting)MemberwiseClone();
}

public class Store(int onlineSeconds, int updateSeconds)
{
    // Firmware of model "wfco2", oldest first: version and its build time.
    public static readonly List<(string version, int time)> Firmware = [("1.0.0", 1735689600), ("1.1.0", 1767225600)];
    public static readonly Dictionary<string, string> UpdateText = new()
    {
        ["1.0.0"] = "First release.",
        ["1.1.0"] = "Steadier CO2 readings; faster reconnection to the router.",
    };

    public readonly Dictionary<string, Sensor> Sensors = new();
    readonly Dictionary<string, Dictionary<string, Setting>> owners = new();
    readonly Dictionary<string, (string account, string redirect)> codes = new();
    readonly Dictionary<string, string> endpoints = new();

    public static string Text(DateTime t) => t.ToString("yyyy-MM-dd'T'HH:mm:ss", CultureInfo.InvariantCulture);

    // A time as written (a trailing Z or offset is not converted: the sensors' clocks are the phone's local time).
    public static bool TryTime(string s, out DateTime t)
    {
        bool ok = DateTimeOffset.TryParse(s, CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal, out var o);
        t = o.DateTime;
        return ok;
    }

    public static int VersionTime(string version) => Firmware.FirstOrDefault(f => f.version == version).time;

    public static string CsvKey(string id, DateTime day) => $"{id}/{day:yyyy-MM-dd}.csv";

    public Dictionary<string, Setting> SensorsOf(string sub) =>
        owners.TryGetValue(sub, out var d) ? d : owners[sub] = new Dictionary<string, Setting>();

    public bool Owns(string sub, string id, out Sensor s)
    {
        s = null;
        return SensorsOf(sub).ContainsKey(id) && Sensors.TryGetValue(id, out s);
    }

    public bool Online(Sensor s) =>
        s.LastSeen != default && (DateTime.UtcNow - s.LastSeen).TotalSeconds <= onlineSeconds
        && (DateTime.UtcNow < s.OfflineFrom || DateTime.UtcNow >= s.OfflineUntil);

    // The version the sensor runs now: the one before an update until it reboots
    public static string RunningVersion(Sensor s) => DateTime.UtcNow < s.OfflineFrom ? s.PreviousVersion : s.Version;

    // The sensor fetches the latest firmware for 2 s, still online on its old version, then reboots into it: offline for
    // a while, and told of the update when it next publishes.
    public void StartUpdate(Sensor s)
    {
        s.PreviousVersion = s.Version;
        s.Version = s.PendingUpdate = Firmware[^1].version;
        s.OfflineFrom = DateTime.UtcNow.AddSeconds(2);
        s.OfflineUntil = s.OfflineFrom.AddSeconds(updateSeconds);
    }

    public Sensor SensorOfId(string id) => Sensors.TryGetValue(id, out var s) ? s : Sensors[id] = new Sensor { Id = id };

    // Each MAC address gets one sensor id and one certificate (a self-signed one with its RSA key, as PEM text).
    public Sensor SensorOfMac(string mac)
    {
        Sensor s = SensorOfId("wfco2_" + mac);
        if (s.CertificateId == null)
        {
            using var rsa = RSA.Create(2048);
            var req = new CertificateRequest("CN=" + s.Id, rsa, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
            using var cert = req.CreateSelfSigned(DateTimeOffset.UtcNow.AddDays(-1), DateTimeOffset.UtcNow.AddYears(30));
            s.Mac = mac;
            s.CertificateId = Convert.ToHexStringLower(SHA256.HashData(cert.RawData));
            s.CertificatePem = Convert.ToBase64String(Encoding.ASCII.GetBytes(cert.ExportCertificatePem()));
            s.PrivateKey = Convert.ToBase64String(Encoding.ASCII.GetBytes(rsa.ExportRSAPrivateKeyPem()));
        }
        return s;
    }

    // A day's readings of a sensor for the S3 key "{sensorId}/{yyyy-MM-dd}.csv"; null when there are none.
    public string Csv(string key)
    {
        string[] k = key.Split('/');
        if (k.Length != 2 || !Sensors.TryGetValue(k[0], out Sensor s) || !k[1].EndsWith(".csv")
            || !DateTime.TryParseExact(k[1][..^4], "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime day))
        {
            return null;
        }
        var rows = s.Readings.Values.Where(r => r.At.Date == day).Select(r =>
            string.Join(",", Text(r.At), r.Temperature.ToString(CultureInfo.InvariantCulture), r.Humidity.ToString(CultureInfo.InvariantCulture), r.Co2)).ToList();
        return rows.Count == 0 ? null : "datetime,temperature,humidity,co2\n" + string.Join("\n", rows) + "\n";
    }

    public string NewCode(string account, string redirect)
    {
        string code = Guid.NewGuid().ToString("N");
        lock (codes) codes[code] = (account, redirect);
        return code;
    }

    // A code is good once, and only with the redirect address it was issued for.
    public string TakeCode(string code, string redirect)
    {
        lock (codes)
        {
            return code != null && codes.Remove(code, out var c) && (redirect == null || redirect == c.redirect) ? c.account : null;
        }
    }

    // The same application and token give the same endpoint.
    public string Endpoint(string application, string token)
    {
        string arn = application.Replace(":app/", ":endpoint/") + "/" + new Guid(MD5.HashData(Encoding.UTF8.GetBytes(application + "|" + token)));
        lock (endpoints) endpoints[arn] = token;
        return arn;
    }
}

public static class Tokens
{
    public const int Lifetime = 3600;
    static readonly byte[] key = SHA256.HashData(Encoding.UTF8.GetBytes("wfco2 cloud stand-in signing key"));

    public static string Sub(string account) => new Guid(MD5.HashData(Encoding.UTF8.GetBytes("sub|" + account))).ToString();

    public static string Id(string account, string client) => Jwt(new JsonObject
    {
        ["sub"] = Sub(account), ["aud"] = client, ["token_use"] = "id", ["cognito:username"] = account,
        ["iat"] = Now(), ["exp"] = Now() + Lifetime,
    });

    public static string Access(string account, string client) => Jwt(new JsonObject
    {
        ["sub"] = Sub(account), ["client_id"] = client, ["token_use"] = "access", ["username"] = account,
        ["iat"] = Now(), ["exp"] = Now() + Lifetime,
    });

    public static string Refresh(string account)
    {
        string data = B64(Encoding.UTF8.GetBytes(account)) + "." + B64(RandomNumberGenerator.GetBytes(16));
        return data + "." + B64(HMACSHA256.HashData(key, Encoding.UTF8.GetBytes(data)));
    }

    public static string AccountOfRefresh(string token)
    {
        string[] p = token?.Split('.') ?? [];
        return p.Length == 3 && Signed(p) ? Encoding.UTF8.GetString(Convert.FromBase64String(Pad(p[0]))) : null;
    }

    // The "sub" of a valid, unexpired ID token; null for anything else.
    public static string SubjectOf(string token)
    {
        string[] p = token?.Split('.') ?? [];
        if (p.Length != 3 || !Signed(p))
        {
            return null;
        }
        var claims = JsonNode.Parse(Convert.FromBase64String(Pad(p[1])));
        return (string)claims["token_use"] == "id" && (long)claims["exp"] > Now() ? (string)claims["sub"] : null;
    }

    static long Now() => DateTimeOffset.UtcNow.ToUnixTimeSeconds();

    static string Jwt(JsonObject claims)
    {
        string data = B64(Encoding.UTF8.GetBytes("{\"alg\":\"HS256\",\"typ\":\"JWT\"}")) + "." + B64(Encoding.UTF8.GetBytes(claims.ToJsonString()));
        return data + "." + B64(HMACSHA256.HashData(key, Encoding.UTF8.GetBytes(data)));
    }

    static bool Signed(string[] p) =>
        CryptographicOperations.FixedTimeEquals(Encoding.ASCII.GetBytes(p[2]), Encoding.ASCII.GetBytes(B64(HMACSHA256.HashData(key, Encoding.UTF8.GetBytes(p[0] + "." + p[1])))));

    static string B64(byte[] b) => Convert.ToBase64String(b).TrimEnd('=').Replace('+', '-').Replace('/', '_');

    static string Pad(string s) => s.Replace('-', '+').Replace('_', '/').PadRight(s.Length + (4 - s.Length % 4) % 4, '=');
}
