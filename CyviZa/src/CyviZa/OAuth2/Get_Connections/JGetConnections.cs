/*
 * Unwraps Remote_Data from a JSON reply shaped as ServerGetConnections. Bad, empty or null input
 * is caught and gives null.
 */
using System;
using Newtonsoft.Json;

namespace CyviZa.OAuth2.Get_Connections
{
    public class JGetConnections
    {
        public Remote_Data unzip(String JSON)
        {
            try
            {
                ServerGetConnections serverGetConnections = new ServerGetConnections();

                serverGetConnections = JsonConvert.DeserializeObject<ServerGetConnections>(JSON);

                return serverGetConnections.Remote_Data;
            }
            catch
            {
                return null;
            }
        }
    }
}
