/*
 * Unwraps Remote_Data from a JSON reply shaped as ServerDeleteConnection. Parse errors and empty
 * or null input end in the catch and return null.
 */
using System;
using Newtonsoft.Json;

namespace CyviZa.OAuth2.Delete_Connection
{
    public class JDeleteConnection
    {
        public Remote_Data unzip(String JSON)
        {
            try
            {
                ServerDeleteConnection serverDeleteConnection = new ServerDeleteConnection();

                serverDeleteConnection = JsonConvert.DeserializeObject<ServerDeleteConnection>(JSON);

                return serverDeleteConnection.Remote_Data;
            }
            catch
            {
                return null;
            }
        }
    }
}
