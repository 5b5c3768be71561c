/*
 * Row type pairing a user with a device token.
 */
namespace Modelo.Notifications
{
    public class NotificationTable
    {
        /// <summary>
        /// Updates and deletes select rows by this id.
        /// </summary>
        public int Id_User { get; set; }
        public string Device_Token { get; set; }
        public int Version { get; set; }
        public string Env { get; set; }
    }
}
