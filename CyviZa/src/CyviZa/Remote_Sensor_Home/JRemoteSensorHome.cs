/*
 * Parses a home-wide sensor reply into a ServerRemoteSensorHome envelope. Thrown parse errors give
 * null, and empty input also gives null.
 */
using System;
using Newtonsoft.Json;

namespace CyviZa.Remote_Sensor_Home
{
    public class JRemoteSensorHome
    {
        public ServerRemoteSensorHome unzip(String JSON)
        {
            try
            {
                return JsonConvert.DeserializeObject<ServerRemoteSensorHome>(JSON);
            }
            catch
            {
                return null;
            }
        }
    }
}
