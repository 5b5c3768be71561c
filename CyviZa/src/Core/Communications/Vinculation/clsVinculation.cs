using Core.Connection.Ping.Free;
using System;
using System.Collections.Generic;
using System.Threading;
using static Core.Connection.Ping.Free.clsConnection;

namespace Core.Communications.Vinculation
{
    /// <summary>
    /// Finds hosts that accept a connection on port 443 within one subnet prefix.
    /// </summary>
    public class clsVinculation
    {
        private string Ip_Base;

        public List<string> Ips = new List<string>();

        public clsVinculation(string ip_base)
        {
            Ip_Base = ip_base;
        }

        /// <summary>
        /// Ip_Base must end with the separator, for example "192.168.1." gives .2 to .253. One
        /// thread is started every 100 ms, so the loop takes about 25 s, and each probe waits up to
        /// 3 s; it returns once every probe has finished.
        /// </summary>
        public bool multicast()
        {
            Ips.Clear();
            List<Thread> threads = new List<Thread>();

            for (int i = 2; i < 254; i++)
            {
                String ip = Ip_Base + Convert.ToString(i);

                Thread XThread = new Thread(() => ping(ip));
                XThread.IsBackground = true;
                XThread.Start();
                threads.Add(XThread);

                Thread.Sleep(100);
            }

            threads.ForEach(t => t.Join());
            return true;
        }
        private void ping(String ip)
        {
            Addresing Address = new Addresing(ip, 443);
            clsConnection Connection = new clsConnection();

            bool ping = Connection.ping(Address, 3000);

            if (ping)
            {
                // Called from many threads at once.
                lock (Ips) Ips.Add(ip);
            }

            Connection.closeConnection();

        }
    }
}
