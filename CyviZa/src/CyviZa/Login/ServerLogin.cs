/*
 * Login reply wrapper; Remote_Data preset to a default instance.
 */
namespace CyviZa.Login
{
    public class ServerLogin
    {
        public Remote_Data Remote_Data = new Remote_Data();
    }
}
