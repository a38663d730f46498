// Stand-in for the sensor maker's cloud (AWS: Cognito hosted sign-in, API Gateway REST API "prod", S3 bucket of daily
// CSV files, SNS push endpoints, IoT publish) as the app and the sensor stand-in use it. One HTTP server holding
// everything in memory; every answer is computed from what it holds. Settings: CLOUD_LISTEN (http://10.23.0.1:8080),
// CLOUD_ONLINE_SECONDS (300: a sensor that published within this long is online), CLOUD_UPDATE_SECONDS (5: a firmware
// update keeps the sensor offline this long, after 2 s still on its old version).
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using Cloud;

var builder = WebApplication.CreateBuilder(args);
builder.Logging.SetMinimumLevel(LogLevel.Warning);
builder.WebHost.UseUrls(Environment.GetEnvironmentVariable("CLOUD_LISTEN") ?? "http://10.23.0.1:8080");
builder.Services.ConfigureHttpJsonOptions(o => o.SerializerOptions.PropertyNamingPolicy = null);
var app = builder.Build();
var db = new Store(int.Parse(Environment.GetEnvironmentVariable("CLOUD_ONLINE_SECONDS") ?? "300"),
    int.Parse(Environment.GetEnvironmentVariable("CLOUD_UPDATE_SECONDS") ?? "5"));
const string Bucket = "wfco2logs-csv";
const int Ok = 20000;

app.Use(async (ctx, next) =>
{
    await next();
    Console.WriteLine($"cloud: {ctx.Request.Method} {ctx.Request.Path}{ctx.Request.QueryString} -> {ctx.Response.StatusCode}");
});

// ---- internet check, SNS (Query API)
app.MapGet("/", () => Results.Text("OK"));
app.MapPost("/", async (HttpRequest req) =>
{
    var f = await req.ReadFormAsync();
    // Only CreatePlatformEndpoint is served, and the request's signature is never checked as SNS
    // would check it; any other action gets this 400 error.
    if (f["Action"] != "CreatePlatformEndpoint" || string.IsNullOrEmpty(f["Token"]) || string.IsNullOrEmpty(f["PlatformApplicationArn"]))
    {
        return Results.Text("<ErrorResponse><Error><Type>Sender</Type><Code>InvalidParameter</Code><Message>Unsupported request</Message></Error></ErrorResponse>", "text/xml", statusCode: 400);
    }
    string arn = db.Endpoint(f["PlatformApplicationArn"], f["Token"]);
    return Results.Text($"<CreatePlatformEndpointResponse xmlns=\"http://sns.amazonaws.com/doc/2010-03-31/\"><CreatePlatformEndpointResult><EndpointArn>{arn}</EndpointArn></CreatePlatformEndpointResult><ResponseMetadata><RequestId>{Guid.NewGuid()}</RequestId></ResponseMetadata></CreatePlatformEndpointResponse>", "text/xml");
});

// ---- hosted sign-in
app.MapGet("/login", (HttpRequest req) =>
{
    string redirect = req.Query["redirect_uri"], account = req.Cookies["account"];
    if (req.Query["response_type"] != "code" || string.IsNullOrEmpty(redirect))
    {
        return Results.BadRequest("invalid_request");
    }
    if (string.IsNullOrEmpty(account))
    {
        return Results.Content("<html><body><h1>Sign in</h1><p>No account is signed in on this browser.</p></body></html>", "text/html");
    }
    // Unlike Cognito's hosted UI, client_id is not checked here. The account comes from a cookie
    // instead of a sign-in form.
    return Results.Redirect(redirect + "?code=" + db.NewCode(account, redirect));
});
app.MapPost("/oauth2/token", async (HttpRequest req) =>
{
    var f = await req.ReadFormAsync();
    string account = f["grant_type"].ToString() switch
    {
        "authorization_code" => db.TakeCode(f["code"], f["redirect_uri"]),
        "refresh_token" => Tokens.AccountOfRefresh(f["refresh_token"]),
        _ => null,
    };
    if (account == null)
    {
        return Results.Json(new { error = "invalid_grant" }, statusCode: 400);
    }
    // Cognito answers a refresh grant without a new refresh_token; here the one sent is echoed
    // back. The client_id is never verified.
    string refresh = f["grant_type"] == "refresh_token" ? f["refresh_token"].ToString() : Tokens.Refresh(account);
    return Results.Json(new { id_token = Tokens.Id(account, f["client_id"]), access_token = Tokens.Access(account, f["client_id"]),
        refresh_token = refresh, expires_in = Tokens.Lifetime, token_type = "Bearer" });
});

