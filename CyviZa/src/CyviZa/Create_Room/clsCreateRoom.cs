using System;
using System.Net;
using System.IO;
using Newtonsoft.Json;
using Core.Errors;
using Core.Environment;

namespace CyviZa.Create_Room
{
    /// <summary>
    /// Creates a room with a POST and keeps the last result, including the new room id, in Data.
    /// </summary>
    public class clsCreateRoom : IDisposable
    {
        /// <summary>
        /// Limits retrying to one attempt per instance; it is never cleared.
        /// </summary>
        private Boolean Reafirmation = false;

        public Remote_Data Data = new Remote_Data();

        /// <summary>
        /// Name and Description are sent escaped in the query string; a null value is sent as
        /// empty.
        /// </summary>
        public Remote_Data createDo(int Id_User, string Bearer, int Id_Home, String Name, String Description)
        {
            try
            {
                //Declaro la URI al recurso Hope
                string strURI = "https://www.hope-service.example:" + clsEnvironment.Port + "/hope/" + clsEnvironment.Version + "/homes/" + Convert.ToString(Id_Home) + "/rooms/creations?name=" + Uri.EscapeDataString(Name ?? string.Empty) + "&description=" + Uri.EscapeDataString(Description ?? string.Empty);

                //creo el solicitante de web y le asigno la uri
                HttpWebRequest request = WebRequest.Create(strURI) as HttpWebRequest;

                // Process-wide connection limit, reset on every call.
                ServicePointManager.DefaultConnectionLimit = 120;

                //Asigno el tipo "Método" que usara la petición.
                request.Method = "POST";
                request.Timeout = 6000;
                request.KeepAlive = false;
                request.Proxy = null;
                request.ReadWriteTimeout = 9000;
                // The POST carries no body, so the length is set to zero before sending.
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
                        ServerCreateRoom ServerCreateRoom = new ServerCreateRoom();

                        //Al objeto recien instaciado lo convierto de JSON a Objeto
                        ServerCreateRoom = JsonConvert.DeserializeObject<ServerCreateRoom>(JSON);

                        //El objeto instanciado a Nivel de la clase lo igualo al objeto que en realidad si es recibido el deserializado.
                        Data = ServerCreateRoom.Remote_Data;

                        response.Close();
                        stream.Close();

                        ServerCreateRoom = null;

                        request = null;

                        return Data;
                    }
                }
            }
            catch (WebException WebExcepcion)
            {
                // Only a first connection failure, where the POST never reached the server, retries once;
                // timeouts and HTTP error statuses are not resent.
                if (!Reafirmation && WebExcepcion.Status == WebExceptionStatus.ConnectFailure)
                {
                    Reafirmation = true;

                    return createDo(Id_User, Bearer, Id_Home, Name, Description);
                }
                else
                {
                    if (WebExcepcion.Status == WebExceptionStatus.ConnectFailure)
                    {
                        // Room id is cleared so a failed create never reports an id left from an
                        // earlier success.
                        Data.Id_Room = 0;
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
    /// Ack defaults to false here, unlike the other operations, so a response without Ack reads as
    /// failure.
    /// </summary>
    public class Remote_Data
    {
        public int Id_Room = 0;

        public Boolean Ack = false;

        public Error Error = null;
    }

    public class Room_Data
    {
        public string Name = null;

        public string Description = null;
    }

    //Clase que Constituye el Segmento de Vista.
    public class User_Data
    {
        public int Id_User = 0;
    }

    //Clase que Constituye la Petición
    public class RequestCreateRoom
    {
        public User_Data User_Data = new User_Data();
        public Home_Data Home_Data = new Home_Data();
        public Room_Data Room_Data = new Room_Data();
    }

    //Clase que Constituye la Respuesta
    public class ServerCreateRoom
    {
        public Remote_Data Remote_Data = new Remote_Data();
    }
}
