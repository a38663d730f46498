// Stand-in for Mono.Android's Android.Net and Android.Net.Wifi: the phone's Wi-Fi. It starts on its home network
// (setting PHONE_HOME_SSID, with internet) and can join only the networks setting PHONE_WIFI lists (SSID:password,...;
// an empty password is an open network, such as the sensor's access point, which has no internet).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Net.Wifi;

namespace Android.Net
{
    public class Uri : Java.Lang.Object
    {
        readonly string text;
        readonly System.Uri parsed;
        internal string FilePath;   // the file behind a content:// uri that FileProvider made

        Uri(string text)
        {
            this.text = text;
            System.Uri.TryCreate(text, UriKind.Absolute, out parsed);
        }

        public static Uri Parse(string uriString) => new Uri(uriString);
        public string Scheme => parsed?.Scheme;
        public string Host => parsed?.Host;

        public string GetQueryParameter(string key)
        {
            int start = text.IndexOf('?'), end = text.IndexOf('#');
            if (start < 0)
            {
                return null;
            }
            var query = text.Substring(start + 1, (end > start ? end : text.Length) - start - 1);
            foreach (var pair in query.Split('&'))
            {
                int eq = pair.IndexOf('=');
                if (System.Uri.UnescapeDataString(eq < 0 ? pair : pair.Substring(0, eq)) == key)
                {
                    return eq < 0 ? "" : System.Uri.UnescapeDataString(pair.Substring(eq + 1).Replace('+', ' '));
                }
            }
            return null;
        }

        public override string ToString() => text;
    }

    public class Network : Java.Lang.Object
    {
        internal readonly string Ssid;
        readonly int id;
        internal Network(string ssid, int id) { Ssid = ssid; this.id = id; }
        public override string ToString() => id.ToString();
    }

    public class NetworkCapabilities : Java.Lang.Object
    {
        internal readonly HashSet<NetCapability> Capabilities;
        internal NetworkCapabilities(IEnumerable<NetCapability> capabilities) { Capabilities = new HashSet<NetCapability>(capabilities); }
    }

    public enum NetCapability
    {
        Internet = 12,
        NotRestricted = 13,
        Trusted = 14,
    }

    public enum TransportType
    {
        Wifi = 1,
    }

    public abstract class NetworkSpecifier : Java.Lang.Object
    {
    }

    public class NetworkRequest : Java.Lang.Object
    {
        internal readonly HashSet<NetCapability> Capabilities = new HashSet<NetCapability> { NetCapability.Internet, NetCapability.NotRestricted, NetCapability.Trusted };
        internal readonly HashSet<TransportType> Transports = new HashSet<TransportType>();
        internal NetworkSpecifier Specifier;

        public class Builder : Java.Lang.Object
        {
            readonly NetworkRequest request = new NetworkRequest();
            public Builder AddTransportType(TransportType transportType) { request.Transports.Add(transportType); return this; }
            public Builder AddCapability(NetCapability capability) { request.Capabilities.Add(capability); return this; }
            public Builder RemoveCapability(NetCapability capability) { request.Capabilities.Remove(capability); return this; }
            public Builder SetNetworkSpecifier(NetworkSpecifier networkSpecifier) { request.Specifier = networkSpecifier; return this; }
            public NetworkRequest Build() => request;
        }
    }

    public class ConnectivityManager : Java.Lang.Object
    {
        internal ConnectivityManager() { }

        public class NetworkCallback : Java.Lang.Object
        {
            public virtual void OnAvailable(Network network) { }
            public virtual void OnUnavailable() { }
            public virtual void OnCapabilitiesChanged(Network network, NetworkCapabilities networkCapabilities) { }
            public virtual void OnLosing(Network network, int maxMsToLive) { }
            public virtual void OnLost(Network network) { }
        }

