/*
 * Outer JSON envelope whose Remote_Data member holds the connection list.
 */
namespace CyviZa.OAuth2.Get_Connections
{
    public class ServerGetConnections
    {
        public Remote_Data Remote_Data = new Remote_Data();
    }
}
