/*
 * Serializes actuator requests to JSON and reads actuator replies back. zip fills a new
 * RequestRemoteActuator and returns its JSON text, and unzip returns the Remote_Data inside a
 * ServerRemoteActuator reply, or null on failure.
 */
using System;
using Newtonsoft.Json;

namespace CyviZa.Remote_Actuator
{
    public class JRemoteActuator
    {
        /// <summary>
        /// Each argument is copied into its nested object: home id, then operation, arguments and
        /// date, then window id. Json.NET writes null Args, Date or Id_Window as JSON nulls.
        /// </summary>
        public String zip(int Id_Home,
                          int Op,
                          String Args,
                          String Date,
                          String Id_Window)
        {
            RequestRemoteActuator requestRemoteActuator = new RequestRemoteActuator();

            requestRemoteActuator.Home_Data.Id_Home = Id_Home;
            requestRemoteActuator.Operation_Data.Op = Op;
            requestRemoteActuator.Operation_Data.Args = Args;
            requestRemoteActuator.Operation_Data.Date = Date;
            requestRemoteActuator.Window_Data.Id_Window = Id_Window;

            return JsonConvert.SerializeObject(requestRemoteActuator);
        }

        /// <summary>
        /// Empty, null or malformed text is caught and gives null, never an exception.
        /// </summary>
        public Remote_Data unzip(String JSON)
        {
            try
            {
                ServerRemoteActuator serverRemoteActuator = new ServerRemoteActuator();

                serverRemoteActuator = JsonConvert.DeserializeObject<ServerRemoteActuator>(JSON);

                return serverRemoteActuator.Remote_Data;
            }
            catch
            {
                return null;
            }
        }
    }
}
