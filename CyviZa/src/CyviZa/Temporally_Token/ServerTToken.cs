/*
 * Token reply wrapper; Remote_Data is null unless the JSON supplies it.
 */
namespace CyviZa.Temporally_Token
{
    public class ServerTToken
    {
        public Remote_Data Remote_Data;
    }
}
