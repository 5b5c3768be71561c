using System;
using System.Net;
using System.IO;
using Newtonsoft.Json;
using Core.Errors;
using Core.Environment;

namespace CyviZa.Associate_Room
{
    /// <summary>
    /// Links a room to a window with a PUT and keeps the last result in Data.
    /// </summary>
    public class clsAssociateRoom : IDisposable
    {
        /// <summary>
        /// One retry per instance after a WebException; never reset.
        /// </summary>
        private Boolean Reafirmation = false;

        public Remote_Data Data = new Remote_Data();

        public Remote_Data associateDo(int Id_User, string Bearer, int Id_Home, int Id_Room, string Id_Window)
        {
            try
            {
                //Declaro la URI al recurso Hope
                string strURI = "https://www.hope-service.example:" + clsEnvironment.Port + "/hope/" + clsEnvironment.Version + "/homes/" + Convert.ToString(Id_Home) + "/rooms/" + Convert.ToString(Id_Room) + "/windows/" + Id_Window + "/associates";

                //creo el solicitante de web y le asigno la uri
                HttpWebRequest request = WebRequest.Create(strURI) as HttpWebRequest;

                // Process-wide connection limit, reapplied on every call.
                ServicePointManager.DefaultConnectionLimit = 120;

                //Asigno el tipo "Método" que usara la petición.
                request.Method = "PUT";
                request.Timeout = 6000;
                request.KeepAlive = false;
                request.Proxy = null;
                request.ReadWriteTimeout = 9000;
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
                        ServerAssociateRoom ServerAssociateRoom = new ServerAssociateRoom();

                        //Al objeto recien instaciado lo convierto de JSON a Objeto
                        ServerAssociateRoom = JsonConvert.DeserializeObject<ServerAssociateRoom>(JSON);

                        //El objeto instanciado a Nivel de la clase lo igualo al objeto que en realidad si es recibido el deserializado.
                        Data = ServerAssociateRoom.Remote_Data;

                        response.Close();
                        stream.Close();

                        ServerAssociateRoom = null;

                        request = null;

                        return Data;
                    }
                }
            }
            catch (WebException WebExcepcion)
            {
                // Any first WebException, including HTTP error statuses, repeats the request once.
                if (!Reafirmation)
                {
                    Reafirmation = true;

                    return associateDo(Id_User, Bearer, Id_Home, Id_Room, Id_Window);
                }
                else
                {
                    // Only a connection failure on the retry gives an error object; other failures
                    // return null.
                    if (WebExcepcion.Status == WebExceptionStatus.ConnectFailure)
                    {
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

    public class Window_Data
    {
        public String Id_Window = null;
    }

    //Clase que Constituye la Petición
    public class RequestAssociateRoom
    {
        public User_Data User_Data = new User_Data();
        public Home_Data Home_Data = new Home_Data();
        public Room_Data Room_Data = new Room_Data();
        public Window_Data Window_Data = new Window_Data();
    }

    //Clase que Constituye la Respuesta
    public class ServerAssociateRoom
    {
        public Remote_Data Remote_Data = new Remote_Data();
    }
}
