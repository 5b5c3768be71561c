// Stand-in for Android.App: activities and their stack, dialogs, services, alarms, notifications, attributes.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Views;
using Android.Widget;
using StandIn;

namespace Android
{
    public sealed class Manifest : Java.Lang.Object
    {
        public sealed class Permission : Java.Lang.Object
        {
            public const string AccessCoarseLocation = "android.permission.ACCESS_COARSE_LOCATION";
            public const string AccessFineLocation = "android.permission.ACCESS_FINE_LOCATION";
            public const string ChangeConfiguration = "android.permission.CHANGE_CONFIGURATION";
            public const string ChangeNetworkState = "android.permission.CHANGE_NETWORK_STATE";
            public const string ChangeWifiState = "android.permission.CHANGE_WIFI_STATE";
        }
    }

    public sealed class Resource : Java.Lang.Object
    {
        public sealed class Layout
        {
            public const int SimpleSpinnerItem = 17367048;
        }
    }
}

namespace Android.App
{
    public enum ActionBarNavigationMode { Standard = 0 }
    public enum AlarmType { RtcWakeup = 0 }
    [Flags] public enum NotificationDefaults { Sound = 1, Vibrate = 2 }
    public enum NotificationImportance { Default = 3, High = 4, Max = 5 }
    public enum NotificationPriority { Default = 0, High = 1, Max = 2 }
    public enum NotificationVisibility { Private = 0, Public = 1 }
    [Flags] public enum PendingIntentFlags { OneShot = 0x40000000, CancelCurrent = 0x10000000, UpdateCurrent = 0x8000000 }
    [Flags] public enum PopBackStackFlags { None = 0, Inclusive = 1 }
    public enum Result { Canceled = 0, FirstUser = 1, Ok = -1 }
    [Flags] public enum StartCommandFlags { None = 0 }
    public enum StartCommandResult { StickyCompatibility = 0, Sticky = 1, NotSticky = 2 }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public bool NoHistory { get; set; }
        public ScreenOrientation ScreenOrientation { get; set; }
        public bool MainLauncher { get; set; }
        public string Theme { get; set; }
        public LaunchMode LaunchMode { get; set; }
        public bool AlwaysRetainTaskState { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ServiceAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class BroadcastReceiverAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class IntentFilterAttribute : Attribute
    {
        public IntentFilterAttribute(string[] actions) { Actions = actions; }
        public string[] Actions { get; }
    }

    public class ActionBar : Java.Lang.Object
    {
        public ActionBarNavigationMode NavigationMode { get; set; }
    }

    public class Application : ContextWrapper
    {
        static Application _context;
        public static Context Context => _context ??= new Application();
    }

    public class Activity : ContextThemeWrapper
    {
        internal readonly FrameLayout Content;
        internal bool Created, Started, Resumed, Destroyed;
        internal Menu OptionsMenu;
        Window _window;
        ActionBar _actionBar;

        public Activity()
        {
            Content = new FrameLayout(this) { WindowRoot = true };
        }

        public Intent Intent { get; set; }
        public string Title { get; set; }
        public ScreenOrientation RequestedOrientation { get; set; }
        public bool IsFinishing { get; internal set; }
        public bool IsChangingConfigurations { get; internal set; }
        public ActionBar ActionBar => _actionBar ??= new ActionBar();
        public Window Window => _window ??= new Window();
        public LayoutInflater LayoutInflater => new LayoutInflater(this);
        public virtual MenuInflater MenuInflater => new MenuInflater(this);

        public T FindViewById<T>(int id) where T : View => Content.FindViewById<T>(id);
        public View FindViewById(int id) => Content.FindViewById(id);

        public void SetContentView(int layoutResID)
        {
            Content.RemoveAllViews();
            LayoutInflater.Inflate(layoutResID, Content, true);
        }

        public void SetContentView(View view)
        {
            Content.RemoveAllViews();
            Content.AddView(view);
        }

        public void RunOnUiThread(Action action) => Looper.RunOnUi(action);

        public virtual void Finish() => ActivityStack.Finish(this);

        public void FinishAffinity()
        {
            lock (Screen.Activities)
                foreach (var a in Screen.Activities.ToList()) a.Finish();
        }

        public void InvalidateOptionsMenu() => Looper.Post(() => ActivityStack.BuildMenu(this));

        protected virtual void OnCreate(Bundle savedInstanceState) { }
        protected virtual void OnPostCreate(Bundle savedInstanceState) { }
        protected virtual void OnStart() { }
        protected virtual void OnRestart() { }
        protected virtual void OnResume() { }
        protected virtual void OnPause() { }
        protected virtual void OnStop() { }
        protected virtual void OnDestroy() { }
        protected virtual void OnNewIntent(Intent intent) { }

        public virtual void OnBackPressed() => Finish();
        public virtual bool OnCreateOptionsMenu(IMenu menu) => true;
        public virtual bool OnPrepareOptionsMenu(IMenu menu) => true;
        public virtual bool OnOptionsItemSelected(IMenuItem item) => false;
        public virtual void OnConfigurationChanged(Configuration newConfig) { }
        public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, [Android.Runtime.GeneratedEnum] Permission[] grantResults) { }
        public virtual void OnTrimMemory(TrimMemory level) { }

        // Hooks the fragment activity uses to run its fragments along.
        internal virtual void Lifecycle(string step) { }
        internal virtual bool FragmentsMenu(IMenu menu, IMenuItem selected) => false;

        internal void DoCreate() { OnCreate(null); Created = true; Lifecycle("create"); }
        internal void DoStart() { if (!Started) { OnStart(); Started = true; Lifecycle("start"); } }
        internal void DoPostCreate() => OnPostCreate(null);
        internal void DoResume() { if (!Resumed) { OnResume(); Resumed = true; Lifecycle("resume"); } }
        internal void DoPause() { if (Resumed) { Resumed = false; Lifecycle("pause"); OnPause(); } }
        internal void DoStop() { if (Started) { Started = false; Lifecycle("stop"); OnStop(); } }
        internal void DoRestart() { if (!Started) OnRestart(); }
        internal void DoDestroy() { if (!Destroyed) { Destroyed = true; Lifecycle("destroy"); OnDestroy(); } }
        internal void DoNewIntent(Intent i) { Intent = i; OnNewIntent(i); }
    }

