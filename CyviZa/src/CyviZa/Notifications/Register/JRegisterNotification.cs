/*
 * Unwraps Remote_Data from a JSON reply shaped as ServerRegisterNotification. Empty, null or
 * malformed text ends in the catch and yields null instead of throwing.
 */
using System;
using Newtonsoft.Json;

namespace CyviZa.Notifications.Register
{
    public class JRegisterNotification
    {
        public Remote_Data unzip(String JSON)
        {
            try
            {
                ServerRegisterNotification serverRegisterNotification = new ServerRegisterNotification();
                serverRegisterNotification = JsonConvert.DeserializeObject<ServerRegisterNotification>(JSON);

                return serverRegisterNotification.Remote_Data;
            }
            catch
            {
                return null;
            }
        }
    }
}
