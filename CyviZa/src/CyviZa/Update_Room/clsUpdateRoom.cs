using System;
using System.Net;
using System.IO;
using Newtonsoft.Json;
using Core.Errors;
using Core.Environment;

namespace CyviZa.Update_Room
{
    /// <summary>
    /// Sends a room rename or description change as a PUT and keeps the last result in Data.
    /// </summary>
    public class clsUpdateRoom : IDisposable
    {
        /// <summary>
        /// Set on the first WebException so the call is retried at most once per instance; it is
        /// never reset, so a reused instance gets no retry after that.
        /// </summary>
        private Boolean Reafirmation = false;

        public Remote_Data Data = new Remote_Data();

        /// <summary>
        /// Name and Description travel in the query string, not the body; null becomes an empty
        /// value after escaping.
        /// </summary>
        public Remote_Data updateDo(int Id_User, string Bearer, int Id_Home, int Id_Room, String Name, String Description)
        {
            try
            {
                //Declaro la URI al recurso Hope
                string strURI = "https://www.hope-service.example:" + clsEnvironment.Port + "/hope/" + clsEnvironment.Version + "/homes/" + Convert.ToString(Id_Home) + "/rooms/" + Convert.ToString(Id_Room) + "/updatings?name=" + Uri.EscapeDataString(Name ?? string.Empty) + "&description=" + Uri.EscapeDataString(Description ?? string.Empty);

                //creo el solicitante de web y le asigno la uri
                HttpWebRequest request = WebRequest.Create(strURI) as HttpWebRequest;

                // This is a process-wide setting, so every call changes the connection limit for
                // all requests in the application.
                ServicePointManager.DefaultConnectionLimit = 120;

                //Asigno el tipo "Método" que usara la petición.
                request.Method = "PUT";
                request.KeepAlive = false;
                request.Proxy = null;
                // Timeout covers getting the response in milliseconds; ReadWriteTimeout covers
                // reading the body, so a slow body may wait up to 9000 ms.
                request.Timeout = 6000;
                request.ReadWriteTimeout = 9000;
                // The request has no body, so the length is declared as zero before sending.
                request.ContentLength = 0;
                request.PreAuthenticate = true;
                request.Headers.Add("Authorization", "Bearer " + Bearer);

                using (WebResponse response = request.GetResponse())
                {
                    using (StreamReader stream = new StreamReader(response.GetResponseStream()))
                    {
                        //Obtengo si hubo respuesta.
                        string JSON = stream.ReadToEnd().Trim();

                        //Instancio un objeto que recibirá el objeto converido desde JSON
                        ServerUpdateRoom ServerUpdateRoom = new ServerUpdateRoom();

                        //Al objeto recien instaciado lo convierto de JSON a Objeto
                        ServerUpdateRoom = JsonConvert.DeserializeObject<ServerUpdateRoom>(JSON);

                        //El objeto instanciado a Nivel de la clase lo igualo al objeto que en realidad si es recibido el deserializado.
                        Data = ServerUpdateRoom.Remote_Data;

                        response.Close();
                        stream.Close();

                        ServerUpdateRoom = null;

                        request = null;

                        return Data;
                    }
                }
            }
            catch (WebException WebExcepcion)
            {
                // First failure of any WebException kind, including HTTP error statuses, triggers
                // one retry with the same arguments.
                if (!Reafirmation)
                {
                    Reafirmation = true;
                    return updateDo(Id_User, Bearer, Id_Home, Id_Room, Name, Description);
                }
                else
                {
                    // Only a connection failure on the retry yields an error object; any other web
                    // failure returns null.
                    if (WebExcepcion.Status == WebExceptionStatus.ConnectFailure)
                    {
                        // Data may be the default instance or one left by an earlier call, and is
                        // changed in place.
                        Data.Ack = false;
                        Data.Error = new Error();
                        Data.Error.Code = clsErrorCode.CONNECT_FAILURE;
                        Data.Error.Error_Message = clsErrorCode.getErrorMessage(756);

                        return Data;
                    }
                    else
                    {
                        return null;
                    }
                }
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// There is no finalizer or unmanaged resource; this only tells the collector to skip
        /// finalization.
        /// </summary>
        public void Dispose()
        {
            GC.SuppressFinalize(this);
        }
    }

    //Clase que Constituye el Segmento de Error.
    public class Error
    {
        public int Code = 0;
        public string Error_Message = null;
    }

    public class Home_Data
    {
        public int Id_Home = 0;
    }

    /// <summary>
    /// Ack defaults to true, so a response without an Ack field reads as success.
    /// </summary>
    public class Remote_Data
    {
        public Boolean Ack = true;
        public Error Error = null;
    }

    public class Room_Data
    {
        public int Id_Room = 0;
        public string Name = null;
        public string Description = null;
    }

    //Clase que Constituye el Segmento de Vista.
    public class User_Data
    {
        public int Id_User = 0;

    }

    //Clase que Constituye la Petición
    public class RequestUpdateRoom
    {
        public User_Data User_Data = new User_Data();
        public Home_Data Home_Data = new Home_Data();
        public Room_Data Room_Data = new Room_Data();
    }

    //Clase que Constituye la Respuesta
    public class ServerUpdateRoom
    {
        public Remote_Data Remote_Data = new Remote_Data();
    }
}
