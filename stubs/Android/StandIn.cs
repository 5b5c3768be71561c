// Stand-in: the Android host's own machinery (UI thread queue, app resources, activity stack, output) on plain .NET.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Xml.Linq;
using Android.App;
using Android.Content;
using Android.Views;

namespace StandIn
{
    // The one UI thread: whoever calls Run*/Settle owns it; everything else posts here.
    public static class Looper
    {
        static readonly object _lock = new object();
        static readonly List<(long due, long seq, Action action)> _items = new List<(long, long, Action)>();
        static long _seq;
        static int _busy;
        public static int UiThreadId = -1;
        public static readonly List<Exception> Errors = new List<Exception>();

        public static long Now => Environment.TickCount64;
        public static bool IsUiThread => UiThreadId == -1 || Thread.CurrentThread.ManagedThreadId == UiThreadId;

        // As on Android's main thread, an await in a UI callback comes back to the UI thread.
        sealed class UiContext : SynchronizationContext
        {
            public override void Post(SendOrPostCallback d, object state) => Looper.Post(() => d(state));
            public override SynchronizationContext CreateCopy() => this;
        }
        static readonly UiContext Context = new UiContext();

        // The calling thread becomes the UI thread.
        public static void Enter()
        {
            UiThreadId = Thread.CurrentThread.ManagedThreadId;
            SynchronizationContext.SetSynchronizationContext(Context);
        }

        public static void Post(Action action, long delayMs = 0)
        {
            lock (_lock) { _items.Add((Now + Math.Max(0, delayMs), _seq++, action)); Monitor.PulseAll(_lock); }
        }

        public static void RunOnUi(Action action)
        {
            if (IsUiThread) action(); else Post(action);
        }

        // Background work the UI waits for (AsyncTask.DoInBackground, service starts).
        public static void BeginWork() { Interlocked.Increment(ref _busy); }
        public static void EndWork() { Interlocked.Decrement(ref _busy); lock (_lock) Monitor.PulseAll(_lock); }

        public static void Clear()
        {
            lock (_lock) _items.Clear();
        }

        public static void Remove(Action action)
        {
            lock (_lock) _items.RemoveAll(i => i.action == action);
        }

        static Action Take(long horizon)
        {
            lock (_lock)
            {
                int best = -1;
                for (int i = 0; i < _items.Count; i++)
                    if (_items[i].due <= horizon && (best < 0 || _items[i].due < _items[best].due || (_items[i].due == _items[best].due && _items[i].seq < _items[best].seq)))
                        best = i;
                if (best < 0 || _items[best].due > Now) return null;
                var a = _items[best].action;
                _items.RemoveAt(best);
                return a;
            }
        }

        static void Execute(Action a)
        {
            try { a(); }
            catch (Exception e)
            {
                lock (Errors) Errors.Add(e);
                Console.Error.WriteLine("UI EXCEPTION: " + e);
            }
        }

        // Runs the queue for the given time.
        public static void RunFor(double seconds)
        {
            Enter();
            long end = Now + (long)(seconds * 1000);
            while (Now < end)
            {
                var a = Take(long.MaxValue);
                if (a != null) { Execute(a); continue; }
                Firebase.Messaging.FirebaseMessagingService.PollIfDue();
                lock (_lock) Monitor.Wait(_lock, (int)Math.Max(1, Math.Min(50, end - Now)));
            }
        }

        // Runs the queue until nothing is due within horizonSeconds and no background work runs,
        // for quietMs in a row, or until maxSeconds have passed.
        public static void Settle(double maxSeconds = 15, double horizonSeconds = 1, int quietMs = 300)
        {
            Enter();
            long end = Now + (long)(maxSeconds * 1000);
            long quietSince = Now;
            while (Now < end)
            {
                var a = Take(long.MaxValue);
                if (a != null) { Execute(a); quietSince = Now; continue; }
                bool pending;
                lock (_lock) pending = _busy > 0 || _items.Any(i => i.due <= Now + (long)(horizonSeconds * 1000));
                if (pending) quietSince = Now;
                else if (Now - quietSince >= quietMs) return;
                Firebase.Messaging.FirebaseMessagingService.PollIfDue();
                lock (_lock) Monitor.Wait(_lock, 20);
            }
        }
    }

    // What the phone shows or says outside the activities: toasts and notifications.
    public static class Output
    {
        public static readonly List<string> Lines = new List<string>();
        public static void Say(string line)
        {
            lock (Lines) Lines.Add(line);
            Console.WriteLine(line);
        }
        public static bool Any(Func<string, bool> match)
        {
            lock (Lines) return Lines.Any(match);
        }

