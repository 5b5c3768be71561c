/*
 * Outer JSON envelope whose Remote_Data member holds the delete reply.
 */
namespace CyviZa.OAuth2.Delete_Connection
{
    public class ServerDeleteConnection
    {
        public Remote_Data Remote_Data = new Remote_Data();
    }
}
