// Stand-in for Android.Content (Context, Intent, Bundle-carrying intents, SharedPreferences kept in a file), .PM and .Res.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using Android.App;
using Android.Content.PM;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using StandIn;

namespace Android.Content
{
    public enum FileCreationMode { Private = 0 }

    public enum TrimMemory { Complete = 80, Moderate = 60, Background = 40, UiHidden = 20, RunningCritical = 15, RunningLow = 10, RunningModerate = 5 }

    [Flags]
    public enum ActivityFlags { ClearTop = 0x4000000, MultipleTask = 0x8000000, NewTask = 0x10000000 }

    public class ComponentName : Java.Lang.Object
    {
        public ComponentName(Type type) { ClassName = type?.FullName; }
        public string ClassName { get; }
    }

    public class Context : Java.Lang.Object
    {
        public const string AlarmService = "alarm";
        public const string ConnectivityService = "connectivity";
        public const string LayoutInflaterService = "layout_inflater";
        public const string LocationService = "location";
        public const string NotificationService = "notification";
        public const string WifiService = "wifi";

        public virtual Context ApplicationContext => Application.Context;
        public virtual Context BaseContext => this;
        public virtual Resources Resources => Resources.Instance;
        public virtual string PackageName => PackageManager.Package;
        public virtual PackageManager PackageManager => PackageManager.Instance;

        public virtual Permission CheckSelfPermission(string permission) => Permission.Granted;
        public Color GetColor(int id) => Color.Gray;
        public Drawable GetDrawable(int id) => new Drawable(id);
        public string GetString(int resId) => Apk.String(resId);
        public string GetString(int resId, params Java.Lang.Object[] formatArgs) => string.Format(Apk.String(resId), formatArgs);

        public virtual ISharedPreferences GetSharedPreferences(string name, FileCreationMode mode) => SharedPreferences.Get(name);

        public virtual Java.Lang.Object GetSystemService(string name)
        {
            switch (name)
            {
                case WifiService: return Android.Net.Wifi.WifiManager.Instance;
                case ConnectivityService: return Android.Net.ConnectivityManager.Instance;
                case LayoutInflaterService: return new Android.Views.LayoutInflater(this);
                case LocationService: return new Android.Locations.LocationManager();
                case NotificationService: return new NotificationManager();
                case AlarmService: return new AlarmManager();
            }
            return null;
        }

        public virtual void StartActivity(Intent intent) => ActivityStack.Start(intent);
        public virtual void StartActivity(Type type) => StartActivity(new Intent(this, type));

        public virtual ComponentName StartService(Intent intent) => Service.Start(this, intent);
        public virtual bool StopService(Intent intent) => Service.Stop(intent);

        public virtual void SendBroadcast(Intent intent) => BroadcastReceiver.Deliver(this, intent);
    }

    public class ContextWrapper : Context
    {
    }

    public abstract class BroadcastReceiver : Java.Lang.Object
    {
        public abstract void OnReceive(Context context, Intent intent);

        // Broadcasts reach the app's receivers whose [IntentFilter] names the action.
        internal static void Deliver(Context context, Intent intent)
        {
            if (intent?.Action == null) return;
            foreach (var t in Apk.Types().Where(t => typeof(BroadcastReceiver).IsAssignableFrom(t) && !t.IsAbstract))
            {
                var f = (IntentFilterAttribute)Attribute.GetCustomAttribute(t, typeof(IntentFilterAttribute));
                if (f == null || !f.Actions.Contains(intent.Action) || t.GetConstructor(Type.EmptyTypes) == null) continue;
                Looper.Post(() => ((BroadcastReceiver)Activator.CreateInstance(t)).OnReceive(context, intent));
            }
        }
    }

    public class DialogClickEventArgs : EventArgs
    {
        public DialogClickEventArgs(int which) { Which = which; }
        public int Which { get; }
    }

    public class Intent : Java.Lang.Object
    {
        public const string ActionBootCompleted = "android.intent.action.BOOT_COMPLETED";

        public Intent() { }
        public Intent(string action) { Action = action; }
        public Intent(Context context, Type type) { Component = type; }

        public Type Component { get; set; }
        public string Action { get; set; }
        public ActivityFlags Flags { get; set; }
        public Bundle Extras { get; private set; }

        public Intent SetAction(string action) { Action = action; return this; }
        public Intent AddFlags(ActivityFlags flags) { Flags |= flags; return this; }
        public Intent SetFlags(ActivityFlags flags) { Flags = flags; return this; }
        public Intent PutExtras(Bundle extras)
        {
            if (Extras == null) Extras = new Bundle();
            Extras.PutAll(extras);
            return this;
        }
    }

    public interface ISharedPreferences
    {
        ISharedPreferencesEditor Edit();
        bool GetBoolean(string key, bool defValue);
        int GetInt(string key, int defValue);
        string GetString(string key, string defValue);
        bool Contains(string key);
    }

    public interface ISharedPreferencesEditor
    {
        void Apply();
        bool Commit();
        ISharedPreferencesEditor PutBoolean(string key, bool value);
        ISharedPreferencesEditor PutInt(string key, int value);
        ISharedPreferencesEditor PutString(string key, string value);
        ISharedPreferencesEditor Remove(string key);
        ISharedPreferencesEditor Clear();
    }

