using System;
using System.Net;
using System.IO;
using Newtonsoft.Json;
using Core.Errors;
using Core.Environment;

namespace CyviZa.Delete_Room
{
    /// <summary>
    /// Sends a room deletion as a DELETE and keeps the last result in Data.
    /// </summary>
    public class clsDeleteRoom : IDisposable
    {
        /// <summary>
        /// Allows one retry after the first WebException; once set, later calls on this instance
        /// never retry.
        /// </summary>
        private Boolean Reafirmation = false;

        public Remote_Data Data = new Remote_Data();

        public Remote_Data deleteDo(int Id_User, string Bearer, int Id_Home, int Id_Room)
        {
            try
            {
                //Declaro la URI al recurso Hope
                string strURI = "https://www.hope-service.example:" + clsEnvironment.Port + "/hope/" + clsEnvironment.Version + "/homes/" + Convert.ToString(Id_Home) + "/rooms/" + Convert.ToString(Id_Room) + "/deletions";

                //creo el solicitante de web y le asigno la uri
                HttpWebRequest request = WebRequest.Create(strURI) as HttpWebRequest;

                // Process-wide setting applied on every call, affecting all outgoing connections.
                ServicePointManager.DefaultConnectionLimit = 120;

                //Asigno el tipo "Método" que usara la petición.
                request.Method = "DELETE";
                request.Proxy = null;
                request.KeepAlive = false;
                request.Timeout = 6000;
                request.ReadWriteTimeout = 9000;
                // DELETE is sent without a body, so the length is zero.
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
                        ServerDeleteRoom ServerDeleteRoom = new ServerDeleteRoom();

                        //Al objeto recien instaciado lo convierto de JSON a Objeto
                        ServerDeleteRoom = JsonConvert.DeserializeObject<ServerDeleteRoom>(JSON);

                        //El objeto instanciado a Nivel de la clase lo igualo al objeto que en realidad si es recibido el deserializado.
                        Data = ServerDeleteRoom.Remote_Data;

                        response.Close();
                        stream.Close();

                        ServerDeleteRoom = null;

                        request = null;

                        return Data;
                    }
                }
            }
            catch (WebException WebExcepcion)
            {
                // Any WebException on the first try, including HTTP error statuses, repeats the
                // whole request once.
                if (!Reafirmation)
                {
                    Reafirmation = true;

                    return deleteDo(Id_User, Bearer, Id_Home, Id_Room);
                }
                else
                {
                    // After the retry, only a connection failure returns an error object; other
                    // statuses return null.
                    if (WebExcepcion.Status == WebExceptionStatus.ConnectFailure)
                    {
                        // Reuses the Data field, so it also changes any object returned by an
                        // earlier call on this instance.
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
    /// Ack defaults to true when the response omits it.
    /// </summary>
    public class Remote_Data
    {
        public Boolean Ack = true;
        public Error Error = null;
    }

    public class Room_Data
    {
        public int Id_Room = 0;
    }

    //Clase que Constituye el Segmento de Vista.
    public class User_Data
    {
        public int Id_User = 0;
    }

    //Clase que Constituye la Petición
    public class RequestDeleteRoom
    {
        public User_Data User_Data = new User_Data();
        public Home_Data Home_Data = new Home_Data();
        public Room_Data Room_Data = new Room_Data();
    }

    //Clase que Constituye la Respuesta
    public class ServerDeleteRoom
    {
        public Remote_Data Remote_Data = new Remote_Data();
    }
}
