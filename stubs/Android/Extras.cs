// Stand-in for the third-party parts: Firebase Messaging (token + pushes polled from the server stand-in), Material tabs/cards, Xamarin.Essentials (Android part), ESP-Touch, HotSpotManager.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Text;
using System.Text.Json;
using Android.App;
using Android.Content;
using Android.OS;
using StandIn;

namespace Firebase.Messaging
{
    public class FirebaseMessagingService : Service
    {
        public const string PushBase = "https://api.service.example:22222/standin";
        static FirebaseMessagingService _service;
        static long _nextPoll;
        static int _polling;
        static readonly HttpClient _http = new HttpClient { Timeout = TimeSpan.FromSeconds(3) };

        public override IBinder OnBind(Intent intent) => null;
        public virtual void OnMessageReceived(RemoteMessage message) { }
        public virtual void OnNewToken(string token) { }

        // This phone's push token: one per data directory.
        public static string Token
        {
            get
            {
                var f = Path.Combine(Apk.DataDir, "firebase-token");
                if (!File.Exists(f)) File.WriteAllText(f, "standin-" + Guid.NewGuid().ToString("N"));
                return File.ReadAllText(f).Trim();
            }
        }

        // Creates the app's messaging service ([Service] subclass) and hands it a new token once.
        public static void Start()
        {
            var type = Apk.Types().FirstOrDefault(t => typeof(FirebaseMessagingService).IsAssignableFrom(t) && t != typeof(FirebaseMessagingService) && !t.IsAbstract);
            if (type == null) return;
            bool isNew = !File.Exists(Path.Combine(Apk.DataDir, "firebase-token"));
            var token = Token;
            _service = (FirebaseMessagingService)Activator.CreateInstance(type);
            _service.OnCreate();
            if (isNew) Looper.Post(() => _service.OnNewToken(token));
        }

        public static void Deliver(IDictionary<string, string> data)
        {
            var s = _service;
            if (s != null) Looper.Post(() => s.OnMessageReceived(new RemoteMessage(data)));
        }

        // Fetches pending pushes for the token (at most once a second, in the background).
        internal static void PollIfDue()
        {
            if (_service == null || Looper.Now < _nextPoll || System.Threading.Interlocked.Exchange(ref _polling, 1) == 1) return;
            _nextPoll = Looper.Now + 1000;
            System.Threading.Tasks.Task.Run(async () =>
            {
                try
                {
                    var json = await _http.GetStringAsync(PushBase + "/push/" + Token);
                    foreach (var m in JsonSerializer.Deserialize<List<Dictionary<string, string>>>(json) ?? new List<Dictionary<string, string>>())
                        Deliver(m);
                }
                catch { }
                finally { _polling = 0; }
            });
        }
    }

    public sealed class RemoteMessage : Java.Lang.Object
    {
        public RemoteMessage(IDictionary<string, string> data) { Data = data ?? new Dictionary<string, string>(); }
        public IDictionary<string, string> Data { get; }
        public string From => "standin";
        public Notification GetNotification() => null;

        public class Notification : Java.Lang.Object
        {
            public string Body { get; set; }
            public string Title { get; set; }
        }
    }
}

namespace AndroidX.CardView.Widget
{
    public class CardView : global::Android.Widget.FrameLayout
    {
        public CardView(Context context) : base(context) { }
        public CardView(Context context, global::Android.Util.IAttributeSet attrs) : base(context, attrs) { }
    }
}

namespace Google.Android.Material.Card
{
    public class MaterialCardView : AndroidX.CardView.Widget.CardView
    {
        public MaterialCardView(Context context) : base(context) { }
        public MaterialCardView(Context context, global::Android.Util.IAttributeSet attrs) : base(context, attrs) { }
    }
}

namespace Google.Android.Material.Tabs
{
    // Tabs mirror the pager's pages; a tap on a tab (host "pick") turns the pager to it.
    public class TabLayout : global::Android.Widget.HorizontalScrollView
    {
        public const int ModeScrollable = 0;
        public const int ModeFixed = 1;
        readonly List<Tab> _tabs = new List<Tab>();
        AndroidX.ViewPager.Widget.ViewPager _pager;

        public TabLayout(Context context) : base(context) { }
        public TabLayout(Context context, global::Android.Util.IAttributeSet attrs) : base(context, attrs) { }

        public int TabMode { get; set; }
        public int TabCount => _tabs.Count;
        public Tab GetTabAt(int index) => index >= 0 && index < _tabs.Count ? _tabs[index] : null;

