/*
 * Wrapper whose Remote_Data stays null until assigned.
 */
namespace CyviZa.Recovery_Token
{
    public class RequestRToken
    {
        public Remote_Data Remote_Data;
    }
}
