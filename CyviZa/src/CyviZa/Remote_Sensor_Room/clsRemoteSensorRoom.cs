using System;
using System.Net;
using System.IO;
using Newtonsoft.Json;
using Core.Environment;

namespace CyviZa.Remote_Sensor_Room
{
    /// <summary>
    /// Reads sensor values for all windows in a room with a GET.
    /// </summary>
    public class clsRemoteSensorRoom : IDisposable
    {
        /// <summary>
        /// One retry per instance after any exception; never reset.
        /// </summary>
        private Boolean Reafirmation = false;

        /// <summary>
        /// List_Ops is appended unescaped, so callers must pass it already formatted for a query
        /// string.
        /// </summary>
        public Remote_Data getDo(int Id_User, string Bearer, int Id_Home, int Id_Room, String List_Ops)
        {
            try
            {
                //Declaro la URI al recurso Hope
                string strURI = "https://www.hope-service.example:" + clsEnvironment.Port + "/hope/" + clsEnvironment.Version + "/homes/" + Convert.ToString(Id_Home) + "/rooms/" + Id_Room.ToString() + "/requests/sensors?op=" + List_Ops;

                //creo el solicitante de web y le asigno la uri
                HttpWebRequest request = WebRequest.Create(strURI) as HttpWebRequest;

                ServicePointManager.DefaultConnectionLimit = 120;

                //Asigno el tipo "Método" que usara la petición.
                request.Method = "GET";
                request.KeepAlive = false;
                request.Proxy = null;
                request.Timeout = 6000;
                request.ReadWriteTimeout = 6000;
                request.PreAuthenticate = true;
                request.Headers.Add("Authorization", "Bearer " + Bearer);

                using (WebResponse response = request.GetResponse())
                {
                    using (StreamReader stream = new StreamReader(response.GetResponseStream()))
                    {
                        //Obtengo si hubo respuesta.
                        string JSON = stream.ReadToEnd().Trim();

                        //Instancio un objeto que recibirá el objeto converido desde JSON
                        ServerRemoteSensorRoom RServerRemoteSensorRoom = JsonConvert.DeserializeObject<ServerRemoteSensorRoom>(JSON);

                        //En el mismo objeto que fue recien instanciado convierto JSON a Objeto
                        Remote_Data Data = RServerRemoteSensorRoom.Remote_Data;

                        response.Close();
                        stream.Close();

                        RServerRemoteSensorRoom = null;

                        request = null;

                        return Data;
                    }
                }
            }
            catch
            {
                if (!Reafirmation)
                {
                    Reafirmation = true;

                    return getDo(Id_User, Bearer, Id_Home, Id_Room, List_Ops);
                }
                else
                {
                    // A second failure returns null with no error detail.
                    return null;
                }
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

    //Clase que Constituye el Segmento de Operación.
    public class Operation_Data
    {
        public string Ops = null;
    }

    /// <summary>
    /// Ack defaults to false; Sensor_Data stays null when the response has none.
    /// </summary>
    public class Remote_Data
    {
        public Room_Data Room_Data = new Room_Data();

        public Sensor_Data[] Sensor_Data = null;

        public Boolean Ack = false;
        public Error Error = null;
    }

    //Clase que Constituye el Segmento de Vista.
    public class Room_Data
    {
        public int Id_Room = 0;
    }

    public class Sensor
    {
        public int Op = 0;
        public string Date = null;
        public double Value = 0;
    }

    public class Sensors
    {
        public int Op = 0;
        public string Date = null;
        public double Value = 0;
    }

    public class Sensor_Data
    {
        public string Id_Window = null;
        public Sensors[] Sensors = null;
    }

    //Clase que Constituye el Segmento de Vista.
    public class Window_Data
    {
        public string Id_Window = null;
        public Sensors[] Sensors = null;
    }

    //Clase que Constituye la Petición
    public class RequestRemoteSensorRoom
    {
        public Room_Data Room_Data = new Room_Data();
        public Operation_Data Operation_Data = new Operation_Data();
        public Window_Data Window_Data = new Window_Data();
    }

    //Clase que Constituye la Respuesta
    public class ServerRemoteSensorRoom
    {
        public Remote_Data Remote_Data = new Remote_Data();
    }
}