        public static List<string> Take()
        {
            lock (Lines) { var l = Lines.ToList(); Lines.Clear(); return l; }
        }
    }

    // The app as installed: its assembly, resource ids and resource files.
    public static class Apk
    {
        static Assembly _assembly;
        static Dictionary<string, Dictionary<int, string>> _names;
        static Dictionary<string, Dictionary<string, int>> _ids;
        static Dictionary<string, string> _strings;
        static string _dataDir;

        public static string DataDir
        {
            get
            {
                if (_dataDir == null) _dataDir = Path.Combine(Path.GetTempPath(), "bralalia-android");
                Directory.CreateDirectory(_dataDir);
                return _dataDir;
            }
            set { _dataDir = value; }
        }

        public static Assembly Assembly
        {
            get
            {
                if (_assembly == null)
                    foreach (var a in AppDomain.CurrentDomain.GetAssemblies())
                        if (a.GetCustomAttribute<Android.Runtime.ResourceDesignerAttribute>() != null) { _assembly = a; break; }
                return _assembly;
            }
            set { _assembly = value; _names = null; _ids = null; _strings = null; }
        }

        public static string Dir => Path.GetDirectoryName(Assembly.Location);
        public static string ResDir => Path.Combine(Dir, "Resources");

        static void LoadIds()
        {
            if (_names != null) return;
            var names = new Dictionary<string, Dictionary<int, string>>(StringComparer.OrdinalIgnoreCase);
            var ids = new Dictionary<string, Dictionary<string, int>>(StringComparer.OrdinalIgnoreCase);
            var attr = Assembly?.GetCustomAttribute<Android.Runtime.ResourceDesignerAttribute>();
            var res = attr == null ? null : Assembly.GetType(attr.FullName);
            if (res != null)
                foreach (var kind in res.GetNestedTypes())
                {
                    var n = new Dictionary<int, string>();
                    var i = new Dictionary<string, int>();
                    foreach (var f in kind.GetFields(BindingFlags.Public | BindingFlags.Static))
                        if (f.FieldType == typeof(int))
                        {
                            int v = (int)f.GetValue(null);
                            n[v] = f.Name;
                            i[f.Name] = v;
                        }
                    names[kind.Name] = n;
                    ids[kind.Name] = i;
                }
            _ids = ids;
            _names = names;
        }

        // Resource name of an id of a kind (Id, Layout, String, Menu...).
        public static string Name(string kind, int id)
        {
            LoadIds();
            return _names.TryGetValue(kind, out var m) && m.TryGetValue(id, out var s) ? s : null;
        }

        public static int Id(string kind, string name)
        {
            LoadIds();
            if (name == null) return 0;
            if (_ids.TryGetValue(kind, out var m))
            {
                if (m.TryGetValue(name, out var v)) return v;
                foreach (var kv in m) if (string.Equals(kv.Key, name, StringComparison.OrdinalIgnoreCase)) return kv.Value;
            }
            return 0;
        }

        public static XElement Xml(string folder, string name)
        {
            var dir = Path.Combine(ResDir, folder);
            if (name == null || !Directory.Exists(dir)) return null;
            var file = Directory.GetFiles(dir, "*.xml").FirstOrDefault(f => string.Equals(Path.GetFileNameWithoutExtension(f), name, StringComparison.OrdinalIgnoreCase));
            return file == null ? null : XDocument.Load(file).Root;
        }

        public static string String(string name)
        {
            if (_strings == null)
            {
                var s = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                var dir = Path.Combine(ResDir, "values");
                if (Directory.Exists(dir))
                    foreach (var f in Directory.GetFiles(dir, "*.xml"))
                        try
                        {
                            foreach (var e in XDocument.Load(f).Root.Elements("string"))
                                s[(string)e.Attribute("name")] = Unescape(e.Value);
                        }
                        catch { }
                _strings = s;
            }
            return name != null && _strings.TryGetValue(name, out var v) ? v : null;
        }

        // As aapt: unescaped double quotes only keep the spaces inside them and are dropped.
        static string Unescape(string s) => System.Text.RegularExpressions.Regex.Replace(s, "(?<!\\\\)\"", "").Replace("\\n", "\n").Replace("\\'", "'").Replace("\\\"", "\"");

