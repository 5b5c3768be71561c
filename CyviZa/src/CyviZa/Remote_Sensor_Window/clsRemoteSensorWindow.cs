using System;
using System.Net;
using System.IO;
using Newtonsoft.Json;
using Core.Environment;

namespace CyviZa.Remote_Sensor_Window
{
    /// <summary>
    /// Reads sensor values for one window with a GET; each call builds a new result and keeps
    /// nothing between calls.
    /// </summary>
    public class clsRemoteSensorWindow : IDisposable
    {
        /// <summary>
        /// Allows one retry per instance, never reset, so a reused instance fails at once after its
        /// first error.
        /// </summary>
        private Boolean Reafirmation = false;

        /// <summary>
        /// List_Ops and Id_Window go into the URL unescaped, so they must already be valid in the
        /// query and path.
        /// </summary>
        public Remote_Data getDo(int Id_User, string Bearer, int Id_Home, int Id_Room, String Id_Window, String List_Ops)
        {
            try
            {
                //Declaro la URI al recurso Hope
                string strURI = "https://www.hope-service.example:" + clsEnvironment.Port + "/hope/" + clsEnvironment.Version + "/homes/" + Convert.ToString(Id_Home) + "/rooms/" + Convert.ToString(Id_Room) + "/windows/" + Id_Window + "/requests/sensors?op=" + List_Ops;

                //creo el solicitante de web y le asigno la uri
                HttpWebRequest request = WebRequest.Create(strURI) as HttpWebRequest;

                ServicePointManager.DefaultConnectionLimit = 120;

                //Asigno el tipo "Método" que usara la petición.
                request.Method = "GET";
                request.KeepAlive = false;
                request.Proxy = null;
                request.Timeout = 6000;
                // Both timeouts are 6000 ms here, shorter for the body read than in the update
                // calls.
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
                        ServerRemoteSensorWindow ServerRemoteSensorWindow = JsonConvert.DeserializeObject<ServerRemoteSensorWindow>(JSON);

                        //En el mismo objeto que fue recien instanciado convierto JSON a Objeto
                        Remote_Data Data = ServerRemoteSensorWindow.Remote_Data;

                        response.Close();
                        stream.Close();

                        ServerRemoteSensorWindow = null;

                        request = null;

                        //Devuelvo el objeto
                        return Data;
                    }
                }
            }
            catch (Exception)
            {
                if (!Reafirmation)
                {
                    Reafirmation = true;

                    return getDo(Id_User, Bearer, Id_Home, Id_Room, Id_Window, List_Ops);
                }
                else
                {
                    // After a second failure the caller gets null, with no error object to tell
                    // why.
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

    //Clase que Constituye el Segmento de Operación.
    public class Operation_Data
    {
        public string Ops = null;
    }

    /// <summary>
    /// Ack defaults to false, so a response missing Ack reads as failure.
    /// </summary>
    public class Remote_Data
    {
        public Window_Data_Main Window_Data = new Window_Data_Main();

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

    public class Window_Data_Main
    {
        public string Id_Window = null;
    }

    //Clase que Constituye la Petición
    public class RequestRemoteSensorWindow
    {
        public Window_Data_Main Home_Data = new Window_Data_Main();
        public Operation_Data Operation_Data = new Operation_Data();
        public Window_Data Window_Data = new Window_Data();
    }

    //Clase que Constituye la Respuesta
    public class ServerRemoteSensorWindow
    {
        public Remote_Data Remote_Data = new Remote_Data();
    }
}
