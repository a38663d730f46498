// Stand-in for the Wi-Fi CO2 sensor (AIRMIL2W, Wi-Fi version) that WFEVS talks to.
// UDP 50201 (broadcasts to the subnet of SENSOR_ADDRESS only): answers the MAC-address command 0x1E to the
// sender's port 50202 with [0xAA][len][0x1E][0][MAC x6][crc]. TCP 60201 on SENSOR_ADDRESS: one frame per
// connection, [0xAA][lenHi][lenLo][payload][CRC-8 of payload (poly 0x07, init 0)]; a bad header, length or
// CRC is refused with an error answer. Scan 0xC0 and version 0xC4 are answered; NTP 0x1A, certificate 0x30
// (1 root CA, 2 certificate, 3 key), IoT 0x31, subscribe 0x32, publish topic 0x33 and start 0x46 are
// acknowledged and kept; set-SSID 0xC1 mode 1 joins a network of SENSOR_NETWORKS only with its password,
// mode 2 returns to its own access point (offline). Joined and configured (certificate, key, topics, IoT),
// it POSTs to SENSOR_CLOUD/topics/<publish topic with %% = version|data> its version, then every row of
// SENSOR_READINGS once, then its version and latest reading every SENSOR_PUBLISH_SECONDS; an answer
// {"update":"x"} takes it offline for SENSOR_UPDATE_SECONDS, after which it runs version x.
// Readings CSV: "datetime,temperature,humidity,co2"; when publishing starts the dates are shifted so that the
// newest row is "now", earlier rows keeping their distance from it.
// Settings: SENSOR_MAC, SENSOR_MODE (ap|wps), SENSOR_ADDRESS, SENSOR_NETWORKS (SSID:password,...),
// SENSOR_READINGS, SENSOR_CLOUD, SENSOR_VERSION, SENSOR_PUBLISH_SECONDS, SENSOR_UPDATE_SECONDS.
using System.Globalization;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;

static class Sensor
{
    const int UdpPort = 50201, UdpReplyPort = 50202, TcpPort = 60201;

    static string Setting(string name, string def) =>
        Environment.GetEnvironmentVariable(name) is { Length: > 0 } v ? v : def;

    static readonly string Mac = Setting("SENSOR_MAC", "a1b2c3d4e5f6").ToLowerInvariant();
    static readonly string Mode = Setting("SENSOR_MODE", "ap");
    static readonly IPAddress Address = IPAddress.Parse(Setting("SENSOR_ADDRESS", "10.23.0.1"));
    static readonly string Cloud = Setting("SENSOR_CLOUD", "http://10.23.0.1:8080").TrimEnd('/');
    static readonly string ReadingsFile = Setting("SENSOR_READINGS", Path.Combine(AppContext.BaseDirectory, "readings.csv"));
    static readonly int PublishSeconds = int.Parse(Setting("SENSOR_PUBLISH_SECONDS", "5"));
    static readonly int UpdateSeconds = int.Parse(Setting("SENSOR_UPDATE_SECONDS", "5"));
    static readonly List<(string Ssid, string Password)> Networks = Setting("SENSOR_NETWORKS", "HomeNetwork:homepass")
        .Split(',', StringSplitOptions.RemoveEmptyEntries)
        .Select(n => n.Split(':', 2)).Select(p => (p[0], p.Length > 1 ? p[1] : "")).ToList();

    // State kept from the commands, guarded by Gate.
    static readonly object Gate = new();
    static string version = Setting("SENSOR_VERSION", "1.0.0");
    static string router;                                   // joined network; null = on its own access point
    static readonly Dictionary<int, byte[]> certs = new();  // type -> data
    static string ntpServers, iotEndpoint, iotMac, subTopic, pubTopic, sensorId;
    static int measureInterval = -1;
    static DateTime offlineUntil = DateTime.MinValue;
    static string pendingVersion;

    static List<(DateTime At, double Temperature, double Humidity, int Co2)> readings;
    static int nextRow;                                     // readings published so far

