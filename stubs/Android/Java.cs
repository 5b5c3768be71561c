// Stand-in for the Java.* runtime types (Java.Lang.Object root, String, Runtime/Process, Thread) that the app calls.
using System;
using System.Collections.Generic;

namespace Java.Lang
{
    public interface ICharSequence
    {
    }

    public class Object : IDisposable
    {
        public void Dispose()
        {
            Dispose(true);
        }

        protected virtual void Dispose(bool disposing)
        {
        }

        public static implicit operator Object(bool value) => new Boxed(value);
        public static implicit operator Object(string value) => value == null ? null : new String(value);
        public static explicit operator string(Object value) => value?.ToString();

        // A .NET value carried as a Java object (the binding's Java.Lang.Boolean, Integer...).
        internal sealed class Boxed : Object
        {
            public readonly object Value;
            public Boxed(object value) { Value = value; }
            public override string ToString() => Value is bool b ? (b ? "true" : "false") : Convert.ToString(Value);
        }
    }

    public sealed class String : Object, ICharSequence
    {
        readonly string _value;
        public String(string value) { _value = value; }
        public override string ToString() => _value;
    }

    public sealed class JavaSystem : Object
    {
        public static long CurrentTimeMillis() => DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
    }

    public class Thread : Object
    {
        public static void Sleep(long millis) => System.Threading.Thread.Sleep((int)millis);
    }

    // A started program (ping): Java's waitFor/exitValue/destroy over System.Diagnostics.Process.
    public abstract class Process : Object
    {
        public abstract int WaitFor();
        public abstract int ExitValue();
        public abstract void Destroy();
    }

    internal sealed class OsProcess : Process
    {
        readonly System.Diagnostics.Process _p;
        public OsProcess(string[] cmd)
        {
            var psi = new System.Diagnostics.ProcessStartInfo(cmd[0]) { RedirectStandardOutput = true, RedirectStandardError = true, UseShellExecute = false };
            for (int i = 1; i < cmd.Length; i++) psi.ArgumentList.Add(cmd[i]);
            _p = System.Diagnostics.Process.Start(psi);
            _p.OutputDataReceived += (s, e) => { };
            _p.ErrorDataReceived += (s, e) => { };
            _p.BeginOutputReadLine();
            _p.BeginErrorReadLine();
        }
        public override int WaitFor() { _p.WaitForExit(); return _p.ExitCode; }
        public override int ExitValue()
        {
            // Java throws IllegalThreadStateException while the process still runs.
            if (!_p.HasExited) throw new InvalidOperationException("process has not exited");
            return _p.ExitCode;
        }
        public override void Destroy() { try { if (!_p.HasExited) _p.Kill(); } catch { } }
    }

    public sealed class Runtime : Object
    {
        static readonly Runtime _runtime = new Runtime();
        public static Runtime GetRuntime() => _runtime;
        public void Gc() => GC.Collect();
        public Process Exec(string[] cmd) => new OsProcess(cmd);
        public Process Exec(string cmd) => new OsProcess(cmd.Split(' ', StringSplitOptions.RemoveEmptyEntries));
    }
}

namespace Java.Util
{
    public class BitSet : Java.Lang.Object
    {
        readonly HashSet<int> _bits = new HashSet<int>();
        public void Set(int index) => _bits.Add(index);
    }
}

namespace Java.Interop
{
    public static class TypeManager
    {
        public static void RegisterPackages(string[] packages, Converter<string, Type>[] lookups)
        {
        }

        public static string LookupTypeMapping(string[] mappings, string javaType)
        {
            for (int i = 0; i + 1 < mappings.Length; i += 2)
                if (mappings[i] == javaType) return mappings[i + 1];
            return null;
        }
    }
}

namespace Java.IO { internal class __Placeholder { } }
namespace Java.Net { internal class __Placeholder { } }
namespace Java.Security { internal class __Placeholder { } }
