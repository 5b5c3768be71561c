/*
 * Outer JSON envelope whose Remote_Data member holds the home-wide sensor reply.
 */
using Newtonsoft.Json;

namespace CyviZa.Remote_Sensor_Home
{
    public class ServerRemoteSensorHome
    {
        public Remote_Data Remote_Data = new Remote_Data();
    }
}