        public static string String(int id)
        {
            var name = Name("String", id);
            if (name == null) throw new Android.Content.Res.Resources.NotFoundException("String resource ID #0x" + id.ToString("x"));
            return String(name) ?? name;
        }

        // "@string/x" -> its text; other text as is.
        public static string Text(string value)
        {
            if (value != null && value.StartsWith("@string/")) return String(value.Substring(8)) ?? value;
            return value;
        }

        public static XElement Manifest()
        {
            var f = Path.Combine(Dir, "AndroidManifest.xml");
            return File.Exists(f) ? XDocument.Load(f).Root : null;
        }

        public static IEnumerable<Type> Types()
        {
            var list = new List<Type>();
            foreach (var a in AppDomain.CurrentDomain.GetAssemblies())
            {
                if (a.IsDynamic) continue;
                try { list.AddRange(a.GetTypes()); }
                catch (ReflectionTypeLoadException e) { list.AddRange(e.Types.Where(t => t != null)); }
            }
            return list;
        }

        public static Type FindType(string name)
        {
            if (name == null) return null;
            var t = Assembly?.GetType(name);
            if (t != null) return t;
            return Types().FirstOrDefault(x => x.FullName == name) ?? Types().FirstOrDefault(x => string.Equals(x.FullName, name, StringComparison.OrdinalIgnoreCase));
        }
    }

    // The task's activities, bottom first, and the dialogs they show.
    public static class Screen
    {
        public static readonly List<Activity> Activities = new List<Activity>();
        public static readonly List<Dialog> Dialogs = new List<Dialog>();

        public static Activity Current
        {
            get { lock (Activities) return Activities.LastOrDefault(a => !a.IsFinishing) ?? Activities.LastOrDefault(); }
        }

        public static Dialog Dialog
        {
            get { lock (Dialogs) return Dialogs.LastOrDefault(); }
        }

        // Starts the app: its MainLauncher activity.
        public static void Launch()
        {
            Looper.Enter();
            var main = Apk.Types().FirstOrDefault(t => typeof(Activity).IsAssignableFrom(t) && t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true);
            Android.App.Application.Context.StartActivity(new Intent(Android.App.Application.Context, main));
        }

        // All views of the top of the screen: the open dialog's, else the current activity's.
        public static View Root
        {
            get
            {
                var d = Dialog;
                if (d != null && d.ContentView != null) return d.ContentView;
                return Current?.Content;
            }
        }

        // A view by its id name: in the open dialog first, then in the current activity.
        public static View Find(string idName)
        {
            int id = Apk.Id("Id", idName);
            if (id == 0) return null;
            var v = Dialog?.ContentView?.FindViewById(id);
            if (v != null) return v;
            return Current?.Content?.FindViewById(id);
        }

        public static IEnumerable<View> Walk(View v)
        {
            if (v == null) yield break;
            yield return v;
            if (v is ViewGroup g)
                foreach (var c in g.Children.ToList())
                    foreach (var x in Walk(c)) yield return x;
        }

        // Visible up to the root; a closed drawer's panel is not.
        public static bool Shown(View v)
        {
            for (var p = v; p != null; p = p.Parent as View)
            {
                if (p.Visibility != ViewStates.Visible) return false;
                if (p.Parent is AndroidX.DrawerLayout.Widget.DrawerLayout d && !d.IsOpen && d.GetChildAt(0) != p) return false;
            }
            return true;
        }

        public static string Describe()
        {
            // Background threads may change the tree meanwhile: try again.
            for (int i = 0; ; i++)
                try { return DescribeOnce(); }
                catch (InvalidOperationException) when (i < 3) { }
        }

        static string DescribeOnce()
        {
            var sb = new System.Text.StringBuilder();
            var a = Current;
            if (a == null) { sb.AppendLine("SCREEN: (no activity)"); return sb.ToString(); }
            sb.AppendLine("SCREEN: " + a.GetType().Name + (string.IsNullOrEmpty(a.Title) ? "" : " \"" + a.Title + "\""));
            if (a is AndroidX.Fragment.App.FragmentActivity fa)
            {
                var frags = fa.SupportFragmentManager.AllVisible().Select(f => f.GetType().Name).ToList();
                if (frags.Count > 0) sb.AppendLine("FRAGMENTS: " + string.Join(", ", frags));
            }
            foreach (var v in Walk(a.Content)) Line(sb, v, "  ");
            if (a.OptionsMenu != null && a.OptionsMenu.Items.Any(i => i.Visible))
                sb.AppendLine("MENU: " + string.Join(", ", a.OptionsMenu.Items.Where(i => i.Visible).Select(ItemName)));
            List<Dialog> dialogs;
            lock (Dialogs) dialogs = Dialogs.ToList();
            foreach (var d in dialogs)
            {
                sb.AppendLine("DIALOG: " + d.Describe());
                foreach (var v in Walk(d.ContentView)) Line(sb, v, "    ");
            }
            return sb.ToString();
        }