    static void Log(string text) => Console.WriteLine($"{DateTime.Now:HH:mm:ss} sensor {Mac}: {text}");

    static int Main()
    {
        if (Mac.Length != 12 || !Mac.All(Uri.IsHexDigit)) { Log("SENSOR_MAC must be 12 hex digits"); return 2; }
        if (Mode != "ap" && Mode != "wps") { Log("SENSOR_MODE must be ap or wps"); return 2; }
        readings = LoadReadings(ReadingsFile);
        var ni = NetworkInterface.GetAllNetworkInterfaces().SelectMany(n => n.GetIPProperties().UnicastAddresses)
            .FirstOrDefault(u => u.Address.Equals(Address));
        if (ni == null) { Log($"{Address} is on no interface (run stubs/phone-net.sh up)"); return 2; }
        uint mask = ToUInt(ni.IPv4Mask), net = ToUInt(Address) & mask;
        var broadcast = FromUInt(net | ~mask);
        if (Mode == "wps")
        {
            router = Networks.Count > 0 ? Networks[0].Ssid : null;
        }
        Log($"mode {Mode}, address {Address}, " + (router != null ? $"joined {router} (WPS)" : $"on its own access point {Ssid()}")
            + $", version {version}, sees [{string.Join(" ", Networks.Select(n => n.Ssid))}], {readings.Count} readings from {ReadingsFile}");

        var listener = new TcpListener(Address, TcpPort);
        listener.Start();
        new Thread(() => UdpLoop(broadcast, mask, net)) { IsBackground = true }.Start();
        _ = Task.Run(PublishLoop);
        Log($"listening on tcp {Address}:{TcpPort}, udp {broadcast}:{UdpPort}");
        while (true)
        {
            var client = listener.AcceptTcpClient();
            Task.Run(() => Serve(client));
        }
    }

    static string Ssid() => "WFCO2_" + Mac.Substring(6);
    static uint ToUInt(IPAddress a) { var b = a.GetAddressBytes(); return (uint)(b[0] << 24 | b[1] << 16 | b[2] << 8 | b[3]); }
    static IPAddress FromUInt(uint v) => new IPAddress(new[] { (byte)(v >> 24), (byte)(v >> 16), (byte)(v >> 8), (byte)v });

    // CRC-8 as Uty.GetCrc8: polynomial 0x07, initial value 0, not reflected.
    static byte Crc8(ReadOnlySpan<byte> data)
    {
        byte crc = 0;
        foreach (byte d in data)
        {
            crc ^= d;
            for (int i = 0; i < 8; i++)
            {
                crc = (byte)((crc & 0x80) != 0 ? (crc << 1) ^ 0x07 : crc << 1);
            }
        }
        return crc;
    }

    static byte[] Frame(byte[] payload)
    {
        var f = new byte[payload.Length + 4];
        f[0] = 0xAA;
        f[1] = (byte)(payload.Length >> 8);
        f[2] = (byte)payload.Length;
        payload.CopyTo(f, 3);
        f[^1] = Crc8(payload);
        return f;
    }

    // [cmd][result][lenHi][lenLo][data]: the layout of the scan and version answers, used for every answer.
    static byte[] Answer(byte cmd, byte result, byte[] data = null)
    {
        data ??= Array.Empty<byte>();
        var p = new byte[data.Length + 4];
        p[0] = cmd;
        p[1] = result;
        p[2] = (byte)(data.Length >> 8);
        p[3] = (byte)data.Length;
        data.CopyTo(p, 4);
        return Frame(p);
    }

    // Checks header, length and CRC; returns the payload or null with the reason.
    static byte[] Unframe(byte[] f, int n, out string why)
    {
        why = null;
        if (n < 5 || f[0] != 0xAA) { why = "bad header"; return null; }
        int len = f[1] << 8 | f[2];
        if (len == 0 || len + 4 != n) { why = $"{n} bytes, the length field says {len + 4}"; return null; }
        if (Crc8(f.AsSpan(3, len)) != f[3 + len]) { why = "bad CRC"; return null; }
        return f.AsSpan(3, len).ToArray();
    }