        public void SetupWithViewPager(AndroidX.ViewPager.Widget.ViewPager viewPager)
        {
            _pager = viewPager;
            _tabs.Clear();
            var a = viewPager?.Adapter;
            if (a == null) return;
            for (int i = 0; i < a.Count; i++) _tabs.Add(new Tab { Text = a.GetPageTitleFormatted(i)?.ToString() });
        }

        internal void Pick(int index)
        {
            if (_pager != null) _pager.CurrentItem = index;
        }

        internal string Describe() => string.Join(" | ", _tabs.Select((t, i) => (_pager?.CurrentItem == i ? "*" : "") + t.Text));

        public class Tab : Java.Lang.Object
        {
            public string Text { get; internal set; }
            public Tab SetIcon(int resId) => this;
            public Tab SetText(string text) { Text = text; return this; }
        }
    }
}

namespace Xamarin.Essentials
{
    public enum ConnectionProfile { Unknown = 0, Bluetooth = 1, Cellular = 2, Ethernet = 3, WiFi = 4 }
    public enum NetworkAccess { Unknown = 0, None = 1, Local = 2, ConstrainedInternet = 3, Internet = 4 }

    public class ConnectivityChangedEventArgs : EventArgs
    {
        public ConnectivityChangedEventArgs(NetworkAccess access, IEnumerable<ConnectionProfile> connectionProfiles) { NetworkAccess = access; ConnectionProfiles = connectionProfiles; }
        public NetworkAccess NetworkAccess { get; }
        public IEnumerable<ConnectionProfile> ConnectionProfiles { get; }
    }

    // Answers from the radio stand-in.
    public static class Connectivity
    {
        static EventHandler<ConnectivityChangedEventArgs> _changed;
        static bool _hooked;

        public static IEnumerable<ConnectionProfile> ConnectionProfiles
        {
            get
            {
                var l = new List<ConnectionProfile>();
                if (Radio.JoinedNetwork != null) l.Add(ConnectionProfile.WiFi);
                if (Radio.Current.Mobile) l.Add(ConnectionProfile.Cellular);
                return l;
            }
        }

        public static NetworkAccess NetworkAccess => ConnectionProfiles.Any() ? NetworkAccess.Internet : NetworkAccess.None;

        public static event EventHandler<ConnectivityChangedEventArgs> ConnectivityChanged
        {
            add
            {
                _changed += value;
                if (!_hooked) { _hooked = true; Radio.Changed += () => Looper.Post(() => _changed?.Invoke(null, new ConnectivityChangedEventArgs(NetworkAccess, ConnectionProfiles))); }
            }
            remove { _changed -= value; }
        }
    }

    public static class DeviceDisplay
    {
        public static bool KeepScreenOn { get; set; }
    }

    public static class Platform
    {
        public static Activity CurrentActivity => Screen.Current;
        public static void Init(Activity activity, Bundle bundle) { }
        public static void OnRequestPermissionsResult(int requestCode, string[] permissions, Android.Content.PM.Permission[] grantResults) { }
    }
}

namespace EspTouchMultiPlatformLIbrary
{
    public interface ISmartConfigResult
    {
        bool isSuc();
        string getBssid();
        string getInetAddress();
    }

    // SmartConfig: the devices that hear the credentials answer through the server stand-in.
    public class SmartConfigTask_Droid
    {
        string _ssid, _bssid, _pass;
        static readonly HttpClient _http = new HttpClient { Timeout = TimeSpan.FromSeconds(60) };

        public void SetSmartConfigTask(string ssid, string bssid, string pass) { _ssid = ssid; _bssid = bssid; _pass = pass; }

        public IList<ISmartConfigResult> executeForResults(int expectTaskResultCount)
        {
            var body = JsonSerializer.Serialize(new { Ssid = _ssid, Bssid = _bssid, Password = _pass });
            var resp = _http.PostAsync(Firebase.Messaging.FirebaseMessagingService.PushBase + "/smartconfig", new StringContent(body, Encoding.UTF8, "application/json")).GetAwaiter().GetResult();
            var list = JsonSerializer.Deserialize<List<Result>>(resp.Content.ReadAsStringAsync().GetAwaiter().GetResult()) ?? new List<Result>();
            return list.Cast<ISmartConfigResult>().ToList();
        }

        sealed class Result : ISmartConfigResult
        {
            public string Ip { get; set; }
            public string Bssid { get; set; }
            public bool isSuc() => true;
            public string getBssid() => Bssid;
            public string getInetAddress() => Ip;
        }
    }
}

namespace HotSpotManager
{
    public class WifiApManager
    {
        public WifiApManager(Context context) { }
    }
}
