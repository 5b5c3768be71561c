/*
 * Wrapper whose Remote_Data stays null until assigned.
 */
namespace CyviZa.Temporally_Token
{
    public class RequestTToken
    {
        public Remote_Data Remote_Data;
    }
}
