/*
 * Serializes multisensor requests to JSON and parses replies. Unlike the unzip methods that unwrap
 * Remote_Data, unzip here returns the whole ServerRemoteMultisensor envelope, or null when parsing
 * throws.
 */
using System;
using Newtonsoft.Json;

namespace CyviZa.Remote_Multisensor
{
    public class JRemoteMultisensor
    {
        /// <summary>
        /// Copies home id, operation and window id into a new RequestRemoteMultisensor and
        /// serializes it. A null Id_Window is written as JSON null.
        /// </summary>
        public String zip(int Id_Home,
                          int Op,
                          String Id_Window)
        {
            RequestRemoteMultisensor requestRemoteMultisensor = new RequestRemoteMultisensor();

            requestRemoteMultisensor.Home_Data.Id_Home = Id_Home;
            requestRemoteMultisensor.Operation_Data.Op = Op;
            requestRemoteMultisensor.Window_Data.Id_Window = Id_Window;

            return JsonConvert.SerializeObject(requestRemoteMultisensor);
        }

        /// <summary>
        /// The caller must read Remote_Data from the result. For empty input Json.NET returns null,
        /// and that null is passed on as is.
        /// </summary>
        public ServerRemoteMultisensor unzip(String JSON)
        {
            try
            {
                return JsonConvert.DeserializeObject<ServerRemoteMultisensor>(JSON);
            }
            catch
            {
                return null;
            }
        }
    }
}