    // One JSON file per preferences name under the data directory.
    internal sealed class SharedPreferences : ISharedPreferences
    {
        static readonly Dictionary<string, SharedPreferences> _all = new Dictionary<string, SharedPreferences>();
        readonly string _file;
        readonly Dictionary<string, object> _values = new Dictionary<string, object>();

        public static SharedPreferences Get(string name)
        {
            lock (_all)
            {
                var file = Path.Combine(Apk.DataDir, "shared_prefs", name + ".json");
                if (!_all.TryGetValue(file, out var p)) _all[file] = p = new SharedPreferences(file);
                return p;
            }
        }

        SharedPreferences(string file)
        {
            _file = file;
            if (!File.Exists(file)) return;
            foreach (var kv in JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(file)))
                _values[kv.Key] = kv.Value.ValueKind switch
                {
                    JsonValueKind.True => true,
                    JsonValueKind.False => false,
                    JsonValueKind.Number => kv.Value.GetInt32(),
                    JsonValueKind.String => kv.Value.GetString(),
                    _ => null
                };
        }

        object Value(string key) { lock (_values) return _values.TryGetValue(key, out var v) ? v : null; }
        public bool Contains(string key) { lock (_values) return _values.ContainsKey(key); }
        public bool GetBoolean(string key, bool defValue) => Value(key) is bool b ? b : defValue;
        public int GetInt(string key, int defValue) => Value(key) is int i ? i : defValue;
        public string GetString(string key, string defValue) => Value(key) is string s ? s : defValue;
        public ISharedPreferencesEditor Edit() => new Editor(this);

        sealed class Editor : ISharedPreferencesEditor
        {
            readonly SharedPreferences _p;
            readonly List<Action<Dictionary<string, object>>> _changes = new List<Action<Dictionary<string, object>>>();
            public Editor(SharedPreferences p) { _p = p; }
            public ISharedPreferencesEditor PutBoolean(string key, bool value) { _changes.Add(d => d[key] = value); return this; }
            public ISharedPreferencesEditor PutInt(string key, int value) { _changes.Add(d => d[key] = value); return this; }
            public ISharedPreferencesEditor PutString(string key, string value) { _changes.Add(d => d[key] = value); return this; }
            public ISharedPreferencesEditor Remove(string key) { _changes.Add(d => d.Remove(key)); return this; }
            public ISharedPreferencesEditor Clear() { _changes.Add(d => d.Clear()); return this; }
            public void Apply() => Commit();
            public bool Commit()
            {
                lock (_p._values)
                {
                    foreach (var c in _changes) c(_p._values);
                    _changes.Clear();
                    Directory.CreateDirectory(Path.GetDirectoryName(_p._file));
                    File.WriteAllText(_p._file, JsonSerializer.Serialize(_p._values));
                }
                return true;
            }
        }
    }
}

namespace Android.Content.PM
{
    public enum LaunchMode { Multiple = 0, SingleTop = 1, SingleTask = 2, SingleInstance = 3 }
    public enum Permission { Denied = -1, Granted = 0 }
    public enum ScreenOrientation { Unspecified = -1, Landscape = 0, Portrait = 1 }
    [Flags]
    public enum PackageInfoFlags { None = 0 }

    public class PackageInfo : Java.Lang.Object
    {
        public string PackageName { get; set; }
        public int VersionCode { get; set; }
        public string VersionName { get; set; }
    }

    // Package facts come from the app's AndroidManifest.xml.
    public class PackageManager : Java.Lang.Object
    {
        internal static readonly PackageManager Instance = new PackageManager();
        static readonly System.Xml.Linq.XNamespace A = "http://schemas.android.com/apk/res/android";

        internal static string Package => (string)Apk.Manifest()?.Attribute("package") ?? "com.alarma.bralalia";

        public PackageInfo GetPackageInfo(string packageName, PackageInfoFlags flags)
        {
            var m = Apk.Manifest();
            int.TryParse((string)m?.Attribute(A + "versionCode"), out int code);
            return new PackageInfo { PackageName = packageName, VersionCode = code, VersionName = (string)m?.Attribute(A + "versionName") ?? "1.0" };
        }
    }
}

namespace Android.Content.Res
{
    public class ColorStateList : Java.Lang.Object
    {
        public Color DefaultColor { get; private set; }
        public static ColorStateList ValueOf(Color color) => new ColorStateList { DefaultColor = color };
    }

    public class Configuration : Java.Lang.Object
    {
        public LocaleList Locales => new LocaleList();
    }

    public class Resources : Java.Lang.Object
    {
        internal static readonly Resources Instance = new Resources();

        public class NotFoundException : Exception
        {
            public NotFoundException(string message) : base(message) { }
        }

        public Configuration Configuration => new Configuration();
        public Drawable GetDrawable(int id) => new Drawable(id);
        public System.Xml.XmlReader GetLayout(int id) => System.Xml.XmlReader.Create(new StringReader("<layout/>"));
        public string GetString(int id) => Apk.String(id);

        // "type/name" or name with its type: the id from the app's Resource class, 0 if none.
        public int GetIdentifier(string name, string defType, string defPackage)
        {
            int slash = name.IndexOf('/');
            if (slash >= 0) { defType = name.Substring(0, slash); name = name.Substring(slash + 1); }
            return Apk.Id(defType == "anim" ? "Animation" : defType, name);
        }

        public string GetString(int id, params Java.Lang.Object[] formatArgs) => string.Format(Apk.String(id), formatArgs);
    }
}