    static void UdpLoop(IPAddress broadcast, uint mask, uint net)
    {
        // Bound to the directed broadcast address of its own subnet, shared with the other sensor processes,
        // so it hears the phone's broadcast on the veth and nothing else.
        using var rx = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
        rx.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
        rx.Bind(new IPEndPoint(broadcast, UdpPort));
        using var tx = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
        tx.Bind(new IPEndPoint(Address, 0));
        var buf = new byte[2048];
        while (true)
        {
            EndPoint from = new IPEndPoint(IPAddress.Any, 0);
            int n = rx.ReceiveFrom(buf, ref from);
            var sender = ((IPEndPoint)from).Address;
            if ((ToUInt(sender) & mask) != net)
            {
                Log($"udp from {sender} ignored (not on its subnet)");
                continue;
            }
            var p = Unframe(buf, n, out string why);
            if (p == null || p[0] != 0x1E)
            {
                Log($"udp from {sender} ignored: {why ?? $"command 0x{p[0]:X2}"}");
                continue;
            }
            var payload = new byte[8];
            payload[0] = 0x1E;
            Convert.FromHexString(Mac).CopyTo(payload, 2);
            tx.SendTo(Frame(payload), new IPEndPoint(sender, UdpReplyPort));
            Log($"udp MAC-address command from {sender}: answered {Mac} to port {UdpReplyPort}");
        }
    }

    static void Serve(TcpClient client)
    {
        using (client)
        {
            var peer = client.Client.RemoteEndPoint;
            try
            {
                var s = client.GetStream();
                s.ReadTimeout = 5000;
                var head = new byte[3];
                int got = ReadUpTo(s, head, 3);
                if (got == 0)
                {
                    Log($"tcp {peer}: closed without a command");
                    return;
                }
                int len = got == 3 && head[0] == 0xAA ? head[1] << 8 | head[2] : 0;
                var frame = new byte[len + 4];
                head.CopyTo(frame, 0);
                int n = got == 3 && head[0] == 0xAA ? 3 + ReadUpTo(s, frame.AsSpan(3), len + 1) : got;
                var payload = Unframe(frame, n, out string why);
                byte[] answer;
                if (payload == null)
                {
                    Log($"tcp {peer}: frame refused: {why}");
                    answer = Answer(n > 3 ? frame[3] : (byte)0, 0xFF);
                }
                else
                {
                    answer = Handle(payload, peer);
                }
                s.Write(answer);
                client.Client.Shutdown(SocketShutdown.Send);
            }
            catch (Exception e)
            {
                Log($"tcp {peer}: {e.Message}");
            }
        }
    }

    static int ReadUpTo(NetworkStream s, Span<byte> buf, int count)
    {
        int got = 0;
        try
        {
            while (got < count)
            {
                int r = s.Read(buf.Slice(got, count - got));
                if (r == 0) break;
                got += r;
            }
        }
        catch (IOException) { }
        return got;
    }