    // StartActivity/Finish: the activity stack of the one task, run on the UI queue.
    internal static class ActivityStack
    {
        // Screens of the system (settings pages) the app may open: shown as a line, not run.
        public static void Start(Intent intent)
        {
            Looper.Post(() =>
            {
                var type = intent.Component;
                if (type == null)
                {
                    Output.Say("ACTIVITY: " + intent.Action);
                    return;
                }
                var attr = type.GetCustomAttribute<ActivityAttribute>();
                List<Activity> stack;
                lock (Screen.Activities) stack = Screen.Activities.Where(a => !a.IsFinishing).ToList();
                var below = stack.LastOrDefault();

                if ((intent.Flags & ActivityFlags.ClearTop) != 0)
                {
                    var existing = stack.LastOrDefault(a => a.GetType() == type);
                    if (existing != null)
                    {
                        foreach (var a in stack.Skip(stack.IndexOf(existing) + 1).Reverse()) Remove(a);
                        if (attr?.LaunchMode == LaunchMode.SingleTop)
                        {
                            existing.DoNewIntent(intent);
                            existing.DoRestart();
                            existing.DoStart();
                            existing.DoResume();
                            return;
                        }
                        Remove(existing);
                        lock (Screen.Activities) below = Screen.Activities.LastOrDefault(a => !a.IsFinishing);
                    }
                }
                else if (attr?.LaunchMode == LaunchMode.SingleTop && below != null && below.GetType() == type)
                {
                    below.DoNewIntent(intent);
                    return;
                }

                var act = (Activity)Activator.CreateInstance(type);
                act.Intent = intent;
                act.Title = Apk.Text(attr?.Label) ?? type.Name;
                below?.DoPause();
                lock (Screen.Activities) Screen.Activities.Add(act);
                act.DoCreate();
                if (act.IsFinishing) return;
                act.DoStart();
                act.DoPostCreate();
                act.DoResume();
                BuildMenu(act);
                if (below != null && below != act)
                {
                    if (below.GetType().GetCustomAttribute<ActivityAttribute>()?.NoHistory == true) Remove(below);
                    else below.DoStop();
                }
            });
        }

