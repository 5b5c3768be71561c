using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Xunit;

namespace Bralalia.Tests.CoreLib
{
    // The Core tests share clsEnvironment, the local device port 9500 and the DB: run them one by one.
    [CollectionDefinition("Core", DisableParallelization = true)]
    public class CoreCollection { }

    /// <summary>
    /// A TcpListener on 127.0.0.1 that keeps the first line each connection sends.
    /// </summary>
    sealed class Loopback : IDisposable
    {
        public readonly TcpListener Listener;
        public int Connections;
        public string Received;
        readonly string Reply;
        readonly bool Read;
        readonly Task Loop;

        /// <summary>
        /// read = false: count the connection and close it at once (a TLS client then fails fast).
        /// </summary>
        public Loopback(int port = 0, string reply = null, bool read = true)
        {
            Reply = reply;
            Read = read;
            Listener = new TcpListener(IPAddress.Loopback, port);
            Listener.Start();
            Loop = Task.Run(Serve);
        }

        public int Port => ((IPEndPoint)Listener.LocalEndpoint).Port;

        async Task Serve()
        {
            try
            {
                while (true)
                {
                    using TcpClient client = await Listener.AcceptTcpClientAsync();
                    Connections++;
                    if (!Read) continue;

                    NetworkStream stream = client.GetStream();
                    stream.ReadTimeout = 3000;
                    StringBuilder text = new StringBuilder();
                    byte[] buffer = new byte[1024];
                    int read;
                    try
                    {
                        while (!text.ToString().Contains("\n") && (read = stream.Read(buffer, 0, buffer.Length)) > 0)
                            text.Append(Encoding.UTF8.GetString(buffer, 0, read));
                    }
                    catch (IOException) { }
                    Received = text.ToString();

                    if (Reply != null)
                    {
                        byte[] bytes = Encoding.UTF8.GetBytes(Reply);
                        stream.Write(bytes, 0, bytes.Length);
                    }
                }
            }
            catch { }
        }

        public void Dispose()
        {
            Listener.Stop();
            Loop.Wait(2000);
        }

        /// <summary>
        /// True when /etc/hosts sends the host to loopback (stubs/setup); without it a request would
        /// ask the outside DNS, which the tests must not do.
        /// </summary>
        public static bool HostIsLoopback(string host)
        {
            return File.ReadAllLines("/etc/hosts")
                       .Select(l => l.Split('#')[0].Split((char[])null, StringSplitOptions.RemoveEmptyEntries))
                       .Any(f => f.Length > 1 && f[0].StartsWith("127.") && f.Skip(1).Contains(host));
        }
    }
}
