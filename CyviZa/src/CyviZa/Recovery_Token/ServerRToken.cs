/*
 * Reply wrapper; Remote_Data is null unless the JSON supplies it.
 */
namespace CyviZa.Recovery_Token
{
    public class ServerRToken
    {
        public Remote_Data Remote_Data;
    }
}