        // The system looks for the network asked for: the specifier's SSID with its WPA2 passphrase (or the current
        // network without one), having every capability requested. Found: the phone joins it, OnAvailable; else OnUnavailable.
        public void RequestNetwork(NetworkRequest request, NetworkCallback networkCallback)
        {
            lock (Radio.Gate)
            {
                Radio.Requests[networkCallback] = null;
            }
            Radio.Callback(() =>
            {
                var specifier = request.Specifier as WifiNetworkSpecifier;
                var ssid = specifier?.Ssid ?? Radio.Current.Ssid;
                var password = Radio.Password(ssid);
                bool found = (specifier == null || password != null && password == (specifier.Passphrase ?? ""))
                    && (request.Transports.Count == 0 || request.Transports.Contains(TransportType.Wifi))
                    && request.Capabilities.IsSubsetOf(Radio.Capabilities(ssid));
                lock (Radio.Gate)
                {
                    if (!Radio.Requests.ContainsKey(networkCallback))
                    {
                        return;
                    }
                    if (!found)
                    {
                        Radio.Requests.Remove(networkCallback);
                    }
                }
                if (!found)
                {
                    networkCallback.OnUnavailable();
                    return;
                }
                var network = Radio.Join(ssid);
                lock (Radio.Gate)
                {
                    Radio.Requests[networkCallback] = network;
                }
                Radio.Available(networkCallback, network);
            });
        }

        // The callback hears of the current default network at once and of each new one after
        public void RegisterDefaultNetworkCallback(NetworkCallback networkCallback)
        {
            Network network;
            lock (Radio.Gate)
            {
                Radio.Defaults.Add(networkCallback);
                network = Radio.Current;
            }
            Radio.Callback(() => Radio.Available(networkCallback, network));
        }

        // Releasing a callback while the phone is on another network than home takes the phone back to its home network
        public void UnregisterNetworkCallback(NetworkCallback networkCallback)
        {
            bool drop;
            lock (Radio.Gate)
            {
                bool registered = networkCallback != null && (Radio.Defaults.Remove(networkCallback) | Radio.Requests.Remove(networkCallback));
                drop = registered && Radio.Current.Ssid != Radio.Home;
            }
            if (drop)
            {
                Radio.Join(Radio.Home);
            }
        }

        // Only records which network the process's sockets use; false when that network is gone
        public bool BindProcessToNetwork(Network network)
        {
            lock (Radio.Gate)
            {
                if (network != null && network != Radio.Current)
                {
                    return false;
                }
                Radio.Bound = network;
                return true;
            }
        }
    }

    // The phone's Wi-Fi radio: the network it is on, the callbacks registered, and the connectivity thread they run on
    internal static class Radio
    {
        internal static readonly object Gate = new object();
        internal static readonly string Home = Phone.Setting("PHONE_HOME_SSID", "HomeNetwork");
        static int nextId = 100;
        internal static Network Current = new Network(Home, nextId++);
        internal static Network Bound;
        internal static readonly HashSet<ConnectivityManager.NetworkCallback> Defaults = new HashSet<ConnectivityManager.NetworkCallback>();
        internal static readonly Dictionary<ConnectivityManager.NetworkCallback, Network> Requests = new Dictionary<ConnectivityManager.NetworkCallback, Network>();
        static Task queue = Task.CompletedTask;

        // Raised on the thread that changed the network, after the change
        internal static event Action Changed;

        internal static bool Internet => Current.Ssid == Home;

        internal static HashSet<NetCapability> Capabilities(string ssid)
        {
            var capabilities = new HashSet<NetCapability> { NetCapability.NotRestricted, NetCapability.Trusted };
            if (ssid == Home)
            {
                capabilities.Add(NetCapability.Internet);
            }
            return capabilities;
        }

        // The password of a network the phone can join (PHONE_WIFI, by default the sensor's open access point), else null
        internal static string Password(string ssid)
        {
            foreach (var entry in Phone.Setting("PHONE_WIFI", "WFCO2_d4e5f6:").Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
            {
                int colon = entry.IndexOf(':');
                if ((colon < 0 ? entry : entry.Substring(0, colon)).Trim() == ssid)
                {
                    return colon < 0 ? "" : entry.Substring(colon + 1);
                }
            }
            return null;
        }

        // Callbacks run one after another on a background thread, as on Android's connectivity thread
        internal static void Callback(Action action)
        {
            lock (Gate)
            {
                queue = queue.ContinueWith(_ =>
                {
                    try
                    {
                        action();
                    }
                    catch (Exception e)
                    {
                        Console.Error.WriteLine(e);
                    }
                }, TaskScheduler.Default);
            }
        }

        internal static void Available(ConnectivityManager.NetworkCallback callback, Network network)
        {
            callback.OnAvailable(network);
            callback.OnCapabilitiesChanged(network, new NetworkCapabilities(Capabilities(network.Ssid)));
        }

        // Moves the phone to ssid: requests that held the old network lose it, default callbacks hear of the new one
        internal static Network Join(string ssid)
        {
            Network old, network;
            lock (Gate)
            {
                old = Current;
                if (old.Ssid == ssid)
                {
                    return old;
                }
                Current = network = new Network(ssid, nextId++);
                foreach (var request in Requests.Where(r => r.Value == old).Select(r => r.Key).ToList())
                {
                    Requests[request] = null;
                    Callback(() => request.OnLost(old));
                }
                foreach (var callback in Defaults)
                {
                    Callback(() => Available(callback, network));
                }
            }
            Changed?.Invoke();
            return network;
        }
    }
}

namespace Android.Net.Wifi
{
    public class WifiManager : Java.Lang.Object
    {
        // Saved networks: the home network, then those the app adds
        readonly List<WifiConfiguration> configured = new List<WifiConfiguration> { new WifiConfiguration { Ssid = "\"" + Radio.Home + "\"" } };
        internal WifiManager() { }