// ---- REST API (API Gateway stage "prod"), authorised by the raw ID token
var api = app.MapGroup("/prod").AddEndpointFilter(async (ctx, next) =>
{
    string sub = Tokens.SubjectOf(ctx.HttpContext.Request.Headers.Authorization);
    if (sub == null)
    {
        return Fail(401, "Unauthorized");
    }
    ctx.HttpContext.Items["sub"] = sub;
    return await next(ctx);
});
string Sub(HttpContext c) => (string)c.Items["sub"];
IResult Fail(int status, string message) => Results.Json(new { errorCode = status * 100, message }, statusCode: status);

api.MapGet("/sensors", (HttpContext c) =>
{
    lock (db) return Results.Json(new { errorCode = Ok, message = "OK", sensors = db.SensorsOf(Sub(c)) });
});
api.MapPost("/sensors", async (HttpContext c) =>
{
    var b = await JsonNode.ParseAsync(c.Request.Body);
    string id = (string)b?["sensorId"];
    lock (db)
    {
        if (id == null || !db.Sensors.TryGetValue(id, out Sensor s) || s.Mac != (string)b["mac"] || s.CertificateId != (string)b["certificateId"])
        {
            return Fail(400, "Unknown sensor, MAC address or certificate");
        }
        var mine = db.SensorsOf(Sub(c));
        var set = mine.TryGetValue(id, out var old) ? old : new Setting { sensorId = id, registered = DateTimeOffset.UtcNow.ToUnixTimeSeconds() };
        set.name = (string)b["name"];
        set.snsEndpointArn = (string)b["snsEndpointArn"];
        set.interval = (int?)b["interval"] ?? 0;
        set.times = (int?)b["times"] ?? 0;
        set.state = (int?)b["state"] ?? 0;
        mine[id] = set;
        return Results.Json(new { errorCode = Ok, message = "OK", sensorId = id });
    }
});
api.MapGet("/sensors/cert", (string mac) =>
{
    if (mac == null || mac.Length != 12 || !mac.All(Uri.IsHexDigit))
    {
        return Fail(400, "Invalid MAC address");
    }
    lock (db)
    {
        Sensor s = db.SensorOfMac(mac.ToLowerInvariant());
        return Results.Json(new { errorCode = Ok, message = "OK", sensorId = s.Id, certificateId = s.CertificateId,
            certificatePem = s.CertificatePem, privateKey = s.PrivateKey });
    }
});
api.MapMethods("/sensors/{id}", new[] { "PATCH" }, async (HttpContext c, string id) =>
{
    var b = await JsonSerializer.DeserializeAsync<Setting>(c.Request.Body);
    lock (db)
    {
        if (b == null || !db.SensorsOf(Sub(c)).TryGetValue(id, out Setting set))
        {
            return Fail(404, "No such sensor");
        }
        (set.name, set.snsEndpointArn, set.interval, set.times, set.state) = (b.name, b.snsEndpointArn, b.interval, b.times, b.state);
        (set.notify_temp, set.notify_temp_time, set.notify_temp_on) = (b.notify_temp, b.notify_temp_time, b.notify_temp_on);
        (set.notify_co2, set.notify_co2_time, set.notify_co2_on) = (b.notify_co2, b.notify_co2_time, b.notify_co2_on);
        return Results.Json(new { errorCode = Ok, message = "OK", sensorId = id });
    }
});
api.MapDelete("/sensors/{id}", (HttpContext c, string id) =>
{
    lock (db) return db.SensorsOf(Sub(c)).Remove(id) ? Results.Json(new { errorCode = Ok, message = "OK", sensorId = id }) : Fail(404, "No such sensor");
});
api.MapPost("/sensors/{id}/update", (HttpContext c, string id) =>
{
    lock (db)
    {
        if (!db.SensorsOf(Sub(c)).ContainsKey(id))
        {
            return Fail(404, "No such sensor");
        }
        Sensor s = db.Sensors[id];
        if (!db.Online(s))
        {
            return Fail(409, "The sensor is offline");
        }
        db.StartUpdate(s);
        return Results.Json(new { errorCode = Ok, message = "OK", sensorId = id });
    }
});

