namespace Core.Connection.Globals
{
    public static class Ports
    {
        //Puerto TCP de las ventanas en la red local
        public const int LOCAL = 9500;
    }
}
