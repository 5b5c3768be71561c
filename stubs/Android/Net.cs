// Stand-in for Android.Net and Android.Net.Wifi: the phone's radio, answered from stubs/Android/radio.json.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using Android.Content;
using StandIn;

namespace StandIn
{
    // The networks in range, the joined one and the phone's addresses (radio.json beside the assembly).
    public static class Radio
    {
        public sealed class Network
        {
            public string Ssid { get; set; }
            public string Bssid { get; set; }
            public int Level { get; set; }
            public int Frequency { get; set; }
        }

        public sealed class State
        {
            public string Ip { get; set; } = "127.0.0.1";
            public string Gateway { get; set; } = "127.0.0.1";
            public bool WifiEnabled { get; set; } = true;
            public bool Mobile { get; set; }
            public string Joined { get; set; }
            public string Mac { get; set; }
            public List<Network> InRange { get; set; } = new List<Network>();
        }

        static State _state;
        public static event Action Changed;

        public static State Current
        {
            get
            {
                if (_state == null)
                {
                    var f = Path.Combine(AppContext.BaseDirectory, "radio.json");
                    if (!File.Exists(f)) f = Path.Combine(Path.GetDirectoryName(typeof(Radio).Assembly.Location), "radio.json");
                    _state = File.Exists(f) ? JsonSerializer.Deserialize<State>(File.ReadAllText(f)) : new State();
                }
                return _state;
            }
            set { _state = value; }
        }

        public static Network JoinedNetwork => Current.WifiEnabled ? Current.InRange.FirstOrDefault(n => n.Ssid == Current.Joined) : null;

        public static bool Join(string ssid)
        {
            ssid = ssid?.Trim('"');
            if (!Current.WifiEnabled || !Current.InRange.Any(n => n.Ssid == ssid)) return false;
            Current.Joined = ssid;
            Changed?.Invoke();
            return true;
        }

        public static void Leave()
        {
            Current.Joined = null;
            Changed?.Invoke();
        }

        public static int IpInt(string ip)
        {
            var b = System.Net.IPAddress.Parse(ip).GetAddressBytes();
            return b[0] | (b[1] << 8) | (b[2] << 16) | (b[3] << 24);
        }
    }
}

namespace Android.Net
{
    public enum ConnectivityType { Mobile = 0, Wifi = 1 }
    public enum TransportType { Cellular = 0, Wifi = 1 }

    public abstract class Uri : Java.Lang.Object
    {
        sealed class StringUri : Uri
        {
            readonly string _s;
            public StringUri(string s) { _s = s; }
            public override string ToString() => _s;
        }

        public static Uri Parse(string uriString) => new StringUri(uriString);
    }

    public class Network : Java.Lang.Object
    {
    }

    public abstract class NetworkSpecifier : Java.Lang.Object
    {
    }

    public sealed class NetworkCapabilities : Java.Lang.Object
    {
        readonly TransportType _transport;
        internal NetworkCapabilities(TransportType transport) { _transport = transport; }
        public bool HasTransport(TransportType transportType) => transportType == _transport;
    }

    public class NetworkInfo : Java.Lang.Object
    {
        readonly bool _connected;
        internal NetworkInfo(ConnectivityType type, bool connected) { Type = type; _connected = connected; }

        public ConnectivityType Type { get; }
        public bool IsConnected => _connected;
        public bool IsConnectedOrConnecting => _connected;
        public State GetState() => _connected ? State.Connected : State.Disconnected;

        public sealed class State : Java.Lang.Object
        {
            readonly string _name;
            State(string name) { _name = name; }
            public override string ToString() => _name;
            public static State Connected { get; } = new State("CONNECTED");
            public static State Connecting { get; } = new State("CONNECTING");
            public static State Disconnected { get; } = new State("DISCONNECTED");
            public static State Disconnecting { get; } = new State("DISCONNECTING");
        }
    }

    public class NetworkRequest : Java.Lang.Object
    {
        internal NetworkSpecifier Specifier;

        public class Builder : Java.Lang.Object
        {
            readonly NetworkRequest _r = new NetworkRequest();
            public Builder AddTransportType(TransportType transportType) => this;
            public Builder SetNetworkSpecifier(NetworkSpecifier networkSpecifier) { _r.Specifier = networkSpecifier; return this; }
            public NetworkRequest Build() => _r;
        }
    }

    public class ConnectivityManager : Java.Lang.Object
    {
        internal static readonly ConnectivityManager Instance = new ConnectivityManager();
        string _before;

        static bool Wifi => Radio.JoinedNetwork != null;

        public Network ActiveNetwork => Wifi || Radio.Current.Mobile ? new Network() : null;
        public NetworkInfo ActiveNetworkInfo => Wifi ? new NetworkInfo(ConnectivityType.Wifi, true) : Radio.Current.Mobile ? new NetworkInfo(ConnectivityType.Mobile, true) : null;
        public NetworkCapabilities GetNetworkCapabilities(Network network) => network == null ? null : new NetworkCapabilities(Wifi ? TransportType.Wifi : TransportType.Cellular);
        public NetworkInfo GetNetworkInfo(ConnectivityType networkType) => new NetworkInfo(networkType, networkType == ConnectivityType.Wifi ? Wifi : Radio.Current.Mobile);
        public bool BindProcessToNetwork(Network network) => true;