        public WifiInfo ConnectionInfo => new WifiInfo("\"" + Radio.Current.Ssid + "\"");

        public IList<WifiConfiguration> ConfiguredNetworks
        {
            get
            {
                lock (configured)
                {
                    return configured.ToList();
                }
            }
        }

        // Saves a configuration: its network id, or -1 when the SSID is not quoted or is already saved
        public int AddNetwork(WifiConfiguration config)
        {
            var ssid = config.Ssid;
            lock (configured)
            {
                if (ssid == null || ssid.Length < 2 || ssid[0] != '"' || ssid[ssid.Length - 1] != '"' || configured.Any(c => c.Ssid == ssid))
                {
                    return -1;
                }
                config.NetworkId = configured.Max(c => c.NetworkId) + 1;
                configured.Add(config);
                return config.NetworkId;
            }
        }

        // Joins a saved configuration when the phone can see that network: an open one, or one whose quoted WPA
        // passphrase is the network's password
        public bool EnableNetwork(int netId, bool attemptConnect)
        {
            WifiConfiguration config;
            lock (configured)
            {
                config = configured.FirstOrDefault(c => c.NetworkId == netId);
            }
            if (config == null)
            {
                return false;
            }
            var ssid = config.Ssid.Substring(1, config.Ssid.Length - 2);
            var password = Radio.Password(ssid);
            if (attemptConnect && (password == "" && config.AllowedKeyManagement.Get((int)KeyManagementType.None)
                || password != null && config.PreSharedKey == "\"" + password + "\"" && config.AllowedKeyManagement.Get((int)KeyManagementType.WpaPsk)))
            {
                Radio.Join(ssid);
            }
            return true;
        }

        // Leaves the current network; the phone goes back to its home network
        public bool Disconnect()
        {
            Radio.Join(Radio.Home);
            return true;
        }
    }

    public class WifiInfo : Java.Lang.Object
    {
        internal WifiInfo(string ssid) { SSID = ssid; }
        public string SSID { get; }
    }

    public class WifiConfiguration : Java.Lang.Object
    {
        public string Ssid { get; set; }
        public string PreSharedKey { get; set; }
        public int NetworkId { get; internal set; }
        public Java.Util.BitSet AllowedKeyManagement { get; } = new Java.Util.BitSet();
        public Java.Util.BitSet AllowedProtocols { get; } = new Java.Util.BitSet();
        public Java.Util.BitSet AllowedAuthAlgorithms { get; } = new Java.Util.BitSet();
        public Java.Util.BitSet AllowedPairwiseCiphers { get; } = new Java.Util.BitSet();
        public Java.Util.BitSet AllowedGroupCiphers { get; } = new Java.Util.BitSet();
    }

    public enum KeyManagementType
    {
        None = 0,
        WpaPsk = 1,
    }

    public enum ProtocolType
    {
        Rsn = 1,
    }

    public enum PairwiseCipherType
    {
        Ccmp = 2,
    }

    public enum GroupCipherType
    {
        Tkip = 2,
        Ccmp = 3,
    }

    public class WifiNetworkSpecifier : NetworkSpecifier
    {
        internal string Ssid, Passphrase;

        public class Builder : Java.Lang.Object
        {
            readonly WifiNetworkSpecifier specifier = new WifiNetworkSpecifier();
            public Builder SetSsid(string ssid) { specifier.Ssid = ssid; return this; }
            public Builder SetWpa2Passphrase(string passphrase) { specifier.Passphrase = passphrase; return this; }
            public WifiNetworkSpecifier Build() => specifier;
        }
    }
}