        static void Line(System.Text.StringBuilder sb, View v, string indent)
        {
            if (!Shown(v)) return;
            string id = v.Id != 0 ? Apk.Name("Id", v.Id) : null;
            string text = (v as Android.Widget.TextView)?.Text;
            if (v is Android.Widget.EditText) { }
            else if (id == null && string.IsNullOrEmpty(text) && !(v.Parent is AndroidX.RecyclerView.Widget.RecyclerView || v.Parent is Android.Widget.AdapterView)) return;
            var parts = new List<string> { v.GetType().Name };
            if (id != null) parts.Add("#" + id);
            if (!string.IsNullOrEmpty(text)) parts.Add("\"" + text.Replace("\n", "\\n") + "\"");
            if (!v.Enabled) parts.Add("disabled");
            if (v is Android.Widget.CompoundButton cb) parts.Add(cb.Checked ? "checked" : "unchecked");
            if (v is Android.Widget.AdapterView av && av.Count > 0) parts.Add("items=" + av.Count);
            if (v is AndroidX.RecyclerView.Widget.RecyclerView rv && rv.GetAdapter() != null) parts.Add("items=" + rv.GetAdapter().ItemCount);
            if (v is Android.Webkit.WebView wv && wv.Url != null) parts.Add("url=" + wv.Url + (wv.Page == null ? "" : " page=" + wv.Page));
            if (v is Google.Android.Material.Tabs.TabLayout tl) parts.Add("tabs=[" + tl.Describe() + "]");
            if (v is AndroidX.DrawerLayout.Widget.DrawerLayout dl) parts.Add(dl.IsOpen ? "open" : "closed");
            if (v is AndroidX.AppCompat.Widget.Toolbar tb && tb.Items.Any(i => i.Visible))
                parts.Add("menu=[" + string.Join(", ", tb.Items.Where(i => i.Visible).Select(ItemName)) + "]");
            sb.AppendLine(indent + string.Join(" ", parts));
        }

        static string ItemName(Android.Views.MenuItem i) => (Apk.Name("Id", i.ItemId) ?? i.ItemId.ToString()) + (i.Enabled ? "" : " (disabled)");
    }
}

namespace StandIn
{
    // What a user does on the phone; each step runs on the UI thread and lets the app settle.
    public static class Phone
    {
        public const int HomeItemId = 16908332;

        // The phone's storage: preferences and push token in dataDir; HOME too, so that the
        // app's "Personal" folder (HOME/Documents), where it keeps its database, is there.
        public static void Install(string dataDir)
        {
            Apk.DataDir = dataDir;
            System.IO.Directory.CreateDirectory(System.IO.Path.Combine(dataDir, "Documents"));
            Environment.SetEnvironmentVariable("HOME", dataDir);
        }

        public static void Start(string dataDir)
        {
            Install(dataDir);
            Looper.Enter();
            Firebase.Messaging.FirebaseMessagingService.Start();
            Screen.Launch();
            Looper.Settle(20, 6);
        }

        // Force-stops the app: its activities (destroyed), dialogs, services and pending UI work
        // go; what the process holds in memory stays.
        public static void Reset()
        {
            List<Activity> all;
            lock (Screen.Activities) all = Screen.Activities.ToList();
            for (int i = all.Count - 1; i >= 0; i--)
                try { ActivityStack.Remove(all[i]); } catch (Exception e) { Console.Error.WriteLine("RESET: " + e.Message); }
            lock (Screen.Dialogs) Screen.Dialogs.Clear();
            Service.StopAll();
            Looper.Clear();
            Output.Take();
        }

        public static View View(string id) => Screen.Find(id) ?? throw new ArgumentException("no view #" + id + " on the screen");

        // A disabled view takes no touch.
        static View Touchable(string id)
        {
            var v = View(id);
            if (!v.Enabled) throw new ArgumentException("#" + id + " is disabled");
            return v;
        }

        public static void Tap(string id)
        {
            Looper.Enter();
            var d = Screen.Dialog;
            if (d != null && d.Press(id)) { Looper.Settle(); return; }
            Touchable(id).PerformClick();
            Looper.Settle();
        }