        // A Wi-Fi specifier request joins that network if it is in range.
        public void RequestNetwork(NetworkRequest request, NetworkCallback networkCallback)
        {
            var spec = request.Specifier as Android.Net.Wifi.WifiNetworkSpecifier;
            _before = Radio.Current.Joined;
            if (spec != null && Radio.Join(spec.Ssid)) Looper.Post(() => networkCallback.OnAvailable(new Network()), 500);
            else Looper.Post(networkCallback.OnUnavailable, 500);
        }

        public void UnregisterNetworkCallback(NetworkCallback networkCallback)
        {
            if (_before != null) Radio.Join(_before);
            _before = null;
        }

        public class NetworkCallback : Java.Lang.Object
        {
            public virtual void OnAvailable(Network network) { }
            public virtual void OnUnavailable() { }
        }
    }
}

namespace Android.Net.Wifi
{
    public enum WifiStatus { Current = 0, Disabled = 1, Enabled = 2 }

    public enum KeyManagementType { None = 0, WpaPsk = 1 }

    public class ScanResult : Java.Lang.Object
    {
        public string Ssid { get; internal set; }
        public string Bssid { get; internal set; }
        public int Level { get; internal set; }
        public int Frequency { get; internal set; }
    }

    public class WifiConfiguration : Java.Lang.Object
    {
        public Java.Util.BitSet AllowedKeyManagement { get; } = new Java.Util.BitSet();
        public string Bssid { get; set; }
        public int NetworkId { get; set; } = -1;
        public string PreSharedKey { get; set; }
        public int Priority { get; set; }
        public string Ssid { get; set; }
        public WifiStatus StatusField { get; set; }
    }

    public class WifiInfo : Java.Lang.Object
    {
        public string SSID { get; internal set; }
        public string BSSID { get; internal set; }
        public string MacAddress { get; internal set; }
        public int IpAddress { get; internal set; }
        public int NetworkId { get; internal set; }
    }

    public class WifiManager : Java.Lang.Object
    {
        internal static readonly WifiManager Instance = new WifiManager();
        readonly List<WifiConfiguration> _configured = new List<WifiConfiguration>();
        int _nextId = 1;

        WifiManager()
        {
            var j = Radio.Current.Joined;
            if (j != null) _configured.Add(new WifiConfiguration { Ssid = "\"" + j + "\"", NetworkId = 0, StatusField = WifiStatus.Current });
        }

        public bool IsWifiEnabled => Radio.Current.WifiEnabled;
        public bool SetWifiEnabled(bool enabled) { Radio.Current.WifiEnabled = enabled; return true; }
        public bool StartScan() => true;

        public IList<ScanResult> ScanResults =>
            Radio.Current.WifiEnabled ? Radio.Current.InRange.Select(n => new ScanResult { Ssid = n.Ssid, Bssid = n.Bssid, Level = n.Level, Frequency = n.Frequency }).ToList() : new List<ScanResult>();

        public IList<WifiConfiguration> ConfiguredNetworks { get { lock (_configured) return _configured.ToList(); } }

        // Android quotes the SSID; "<unknown ssid>" when none is joined.
        public WifiInfo ConnectionInfo
        {
            get
            {
                var n = Radio.JoinedNetwork;
                if (n == null) return new WifiInfo { SSID = "<unknown ssid>", BSSID = "02:00:00:00:00:00", MacAddress = Radio.Current.Mac, NetworkId = -1 };
                WifiConfiguration c;
                lock (_configured) c = _configured.FirstOrDefault(x => x.Ssid?.Trim('"') == n.Ssid);
                return new WifiInfo { SSID = "\"" + n.Ssid + "\"", BSSID = n.Bssid, MacAddress = Radio.Current.Mac, IpAddress = Radio.IpInt(Radio.Current.Ip), NetworkId = c?.NetworkId ?? -1 };
            }
        }

        public int AddNetwork(WifiConfiguration config)
        {
            lock (_configured)
            {
                config.NetworkId = _nextId++;
                _configured.Add(config);
                return config.NetworkId;
            }
        }

        public bool RemoveNetwork(int netId) { lock (_configured) return _configured.RemoveAll(c => c.NetworkId == netId) > 0; }
        public bool SaveConfiguration() => true;
        public bool DisableNetwork(int netId) => true;
        public bool Disconnect() { Radio.Leave(); return true; }

        public bool EnableNetwork(int netId, bool attemptConnect)
        {
            WifiConfiguration c;
            lock (_configured) c = _configured.FirstOrDefault(x => x.NetworkId == netId);
            if (c == null) return false;
            if (attemptConnect) Radio.Join(c.Ssid);
            return true;
        }

        public bool Reconnect()
        {
            if (Radio.JoinedNetwork != null) return true;
            WifiConfiguration c;
            lock (_configured) c = _configured.OrderByDescending(x => x.Priority).FirstOrDefault(x => Radio.Current.InRange.Any(n => n.Ssid == x.Ssid?.Trim('"')));
            return c != null && Radio.Join(c.Ssid);
        }
    }

    public sealed class WifiNetworkSpecifier : Android.Net.NetworkSpecifier
    {
        internal string Ssid, Passphrase;

        public sealed class Builder : Java.Lang.Object
        {
            readonly WifiNetworkSpecifier _s = new WifiNetworkSpecifier();
            public Builder SetSsid(string ssid) { _s.Ssid = ssid; return this; }
            public Builder SetWpa2Passphrase(string passphrase) { _s.Passphrase = passphrase; return this; }
            public WifiNetworkSpecifier Build() => _s;
        }
    }
}