// readings
api.MapGet("/data/{id}/now", (HttpContext c, string id) =>
{
    lock (db)
    {
        if (!db.Owns(Sub(c), id, out Sensor s))
        {
            return Fail(404, "No such sensor");
        }
        Reading r = db.Online(s) && s.Readings.Count > 0 ? s.Readings.Values[^1] : null;
        return Results.Json(new { errorCode = Ok, message = "OK", finishCode = 0, time = Store.Text(DateTime.Now), sensor = r?.Json() });
    }
});
api.MapGet("/data/{id}/day", (HttpContext c, string id, string start, string end) =>
{
    lock (db)
    {
        if (!db.Owns(Sub(c), id, out Sensor s))
        {
            return Fail(404, "No such sensor");
        }
        DateTime from = default, to = default;
        if ((start != null && !Store.TryTime(start, out from)) || (end != null && !Store.TryTime(end, out to)))
        {
            return Fail(400, "Invalid start or end");
        }
        // Without a range: the calendar day of the newest reading; a missing bound or an end at midnight: up to that day's end.
        from = start != null ? from : end != null ? to.Date : s.Readings.Count > 0 ? s.Readings.Keys[^1].Date : DateTime.Today;
        to = end != null && to.TimeOfDay != TimeSpan.Zero ? to : (end != null ? to : from).Date.AddDays(1).AddTicks(-1);
        var data = s.Readings.Values.Where(r => r.At >= from && r.At <= to).Select(r => r.Json()).ToList();
        return Results.Json(new { errorCode = Ok, message = "OK", sensorId = id, datetime = Store.Text(from), data });
    }
});
api.MapGet("/data/{id}/day/csv", (HttpContext c, string id, string start, string end) =>
{
    lock (db)
    {
        if (!db.Owns(Sub(c), id, out Sensor s))
        {
            return Fail(404, "No such sensor");
        }
        DateTime from = DateTime.MinValue, to = DateTime.MaxValue;
        if ((start != null && !Store.TryTime(start, out from)) || (end != null && !Store.TryTime(end, out to)))
        {
            return Fail(400, "Invalid start or end");
        }
        var urlList = s.Readings.Keys.Select(t => t.Date).Distinct().Where(d => d >= from.Date && d <= to.Date)
            .Select(d => new { CsvDay = Store.CsvKey(id, d), datetime = Store.Text(d) }).ToList();
        return Results.Json(new { errorCode = Ok, message = "OK", sensorId = id, bucket = Bucket, urlList });
    }
});

// firmware and app versions
api.MapGet("/version/sensors/{id}", (string id) =>
{
    lock (db)
    {
        if (!db.Sensors.TryGetValue(id, out Sensor s))
        {
            return Fail(404, "No such sensor");
        }
        bool on = db.Online(s);
        string version = Store.RunningVersion(s);
        return Results.Json(new { errorCode = Ok, message = "OK", version = on ? version : null, versionTime = on ? Store.VersionTime(version) : 0 });
    }
});
api.MapGet("/version/sensors", (string model) =>
{
    var (version, time) = Store.Firmware.LastOrDefault();
    return model != "wfco2" ? Fail(404, "No such model") : Results.Json(new { errorCode = Ok, message = "OK", version, versionTime = time, required = 0 });
});
api.MapGet("/version/sensors/text", (string ver) =>
{
    return Store.UpdateText.TryGetValue(ver ?? "", out string text) ? Results.Json(new { errorCode = Ok, message = "OK", updateText = text }) : Fail(404, "No such version");
});
api.MapGet("/version/app", () => Results.Json(new { errorCode = Ok, message = "OK", os = "android", version = "1.0.0", required = "1.0.0" }));

