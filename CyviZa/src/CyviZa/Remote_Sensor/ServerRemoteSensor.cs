/*
 * Outer JSON envelope whose Remote_Data member holds one sensor reading.
 */
namespace CyviZa.Remote_Sensor
{
    public class ServerRemoteSensor
    {
        public Remote_Data Remote_Data = new Remote_Data();
    }
}
