namespace Core.Connection.Ping.Free
{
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
