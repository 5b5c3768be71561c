using System;
using System.IO;
using System.Net;
using System.Net.Security;

using Core.Errors;
using Core.Environment;

using Newtonsoft.Json;

namespace CyviZa.Delete_Home
{
	/** 
	 {
		 "User_Data": {
			 "Id_User": 1
		 },
		 "Home_Data" : {
		 	"Id_Home" : 1
		 }
	 }
	 * v1.0
	 */
	public class clsDeleteHome : IDisposable
	{
		private bool Reafirmation = false; // Para no reintentar infinitas veces
		public Remote_Data Data = new Remote_Data(); // Datos de respuesta

		/** <h3>Borra de forma completa una Home.</h3>
		 * @param Id_User -> Id del usuario.
		 * @param Bearer -> Token de autenticación
		 * @param Id_Home -> HomeID del Hogar a borrar.
		 * @return Remote_Data -> Si el componente recibe la confirmación del component, devuelve la
		 * info correspondiente, tanto si dio error como si todo fue bien. Si hubo error de inicio, envía
		 * error local.
		 * @version 1.0
		 */
		public Remote_Data deleteDo (int Id_User, string Bearer, int Id_Home) 
		{
			try 
			{
				// Id_User is not sent; the home to delete is named only by the path.
				string url = "https://www.homecloud.example:" + clsEnvironment.Port + "/hope/" + clsEnvironment.Version + "/homes/" + Convert.ToString(Id_Home) + "/deletions";
				
				HttpWebRequest httpWebRequest = (HttpWebRequest)WebRequest.Create(url);
				// Sets the process-wide limit to 120, while most other requests set 20; the last
				// request to run decides.
				System.Net.ServicePointManager.DefaultConnectionLimit = 120;
				// Accepts only certificates without policy errors and overrides any callback set
				// elsewhere.
				System.Net.ServicePointManager.ServerCertificateValidationCallback = (s, v, c, o) => {
					return o == SslPolicyErrors.None;
				};
				httpWebRequest.Method = "DELETE";
				httpWebRequest.KeepAlive = false;
				httpWebRequest.Proxy = null;
				// Six seconds for the response and nine per read; with the retry, about twelve
				// seconds at most for connection failures.
				httpWebRequest.Timeout = 6000;
				httpWebRequest.ReadWriteTimeout = 9000;
				httpWebRequest.ContentLength = 0;
				httpWebRequest.PreAuthenticate = true;
				httpWebRequest.Headers.Add ("Authorization","Bearer "+Bearer);

				using (WebResponse response = httpWebRequest.GetResponse ()) {
					using (var streamReader = new StreamReader (response.GetResponseStream ())) {
						// An empty body deserializes to null and ends in the general catch, which
						// returns null.
						string result = streamReader.ReadToEnd ().Trim ();

						ServerDeleteHome server = new ServerDeleteHome ();
						server = JsonConvert.DeserializeObject<ServerDeleteHome> (result);

						// A server error is returned here with Ack false as sent, not as an
						// exception.
						Data = server.Remote_Data;

						response.Close ();
						streamReader.Close ();

						server = null;
						httpWebRequest = null;

						return Data;
					}
				}
			}
			catch (WebException e) {
				// The flag is never reset, so one instance retries only once in its lifetime.
				if (!Reafirmation)
				{
					Reafirmation = true;
					// Any WebException repeats the deletion once, HTTP error statuses included.
					return deleteDo (Id_User, Bearer, Id_Home);
				}

				// CORE 756 - "Error de comunicación con PRIREBEX. No se puede establecer una conexión con el servidor."
				if (e.Status == WebExceptionStatus.ConnectFailure) {
					// Only a connection failure produces the local code 900 result.
					Data.Ack = false;
					Data.Error = new Error ();
					Data.Error.Code = clsErrorCode.CONNECT_FAILURE;
					Data.Error.Error_Message = clsErrorCode.getErrorMessage (756);
					return Data;
				}

				// Other failures return null, so callers must check for null and for Ack.
				return null;
			}
			catch  {
				return null;
			}
		}

		public void Dispose() {
			GC.SuppressFinalize(this);
		}
	}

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
		public bool Ack = true;
		public Error Error = null;
	}

	public class User_Data
	{
		public int Id_User = 0;
	}

	public class RequestDeleteHome
	{
		public Home_Data Home_Data = new Home_Data();
		public User_Data User_Data = new User_Data();
	}

	public class ServerDeleteHome
	{
		public Remote_Data Remote_Data = new Remote_Data();
	}

	public class JDeleteHome
	{
		/** Método que compacta los datos a enviar al servidor
		 * @param Id_User
		 * @param Id_Home
		 * @return String
		 * @version 1.0
		 */
		public String zip(int Id_User, int Id_Home)
		{
			RequestDeleteHome requestDeleteHome = new RequestDeleteHome();

			requestDeleteHome.User_Data.Id_User = Id_User;
			requestDeleteHome.Home_Data.Id_Home = Id_Home;

			return JsonConvert.SerializeObject(requestDeleteHome);
		}

		/** Método que decomprime los datos recibidos del server
		 * @param JSON
		 * @return Remote_Data -> Datos del JSON
		 * @version 1.0
		 */
		public Remote_Data unzip(string JSON)
		{
			try
			{
				ServerDeleteHome server = new ServerDeleteHome();
				server = JsonConvert.DeserializeObject<ServerDeleteHome>(JSON);

				return server.Remote_Data;
			}
			catch 
			{
				return null;
			}
		}
	}
}
