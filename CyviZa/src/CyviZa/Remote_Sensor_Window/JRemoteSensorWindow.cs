/*
 * Parses a window sensor reply into a ServerRemoteSensorWindow and returns the whole object, or
 * null when the JSON cannot be read.
 */
using System;
using Newtonsoft.Json;

namespace CyviZa.Remote_Sensor_Window
{
    public class JRemoteSensorWindow
    {
        public ServerRemoteSensorWindow unzip(String JSON)
        {
            try
            {
                var RMain = JsonConvert.DeserializeObject<ServerRemoteSensorWindow>(JSON);

                return RMain;
            }
            catch
            {
                return null;
            }
        }
    }
}
