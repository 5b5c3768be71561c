/*
 * Registration reply wrapper; Remote_Data stays null when the JSON omits it.
 */
namespace CyviZa.Register
{
    public class ServerRegister
    {
        public Remote_Data Remote_Data;
    }
}