    static byte[] Handle(byte[] p, EndPoint peer)
    {
        byte cmd = p[0];
        // Commands that carry data: [cmd][arg][lenHi][lenLo][data]
        bool withData = cmd is 0x1A or 0x30 or 0x31 or 0x32 or 0x33 or 0xC1;
        if (withData && (p.Length < 4 || (p[2] << 8 | p[3]) != p.Length - 4))
        {
            Log($"tcp {peer}: command 0x{cmd:X2} refused: inner length does not match");
            return Answer(cmd, 0xFF);
        }
        string text = withData ? Encoding.ASCII.GetString(p, 4, p.Length - 4) : "";
        lock (Gate)
        {
            switch (cmd)
            {
                case 0xC0:
                    // Signal strengths here are fixed by list position: -40 for the first network
                    // and 9 lower for each one after it (-49, -58, ...). A real Wi-Fi scan reports
                    // what the radio measures.
                    var list = string.Concat(Networks.Select((n, i) => $"{i},{n.Ssid},{-40 - 9 * i}\r\n"));
                    Log($"tcp {peer}: scan -> {Networks.Count} networks");
                    return Answer(cmd, 0, Encoding.ASCII.GetBytes(list));
                case 0xC4:
                    Log($"tcp {peer}: version -> {version}");
                    return Answer(cmd, 0, Encoding.ASCII.GetBytes(version));
                case 0x1A:
                    ntpServers = text;
                    Log($"tcp {peer}: NTP servers {text} (timeout {p[1]} s)");
                    break;
                case 0x30:
                    if (p[1] < 1 || p[1] > 3)
                    {
                        Log($"tcp {peer}: certificate type {p[1]} refused");
                        return Answer(cmd, 0xFF);
                    }
                    certs[p[1]] = p[4..];
                    Log($"tcp {peer}: {(p[1] == 1 ? "root CA" : p[1] == 2 ? "certificate" : "private key")} kept ({p.Length - 4} bytes)");
                    break;
                case 0x31:
                    int comma = text.LastIndexOf(',');
                    iotEndpoint = comma < 0 ? text : text[..comma];
                    iotMac = comma < 0 ? "" : text[(comma + 1)..];
                    Log($"tcp {peer}: IoT endpoint {iotEndpoint}, mac {iotMac}, interval {p[1]}" + (iotMac == Mac ? "" : " (not its own MAC)"));
                    break;
                case 0x32:
                    subTopic = text;
                    Log($"tcp {peer}: subscribe topic {text}");
                    break;
                case 0x33:
                    string topic = text.Split(',')[0];
                    var parts = topic.Split('/');
                    if (parts.Length < 3 || parts[1].Length == 0 || !topic.Contains("%%"))
                    {
                        Log($"tcp {peer}: publish topic {topic} refused");
                        return Answer(cmd, 0xFF);
                    }
                    pubTopic = topic;
                    sensorId = parts[1];
                    Log($"tcp {peer}: publish topic {topic} (sensor id {sensorId})");
                    break;
                case 0x46:
                    measureInterval = p.Length > 2 ? p[2] : 0;
                    Log($"tcp {peer}: start measurement, interval {measureInterval}");
                    break;
                case 0xC1:
                    if (p[1] == 1)
                    {
                        // Joining only compares the text "SSID,password" with an entry of
                        // SENSOR_NETWORKS. No real access point is contacted, and being joined
                        // means only that router is not null.
                        var hit = Networks.FirstOrDefault(n => n.Ssid + "," + n.Password == text);
                        router = hit.Ssid;
                        Log($"tcp {peer}: set SSID " + (router != null ? $"-> joined {router}" : $"'{text.Split(',')[0]}': wrong network or password, stays on {Ssid()}, offline"));
                        return Answer(cmd, (byte)(router != null ? 0 : 1));
                    }
                    if (p[1] == 2)
                    {
                        router = null;
                        Log($"tcp {peer}: set SSID mode 2 -> back on its own access point {Ssid()}, offline");
                        break;
                    }
                    Log($"tcp {peer}: set SSID mode {p[1]} refused");
                    return Answer(cmd, 0xFF);
                default:
                    Log($"tcp {peer}: unknown command 0x{cmd:X2} refused");
                    return Answer(cmd, 0xFF);
            }
        }
        return Answer(cmd, 0);
    }

    static bool Configured() =>
        certs.ContainsKey(2) && certs.ContainsKey(3) && subTopic != null && pubTopic != null && iotEndpoint != null;

