/*
 * Reply wrapper whose Remote_Data starts as a default instance.
 */
namespace CyviZa.Alarm_State
{
    public class ServerAlarmState
    {
        public Remote_Data Remote_Data = new Remote_Data();
    }
}