        public static void LongTap(string id, int index = -1)
        {
            Looper.Enter();
            var v = Touchable(id);
            if (index >= 0 && v is Android.Widget.AdapterView av) av.LongPick(index);
            else if (index >= 0 && v is AndroidX.RecyclerView.Widget.RecyclerView rv) rv.GetChildAt(index)?.PerformLongClick();
            else v.PerformLongClick();
            Looper.Settle();
        }

        public static void Type(string id, string text)
        {
            Looper.Enter();
            if (!(Touchable(id) is Android.Widget.EditText e)) throw new ArgumentException("#" + id + " is not a text field");
            e.Text = text;
            Looper.Settle();
        }

        public static void Check(string id)
        {
            if (!(View(id) is Android.Widget.CompoundButton)) throw new ArgumentException("#" + id + " is not a check box or switch");
            Tap(id);
        }

        public static void Pick(string id, int index)
        {
            Looper.Enter();
            switch (Touchable(id))
            {
                case Android.Widget.AdapterView av: av.Pick(index); break;
                case AndroidX.RecyclerView.Widget.RecyclerView rv: rv.Pick(index); break;
                case Google.Android.Material.Tabs.TabLayout tl: tl.Pick(index); break;
                case AndroidX.ViewPager.Widget.ViewPager vp: vp.CurrentItem = index; break;
                default: throw new ArgumentException("#" + id + " has no items");
            }
            Looper.Settle();
        }

        // A toolbar item on the screen, else the options menu ("home": the app bar's home button).
        public static void Menu(string itemId)
        {
            Looper.Enter();
            int id = itemId == "home" ? HomeItemId : Apk.Id("Id", itemId);
            var a = Screen.Current ?? throw new InvalidOperationException("no activity");
            foreach (var tb in Screen.Walk(a.Content).OfType<AndroidX.AppCompat.Widget.Toolbar>().Where(Screen.Shown))
            {
                var item = tb.Menu.FindItem(id);
                if (item is Android.Views.MenuItem m && m.Visible && tb.Click(Touchable(m, itemId))) { Looper.Settle(); return; }
            }
            var mi = (IMenuItem)a.OptionsMenu?.FindItem(id) ?? (id == HomeItemId ? new Android.Views.MenuItem { ItemId = id } : null);
            if (mi == null) throw new ArgumentException("no menu item " + itemId);
            if (!a.OnOptionsItemSelected(Touchable(mi, itemId))) a.FragmentsMenu(a.OptionsMenu, mi);
            Looper.Settle();
        }

        // A disabled menu item takes no touch.
        static IMenuItem Touchable(IMenuItem item, string itemId) =>
            ((Android.Views.MenuItem)item).Enabled ? item : throw new ArgumentException("menu item " + itemId + " is disabled");

        public static void Back()
        {
            Looper.Enter();
            var d = Screen.Dialog;
            if (d != null) d.Back();
            else Screen.Current?.OnBackPressed();
            Looper.Settle();
        }

        // The user leaves the app for a system screen (e.g. Wi-Fi settings) and comes back to it.
        // Once the app's screen is hidden, Android tells its activities so (TRIM_MEMORY_UI_HIDDEN).
        public static void Return()
        {
            Looper.Enter();
            var a = Screen.Current;
            if (a == null) return;
            List<Activity> all;
            lock (Screen.Activities) all = Screen.Activities.Where(x => !x.IsFinishing).ToList();
            Looper.RunOnUi(() =>
            {
                a.DoPause(); a.DoStop();
                foreach (var x in all) x.OnTrimMemory(Android.Content.TrimMemory.UiHidden);
                a.DoRestart(); a.DoStart(); a.DoResume();
            });
            Looper.Settle();
        }

        public static void Push(IDictionary<string, string> data)
        {
            Looper.Enter();
            Firebase.Messaging.FirebaseMessagingService.Deliver(data);
            Looper.Settle();
        }

        public static void Wait(double seconds)
        {
            Looper.RunFor(seconds);
            Looper.Settle();
        }

        // Runs the UI thread until the condition holds (true) or the time is up (false).
        public static bool Until(Func<bool> condition, double seconds = 15)
        {
            long end = Looper.Now + (long)(seconds * 1000);
            while (Looper.Now < end)
            {
                if (condition()) return true;
                Looper.RunFor(0.1);
            }
            return condition();
        }
    }
}
