/*
 * Outer JSON envelope whose one member, Remote_Data, holds the registration reply.
 */
namespace CyviZa.Notifications.Register
{
    public class ServerRegisterNotification
    {
        public Remote_Data Remote_Data = new Remote_Data();
    }
}
