/*
 * Association reply wrapper; Remote_Data preset to a default instance.
 */
namespace CyviZa.Associate_User
{
    public class ServerAssociateUser
    {
        public Remote_Data Remote_Data = new Remote_Data();
    }
}