        public static void Finish(Activity a)
        {
            if (a.IsFinishing) return;
            a.IsFinishing = true;
            Looper.Post(() =>
            {
                bool wasTop;
                lock (Screen.Activities) wasTop = Screen.Activities.LastOrDefault() == a;
                Remove(a);
                if (wasTop)
                {
                    var top = Screen.Current;
                    if (top != null && !top.IsFinishing)
                    {
                        top.DoRestart();
                        top.DoStart();
                        top.DoResume();
                        BuildMenu(top);
                    }
                }
            });
        }

        internal static void Remove(Activity a)
        {
            a.IsFinishing = true;
            lock (Screen.Activities) Screen.Activities.Remove(a);
            lock (Screen.Dialogs) Screen.Dialogs.RemoveAll(d => d.Owner == a);
            a.DoPause();
            a.DoStop();
            a.DoDestroy();
        }

        public static void BuildMenu(Activity a)
        {
            if (a.Destroyed) return;
            var menu = new Menu(a);
            if (a.OnCreateOptionsMenu(menu))
            {
                a.FragmentsMenu(menu, null);
                a.OnPrepareOptionsMenu(menu);
                a.OptionsMenu = menu;
            }
        }
    }

    public class Dialog : Java.Lang.Object
    {
        Window _window;

        public Dialog(Context context)
        {
            Context = context;
            Owner = context as Activity;
        }

        public Context Context { get; }
        internal Activity Owner;
        internal View ContentView;
        internal bool Cancelable = true;
        public bool IsShowing { get; private set; }
        public Window Window => _window ??= new Window();

        public void SetContentView(int layoutResID) => ContentView = new LayoutInflater(Context).Inflate(layoutResID, null);
        public void SetContentView(View view) => ContentView = view;
        public View FindViewById(int id) => ContentView?.FindViewById(id);
        public T FindViewById<T>(int id) where T : View => ContentView?.FindViewById<T>(id);
        public void SetCancelable(bool flag) => Cancelable = flag;

        public virtual void Show()
        {
            IsShowing = true;
            lock (Screen.Dialogs) if (!Screen.Dialogs.Contains(this)) Screen.Dialogs.Add(this);
        }

        public virtual void Dismiss()
        {
            IsShowing = false;
            lock (Screen.Dialogs) Screen.Dialogs.Remove(this);
        }

        public void Cancel() => Dismiss();

        internal virtual string Describe() => GetType().Name;

        // Back on a dialog: a cancelable one closes.
        internal virtual void Back() { if (Cancelable) Dismiss(); }
        internal virtual bool Press(string button) => false;
    }

    public class AlertDialog : Dialog
    {
        internal string TitleText, MessageText;
        internal readonly Dictionary<int, (string text, EventHandler<DialogClickEventArgs> handler)> Buttons = new Dictionary<int, (string, EventHandler<DialogClickEventArgs>)>();

        public AlertDialog(Context context) : base(context) { }

        public void SetTitle(string title) => TitleText = title;
        public void SetMessage(string message) => MessageText = message;

        internal override string Describe()
        {
            var parts = new List<string>();
            if (TitleText != null) parts.Add("\"" + TitleText + "\"");
            if (MessageText != null) parts.Add("\"" + MessageText.Replace("\n", "\\n") + "\"");
            foreach (var b in Buttons.OrderByDescending(b => b.Key))
                parts.Add("[" + (b.Key == -1 ? "positive" : b.Key == -2 ? "negative" : "neutral") + ": " + b.Value.text + "]");
            return string.Join(" ", parts);
        }

        internal override bool Press(string button)
        {
            int which = button == "positive" ? -1 : button == "negative" ? -2 : button == "neutral" ? -3 : 0;
            if (!Buttons.TryGetValue(which, out var b)) return false;
            Dismiss();
            b.handler?.Invoke(this, new DialogClickEventArgs(which));
            return true;
        }

        public class Builder : Java.Lang.Object
        {
            readonly Context _context;
            readonly AlertDialog _dialog;

            public Builder(Context context)
            {
                _context = context;
                _dialog = new AlertDialog(context);
            }

