namespace Core.Connection.P_802_11.Ssl
{
    public class Addresing : P_802_11.Addresing
    {
        public Addresing(string ip, int port) : base(ip, port) { }
    }
}
