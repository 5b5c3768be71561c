/*
 * Serializes single-sensor requests to JSON and parses replies. unzip returns the whole
 * ServerRemoteSensor envelope rather than its Remote_Data, and null when parsing throws.
 */
using System;
using Newtonsoft.Json;

namespace CyviZa.Remote_Sensor
{
    public class JRemoteSensor
    {
        /// <summary>
        /// Copies home id, operation and window id into a new RequestRemoteSensor and serializes
        /// it.
        /// </summary>
        public String zip(int Id_Home,
                          int Op,
                          String Id_Window)
        {
            RequestRemoteSensor requestRemoteSensor = new RequestRemoteSensor();

            requestRemoteSensor.Home_Data.Id_Home = Id_Home;
            requestRemoteSensor.Operation_Data.Op = Op;
            requestRemoteSensor.Window_Data.Id_Window = Id_Window;

            return JsonConvert.SerializeObject(requestRemoteSensor);
        }

        /// <summary>
        /// Empty input gives null from Json.NET, and that null is returned as is. Malformed text is
        /// caught and also gives null.
        /// </summary>
        public ServerRemoteSensor unzip(String JSON)
        {
            try
            {
                return JsonConvert.DeserializeObject<ServerRemoteSensor>(JSON);
            }
            catch
            {
                return null;
            }
        }
    }
}