            public Builder SetTitle(int titleId) { _dialog.TitleText = Apk.String(titleId); return this; }
            public Builder SetTitle(string title) { _dialog.TitleText = title; return this; }
            public Builder SetMessage(int messageId) { _dialog.MessageText = Apk.String(messageId); return this; }
            public Builder SetMessage(string message) { _dialog.MessageText = message; return this; }
            public Builder SetCancelable(bool cancelable) { _dialog.Cancelable = cancelable; return this; }
            public Builder SetView(int layoutResId) { _dialog.ContentView = new LayoutInflater(_context).Inflate(layoutResId, null); return this; }
            public Builder SetView(View view) { _dialog.ContentView = view; return this; }
            public Builder SetPositiveButton(int textId, EventHandler<DialogClickEventArgs> handler) => Button(-1, Apk.String(textId), handler);
            public Builder SetPositiveButton(string text, EventHandler<DialogClickEventArgs> handler) => Button(-1, text, handler);
            public Builder SetNegativeButton(int textId, EventHandler<DialogClickEventArgs> handler) => Button(-2, Apk.String(textId), handler);
            public Builder SetNegativeButton(string text, EventHandler<DialogClickEventArgs> handler) => Button(-2, text, handler);
            public Builder SetNeutralButton(string text, EventHandler<DialogClickEventArgs> handler) => Button(-3, text, handler);

            Builder Button(int which, string text, EventHandler<DialogClickEventArgs> handler)
            {
                _dialog.Buttons[which] = (text, handler);
                return this;
            }

            public AlertDialog Create() => _dialog;

            public AlertDialog Show()
            {
                _dialog.Show();
                return _dialog;
            }
        }
    }

    public class ProgressDialog : AlertDialog
    {
        public ProgressDialog(Context context) : base(context) { }
    }

    public abstract class Service : ContextWrapper
    {
        static readonly Dictionary<Type, Service> _running = new Dictionary<Type, Service>();
        static int _startId;

        public abstract IBinder OnBind(Intent intent);
        public virtual void OnCreate() { }
        public virtual StartCommandResult OnStartCommand(Intent intent, StartCommandFlags flags, int startId) => StartCommandResult.Sticky;
        public virtual void OnDestroy() { }

        internal static Service Running(Type type)
        {
            lock (_running) return _running.TryGetValue(type, out var s) ? s : null;
        }

        // The live threads of a running service: the loops its start commands started.
        public static int LiveThreads(Type type) => Running(type)?._threads.Alive ?? 0;

        // The service's own threads: its start commands and the tasks they start run each on a
        // thread of their own (the service's task scheduler), which a force-stop interrupts.
        readonly Threads _threads = new Threads();

        sealed class Threads : System.Threading.Tasks.TaskScheduler
        {
            readonly List<Thread> _all = new List<Thread>();

            protected override void QueueTask(System.Threading.Tasks.Task task)
            {
                var t = new Thread(() => TryExecuteTask(task)) { IsBackground = true, Name = "service task" };
                lock (_all) { _all.RemoveAll(x => !x.IsAlive); _all.Add(t); }
                t.Start();
            }

            protected override bool TryExecuteTaskInline(System.Threading.Tasks.Task task, bool taskWasPreviouslyQueued) => false;
            protected override IEnumerable<System.Threading.Tasks.Task> GetScheduledTasks() => new System.Threading.Tasks.Task[0];

            public int Alive
            {
                get { lock (_all) return _all.Count(t => t.IsAlive); }
            }

            public void Interrupt()
            {
                lock (_all) foreach (var t in _all) if (t.IsAlive && t != Thread.CurrentThread) t.Interrupt();
            }
        }

        // OnCreate (first start) and OnStartCommand run on their own thread: the app's service
        // loops may never return.
        internal static ComponentName Start(Context context, Intent intent)
        {
            var type = intent.Component;
            if (type == null) return null;
            Service s;
            bool created = false;
            lock (_running)
            {
                if (!_running.TryGetValue(type, out s))
                {
                    s = (Service)Activator.CreateInstance(type);
                    _running[type] = s;
                    created = true;
                }
            }
            int id = Interlocked.Increment(ref _startId);
            new System.Threading.Tasks.Task(() =>
            {
                try
                {
                    if (created) s.OnCreate();
                    s.OnStartCommand(intent, StartCommandFlags.None, id);
                }
                catch (Exception e) { Console.Error.WriteLine("SERVICE EXCEPTION " + type.Name + ": " + e); }
            }).Start(s._threads);
            return new ComponentName(type);
        }

