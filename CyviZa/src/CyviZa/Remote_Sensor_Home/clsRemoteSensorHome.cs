using System;
using System.Net;
using System.IO;
using Newtonsoft.Json;
using Core.Environment;

namespace CyviZa.Remote_Sensor_Home
{
    /// <summary>
    /// Reads sensor values for a whole home with a GET.
    /// </summary>
    public class clsRemoteSensorHome : IDisposable
    {
        /// <summary>
        /// One retry per instance after any exception; never cleared.
        /// </summary>
        private Boolean Reafirmation = false;

        /// <summary>
        /// List_Ops is added unescaped to the query string.
        /// </summary>
        public Remote_Data getDo(int Id_User, string Bearer, int Id_Home, String List_Ops)
        {
            try
            {
                //Declaro la URI al recurso Hope
                string strURI = "https://www.hope-service.example:" + clsEnvironment.Port + "/hope/" + clsEnvironment.Version + "/homes/" + Convert.ToString(Id_Home) + "/requests/sensors?op=" + List_Ops;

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
                        ServerRemoteSensorHome ServerRemoteSensorHome = JsonConvert.DeserializeObject<ServerRemoteSensorHome>(JSON);

                        //En el mismo objeto que fue recien instanciado convierto JSON a Objeto
                        Remote_Data Data = ServerRemoteSensorHome.Remote_Data;

                        response.Close();
                        stream.Close();

                        ServerRemoteSensorHome = null;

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

                    return getDo(Id_User, Bearer, Id_Home, List_Ops);
                }
                else
                {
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
}