// sensor transfer between accounts: the caller receives oldUser's sensors
api.MapPost("/user/copy", (HttpContext c, JsonObject b) => Transfer(c, b, false));
api.MapPost("/user/change", (HttpContext c, JsonObject b) => Transfer(c, b, true));
IResult Transfer(HttpContext c, JsonObject b, bool move)
{
    string from = (string)b["oldUser"], to = (string)b["newUser"];
    if (to != Sub(c) || string.IsNullOrEmpty(from) || from == to)
    {
        return Fail(403, "newUser must be the signed-in user and differ from oldUser");
    }
    lock (db)
    {
        var mine = db.SensorsOf(to);
        var theirs = db.SensorsOf(from);
        foreach (var (id, set) in theirs)
        {
            mine[id] = set.Copy();
        }
        if (move)
        {
            theirs.Clear();
        }
    }
    return Results.Json(new { errorCode = Ok, message = "OK" });
}

// ---- S3 (path-style) for the CSV bucket
app.MapGet("/{bucket}", (HttpRequest req, string bucket) =>
{
    if (bucket != Bucket)
    {
        return S3Error(404, "NoSuchBucket", "The specified bucket does not exist");
    }
    if (!req.Query.ContainsKey("acl"))
    {
        return S3Error(501, "NotImplemented", "Only ?acl is served on the bucket");
    }
    // Any non-empty Authorization header is accepted here and on the object route below, whereas
    // S3 verifies the request's signature.
    return string.IsNullOrEmpty(req.Headers.Authorization) ? S3Error(403, "AccessDenied", "Access Denied")
        : Results.Text("<?xml version=\"1.0\" encoding=\"UTF-8\"?><AccessControlPolicy xmlns=\"http://s3.amazonaws.com/doc/2006-03-01/\"><Owner><ID>wfco2</ID><DisplayName>wfco2</DisplayName></Owner><AccessControlList><Grant><Grantee xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xsi:type=\"CanonicalUser\"><ID>wfco2</ID><DisplayName>wfco2</DisplayName></Grantee><Permission>FULL_CONTROL</Permission></Grant></AccessControlList></AccessControlPolicy>", "application/xml");
});
app.MapGet("/{bucket}/{**key}", (HttpRequest req, HttpResponse resp, string bucket, string key) =>
{
    if (bucket != Bucket)
    {
        return S3Error(404, "NoSuchBucket", "The specified bucket does not exist");
    }
    if (string.IsNullOrEmpty(req.Headers.Authorization))
    {
        return S3Error(403, "AccessDenied", "Access Denied");
    }
    string csv;
    lock (db) csv = db.Csv(key);
    if (csv == null)
    {
        return S3Error(404, "NoSuchKey", "The specified key does not exist.");
    }
    byte[] bytes = Encoding.UTF8.GetBytes(csv);
    resp.Headers.ETag = "\"" + Convert.ToHexStringLower(MD5.HashData(bytes)) + "\"";
    // Last-Modified is the time of the request, whereas S3 gives the time the object was stored.
    resp.Headers.LastModified = DateTime.UtcNow.ToString("R");
    return Results.Bytes(bytes, "text/csv");
});
IResult S3Error(int status, string code, string message) =>
    Results.Text($"<?xml version=\"1.0\" encoding=\"UTF-8\"?><Error><Code>{code}</Code><Message>{message}</Message><RequestId>{Guid.NewGuid():N}</RequestId></Error>", "application/xml", statusCode: status);

// ---- IoT publish from sensors: airmil2w/{sensorId}/{version|data}
app.MapPost("/topics/{**topic}", async (HttpRequest req, string topic) =>
{
    // No client certificate or other credential is asked for, unlike AWS IoT's HTTPS publish.
    string[] t = topic.Split('/');
    var b = await JsonNode.ParseAsync(req.Body);
    if (t.Length != 3 || t[0] != "airmil2w" || (t[2] != "version" && t[2] != "data") || (string)b?["WFCO2ID"] != t[1])
    {
        return Results.BadRequest(new { message = "Unknown topic or WFCO2ID" });
    }
    lock (db)
    {
        Sensor s = db.SensorOfId(t[1]);
        if (t[2] == "version")
        {
            s.Version = s.PendingUpdate ?? (string)b["version"];
        }
        else if (Store.TryTime((string)b["datetime"], out DateTime at))
        {
            s.Readings[at] = new Reading(at, (double)b["temperature"], (double)b["humidity"], (int)b["co2"]);
        }
        else
        {
            return Results.BadRequest(new { message = "Invalid datetime" });
        }
        s.LastSeen = DateTime.UtcNow;
        string update = s.PendingUpdate;
        s.PendingUpdate = null;
        return Results.Json(new { update });
    }
});

app.Run();