        // A force-stop: the services are stopped and their sleeping or waiting threads woken
        // with ThreadInterruptedException, so that their loops end.
        internal static void StopAll()
        {
            List<Service> all;
            lock (_running) all = _running.Values.ToList();
            foreach (var s in all)
            {
                Stop(new Intent { Component = s.GetType() });
                s._threads.Interrupt();
            }
        }

        internal static bool Stop(Intent intent)
        {
            Service s;
            lock (_running)
            {
                if (intent.Component == null || !_running.TryGetValue(intent.Component, out s)) return false;
                _running.Remove(intent.Component);
            }
            try { s.OnDestroy(); } catch (Exception e) { Console.Error.WriteLine("SERVICE EXCEPTION: " + e); }
            return true;
        }
    }

    public sealed class PendingIntent : Java.Lang.Object
    {
        internal Context Context;
        internal Intent Intent;
        internal bool Broadcast;
        internal bool Cancelled;

        public static PendingIntent GetActivity(Context context, int requestCode, Intent intent, PendingIntentFlags flags)
            => new PendingIntent { Context = context, Intent = intent };

        public static PendingIntent GetBroadcast(Context context, int requestCode, Intent intent, PendingIntentFlags flags)
            => new PendingIntent { Context = context, Intent = intent, Broadcast = true };

        public void Cancel() => Cancelled = true;

        internal void Send()
        {
            if (Cancelled) return;
            if (Broadcast && Intent.Component != null)
                ((BroadcastReceiver)Activator.CreateInstance(Intent.Component)).OnReceive(Context, Intent);
            else if (!Broadcast) Context.StartActivity(Intent);
        }
    }

    // Alarms fire their pending intent on the UI queue.
    public class AlarmManager : Java.Lang.Object
    {
        static readonly List<(PendingIntent pi, Action fire)> _alarms = new List<(PendingIntent, Action)>();

        public void SetExactAndAllowWhileIdle(AlarmType type, long triggerAtMillis, PendingIntent operation)
        {
            Action fire = null;
            fire = () => { lock (_alarms) _alarms.RemoveAll(a => a.fire == fire); operation.Send(); };
            lock (_alarms) _alarms.Add((operation, fire));
            Looper.Post(fire, Math.Max(0, triggerAtMillis - Java.Lang.JavaSystem.CurrentTimeMillis()));
        }

        public void SetInexactRepeating(AlarmType type, long triggerAtMillis, long intervalMillis, PendingIntent operation)
        {
            Action fire = null;
            fire = () =>
            {
                if (operation.Cancelled) return;
                Looper.Post(fire, intervalMillis);
                operation.Send();
            };
            lock (_alarms) _alarms.Add((operation, fire));
            Looper.Post(fire, Math.Max(0, triggerAtMillis - Java.Lang.JavaSystem.CurrentTimeMillis()));
        }

        public void Cancel(PendingIntent operation)
        {
            lock (_alarms)
                foreach (var a in _alarms.Where(a => a.pi == operation || (a.pi.Intent?.Component != null && a.pi.Intent.Component == operation.Intent?.Component)).ToList())
                {
                    Looper.Remove(a.fire);
                    _alarms.Remove(a);
                }
        }
    }

    public class Notification : Java.Lang.Object
    {
        public const string CategoryAlarm = "alarm";
        public static Android.Media.AudioAttributes AudioAttributesDefault { get; } = new Android.Media.AudioAttributes();
        public NotificationDefaults Defaults { get; set; }
        public Android.Net.Uri Sound { get; set; }
        internal string Title, Text;
    }

    public sealed class NotificationChannel : Java.Lang.Object
    {
        public NotificationChannel(string id, string name, NotificationImportance importance) { Id = id; Name = name; }
        public string Id { get; }
        public string Name { get; }
        public string Description { get; set; }
        public NotificationVisibility LockscreenVisibility { get; set; }
        public void EnableVibration(bool vibration) { }
        public void SetSound(Android.Net.Uri sound, Android.Media.AudioAttributes audioAttributes) { }
    }

    public class NotificationManager : Java.Lang.Object
    {
        public void CreateNotificationChannel(NotificationChannel channel) { }
        public void Notify(int id, Notification notification) => Output.Say("NOTIFICATION: " + notification.Title + ": " + notification.Text);
    }
}
