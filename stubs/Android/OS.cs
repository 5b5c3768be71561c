// Stand-in for Android.OS: AsyncTask on worker threads with its UI steps on the UI queue, Bundle, Build, CountDownTimer.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using StandIn;

namespace Java.Util.Concurrent
{
    public interface IExecutor
    {
    }
}

namespace Android.OS
{
    public enum BuildVersionCodes { Kitkat = 19, Lollipop = 21, M = 23, N = 24, O = 26, P = 28, Q = 29, R = 30, S = 31, Tiramisu = 33 }

    public interface IBinder
    {
    }

    public class Binder : Java.Lang.Object, IBinder
    {
    }

    public class Build : Java.Lang.Object
    {
        public static string Manufacturer => "StandIn";
        public static string Model => "StandIn Phone";
        public static string Product => "standin";

        public class VERSION : Java.Lang.Object
        {
            public static string Release => "10";
            public static string Sdk => ((int)SdkInt).ToString();
            public static BuildVersionCodes SdkInt => BuildVersionCodes.Q;
        }
    }

    public sealed class Bundle : Java.Lang.Object
    {
        readonly Dictionary<string, object> _values = new Dictionary<string, object>();

        public int GetInt(string key) => _values.TryGetValue(key, out var v) && v is int i ? i : 0;
        public string GetString(string key) => _values.TryGetValue(key, out var v) ? v as string : null;
        public ICollection<string> KeySet() => _values.Keys.ToList();
        public void PutInt(string key, int value) => _values[key] = value;
        public void PutString(string key, string value) => _values[key] = value;
        public bool ContainsKey(string key) => _values.ContainsKey(key);
        internal void PutAll(Bundle other) { foreach (var kv in other._values) _values[kv.Key] = kv.Value; }
    }

    public sealed class LocaleList : Java.Lang.Object
    {
        public string ToLanguageTags() => "es-ES";
    }

    public class Environment : Java.Lang.Object
    {
    }

    public sealed class Process : Java.Lang.Object
    {
        public static int MyPid() => System.Environment.ProcessId;

        // Killing the app's own process ends its activities.
        public static void KillProcess(int pid)
        {
            Output.Say("PROCESS: killed");
            lock (Screen.Activities) foreach (var a in Screen.Activities.ToList()) a.Finish();
        }
    }

    public abstract class AsyncTask : Java.Lang.Object
    {
        sealed class Executor : Java.Lang.Object, Java.Util.Concurrent.IExecutor
        {
            public readonly bool Serial;
            public Executor(bool serial) { Serial = serial; }
        }

        static readonly object _serial = new object();
        public static Java.Util.Concurrent.IExecutor ThreadPoolExecutor { get; } = new Executor(false);
        public static Java.Util.Concurrent.IExecutor SerialExecutor { get; } = new Executor(true);

        bool _started;
        volatile bool _cancelled;

        public bool IsCancelled => _cancelled;

        protected abstract Java.Lang.Object DoInBackground(params Java.Lang.Object[] @params);
        protected virtual void OnPreExecute() { }
        protected virtual void OnPostExecute(Java.Lang.Object result) { }
        protected virtual void OnCancelled() { }

        public AsyncTask Execute(params Java.Lang.Object[] @params) => ExecuteOnExecutor(SerialExecutor, @params);

        // OnPreExecute on the caller (the UI thread), DoInBackground on a worker, then
        // OnPostExecute (or OnCancelled) on the UI queue.
        public AsyncTask ExecuteOnExecutor(Java.Util.Concurrent.IExecutor exec, params Java.Lang.Object[] @params)
        {
            if (_started) throw new InvalidOperationException("Cannot execute task: the task has already been executed (a task can be executed only once)");
            _started = true;
            OnPreExecute();
            bool serial = (exec as Executor)?.Serial ?? true;
            Looper.BeginWork();
            var t = new Thread(() =>
            {
                try
                {
                    Java.Lang.Object result = null;
                    bool ok = false;
                    try
                    {
                        if (serial) Monitor.Enter(_serial);
                        result = DoInBackground(@params);
                        ok = true;
                    }
                    catch (Exception e) { Console.Error.WriteLine("ASYNCTASK EXCEPTION " + GetType().Name + ": " + e); }
                    finally { if (serial) Monitor.Exit(_serial); }
                    if (ok) Looper.Post(() => { if (_cancelled) OnCancelled(); else OnPostExecute(result); });
                }
                finally { Looper.EndWork(); }
            }) { IsBackground = true, Name = GetType().Name };
            t.Start();
            return this;
        }

        public bool Cancel(bool mayInterruptIfRunning)
        {
            if (_cancelled) return false;
            _cancelled = true;
            return true;
        }
    }

    public abstract class CountDownTimer : Java.Lang.Object
    {
        readonly long _millis, _interval;
        int _run;

        protected CountDownTimer(long millisInFuture, long countDownInterval) { _millis = millisInFuture; _interval = countDownInterval; }

        public abstract void OnFinish();
        public abstract void OnTick(long millisUntilFinished);

        public CountDownTimer Start()
        {
            int run = ++_run;
            long end = Looper.Now + _millis;
            Action step = null;
            step = () =>
            {
                if (run != _run) return;
                long left = end - Looper.Now;
                if (left <= 0) { OnFinish(); return; }
                if (left >= _interval) OnTick(left);
                Looper.Post(step, Math.Min(left, _interval));
            };
            Looper.Post(step);
            return this;
        }

        public void Cancel() => _run++;
    }
}
