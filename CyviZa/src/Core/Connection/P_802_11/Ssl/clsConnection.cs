using System.Net.Security;
using System.Net.Sockets;

namespace Core.Connection.P_802_11.Ssl
{
    /// <summary>
    /// Conexión TLS con una ventana (puerto 443). El certificado del dispositivo se valida con los
    /// certificados raíz del sistema para la IP a la que se conecta.
    /// </summary>
    public class clsConnection : Free.v2.clsConnection
    {
        public override bool Connect(P_802_11.Addresing Address)
        {
            if (!base.Connect(Address)) return false;

            try
            {
                SslStream Ssl = new SslStream(Stream, false);
                Ssl.AuthenticateAsClient(Address.Ip);
                Stream = Ssl;
                return true;
            }
            catch
            {
                closeConnection();
                return false;
            }
        }
    }
}