    static List<(DateTime, double, double, int)> LoadReadings(string file)
    {
        var rows = new List<(DateTime, double, double, int)>();
        foreach (var line in File.ReadLines(file))
        {
            var f = line.Split(',');
            if (f.Length < 4 || !DateTime.TryParse(f[0], CultureInfo.InvariantCulture, DateTimeStyles.None, out var at))
            {
                continue;   // header or blank line
            }
            rows.Add((at, double.Parse(f[1], CultureInfo.InvariantCulture), double.Parse(f[2], CultureInfo.InvariantCulture),
                int.Parse(f[3], CultureInfo.InvariantCulture)));
        }
        rows.Sort((a, b) => a.Item1.CompareTo(b.Item1));
        return rows;
    }

    static async Task PublishLoop()
    {
        using var http = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
        bool wasOnline = false, shifted = false;
        while (true)
        {
            bool online;
            string id, topic, ver;
            lock (Gate)
            {
                if (pendingVersion != null && DateTime.Now >= offlineUntil)
                {
                    Log($"update done: version {version} -> {pendingVersion}");
                    version = pendingVersion;
                    pendingVersion = null;
                }
                online = router != null && Configured() && DateTime.Now >= offlineUntil;
                (id, topic, ver) = (sensorId, pubTopic, version);
            }
            if (online != wasOnline)
            {
                Log(online ? $"online: publishing to {Cloud} as {id}" : "offline: publishing stopped");
            }
            wasOnline = online;
            if (online)
            {
                if (!shifted && readings.Count > 0)
                {
                    var delta = DateTime.Now - readings[^1].At;
                    delta -= TimeSpan.FromTicks(delta.Ticks % TimeSpan.TicksPerSecond);
                    readings = readings.Select(r => (r.At + delta, r.Temperature, r.Humidity, r.Co2)).ToList();
                    shifted = true;
                }
                bool ok = await Publish(http, topic, "version", new { WFCO2ID = id, version = ver });
                int before = nextRow;
                while (ok && nextRow < readings.Count)
                {
                    ok = await Publish(http, topic, "data", Reading(id, readings[nextRow]));
                    if (ok) nextRow++;
                }
                if (ok && before == readings.Count && readings.Count > 0)
                {
                    ok = await Publish(http, topic, "data", Reading(id, readings[^1]));
                }
                Log(ok ? $"published version {ver} and " + (before < nextRow ? $"{nextRow - before} readings" : "the latest reading")
                       : $"publishing stopped after {nextRow - before} readings");
            }
            await Task.Delay(PublishSeconds * 1000);
        }
    }

    static object Reading(string id, (DateTime At, double Temperature, double Humidity, int Co2) r) =>
        new { WFCO2ID = id, datetime = r.At.ToString("yyyy-MM-ddTHH:mm:ss", CultureInfo.InvariantCulture), temperature = r.Temperature, humidity = r.Humidity, co2 = r.Co2 };

    // POSTs one message; false when the cloud cannot be reached or announces an update.
    static async Task<bool> Publish(HttpClient http, string topic, string kind, object body)
    {
        string url = Cloud + "/topics/" + topic.Replace("%%", kind);
        try
        {
            using var res = await http.PostAsync(url, new StringContent(JsonSerializer.Serialize(body), Encoding.UTF8, "application/json"));
            string text = await res.Content.ReadAsStringAsync();
            if (!res.IsSuccessStatusCode)
            {
                Log($"POST {url}: {(int)res.StatusCode} {text}");
                return false;
            }
            var update = JsonNode.Parse(text)?["update"];
            string to = update != null && update.GetValueKind() == JsonValueKind.String ? update.GetValue<string>() : null;
            lock (Gate)
            {
                if (to == null || to == version || pendingVersion != null)
                {
                    return pendingVersion == null;
                }
                pendingVersion = to;
                offlineUntil = DateTime.Now.AddSeconds(UpdateSeconds);
            }
            Log($"cloud announces update to {to}: offline for {UpdateSeconds} s");
            return false;
        }
        catch (Exception e) when (e is HttpRequestException or TaskCanceledException or JsonException)
        {
            Log($"POST {url}: {e.Message}");
            return false;
        }
    }
}
