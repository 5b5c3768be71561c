/*
 * Top-level reply wrapper; Remote_Data starts as a default instance before deserialization.
 */
namespace CyviZa.Alarm_Scan.User
{
    public class ServerAlarmScan
    {
        public Remote_Data Remote_Data = new Remote_Data();
    }
}
