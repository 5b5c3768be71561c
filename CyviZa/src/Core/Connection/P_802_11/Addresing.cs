namespace Core.Connection.P_802_11
{
    /// <summary>
    /// Dirección de un dispositivo en la red Wi-Fi: IP y puerto.
    /// </summary>
    public class Addresing
    {
        public string Ip;
        public int Port;

        public Addresing(string ip, int port)
        {
            Ip = ip;
            Port = port;
        }
    }
}
