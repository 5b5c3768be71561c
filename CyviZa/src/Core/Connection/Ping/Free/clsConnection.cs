using System;
using System.Net.Sockets;

namespace Core.Connection.Ping.Free
{
    /// <summary>
    /// Comprueba que un dispositivo acepta conexiones TCP en un puerto (no es un ping ICMP).
    /// </summary>
    public class clsConnection : IDisposable
    {
        TcpClient Client = null;

        public bool ping(Addresing Address)
        {
            return ping(Address, 3000);
        }

        public bool ping(Addresing Address, int Timeout)
        {
            try
            {
                closeConnection();
                Client = new TcpClient();
                return Client.ConnectAsync(Address.Ip, Address.Port).Wait(Timeout) && Client.Connected;
            }
            catch
            {
                return false;
            }
            finally
            {
                closeConnection();
            }
        }

        public void closeConnection()
        {
            try { if (Client != null) Client.Close(); }
            catch { }
            Client = null;
        }

        public void Dispose()
        {
            closeConnection();
            GC.SuppressFinalize(this);
        }
    }
}
