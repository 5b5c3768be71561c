/*
 * Parses a room sensor reply into a ServerRemoteSensorRoom and returns the whole object rather
 * than only Remote_Data, or null on error.
 */
using System;
using Newtonsoft.Json;

namespace CyviZa.Remote_Sensor_Room
{
    public class JRemoteSensorRoom
    {
        public ServerRemoteSensorRoom unzip(String JSON)
        {
            try
            {
                var RMain = JsonConvert.DeserializeObject<ServerRemoteSensorRoom>(JSON);

                return RMain;
            }
            catch
            {
                return null;
            }
        }
    }
}
