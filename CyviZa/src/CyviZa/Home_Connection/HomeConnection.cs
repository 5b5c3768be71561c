using System;
using System.IO;
using System.Net;
using System.Net.Security;

using Core.Errors;
using Core.Environment;

using Newtonsoft.Json;

namespace CyviZa.Home_Connection
{
	/** Clase para Request al Server, operaciones de red separadas para no congestionar la GUI
	 * @version 1.0
	 */
	public class HomeConnection : IDisposable
	{
		private bool Reafirmation = false; // Para no reintentar infinitas veces
		public Remote_Data Data = new Remote_Data(); // Datos de respuesta

		/* 
		 {
			"User_Data": {
				"Id_User": 1
			},
			"Home_Data": {
				"Id_Home": 1
			}
		}
		 * v1.0
		 */

		/** Pide al servidor el estado de conectividad de todas las ventanas
		 * relacionadas con una Home concreta.
		 * @param Id_User
		 * @param Bearer
		 * @param Id_Home
		 * @return Remote_Data -> Datos de conectividad de las ventanas.
		 * @version 1.0
		 */
		public Remote_Data connections (int Id_User, string Bearer, int Id_Home)
		{
			try {
				string url = null;

				url = "https://www.homecloud.example:" + clsEnvironment.Port + "/hope/" + clsEnvironment.Version + "/homes/" + Convert.ToString (Id_Home) + "/connections";

				HttpWebRequest httpWebRequest = (HttpWebRequest)WebRequest.Create (url);
				// This limit is set to 120 here and to 20 in the other requests; whichever request
				// runs last sets the value for the whole process.
				System.Net.ServicePointManager.DefaultConnectionLimit = 120;
				// Accepts only certificates without policy errors and overrides any callback set
				// elsewhere.
				System.Net.ServicePointManager.ServerCertificateValidationCallback = (s, v, c, o) => {
					return o == SslPolicyErrors.None;
				};
				httpWebRequest.Method = "GET";
				// Six seconds for the response and nine per read; with the retry, up to about
				// twelve seconds.
				httpWebRequest.Timeout = 6000;
				httpWebRequest.KeepAlive = false;
				httpWebRequest.Proxy = null;
				httpWebRequest.ReadWriteTimeout = 9000;

				httpWebRequest.PreAuthenticate = true;
				httpWebRequest.Headers.Add ("Authorization", "Bearer "+Bearer);

				using (WebResponse response = httpWebRequest.GetResponse ()) {
					using (var streamReader = new StreamReader (response.GetResponseStream ())) {
						// An empty body deserializes to null and the next access falls to the
						// general catch, which returns null.
						string result = streamReader.ReadToEnd ().Trim ();

						ServerHomeConnection server = JsonConvert.DeserializeObject<ServerHomeConnection> (result);

						// Ack defaults to false in this Remote_Data, so a response without Ack
						// reads as a failure.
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
				// The flag is never reset, so each instance retries only once in its lifetime.
				if (!Reafirmation)
				{
					Reafirmation = true;
					return connections (Id_User, Bearer, Id_Home);
				}
					
				// CORE 756 - "Error de comunicación con PRIREBEX. No se puede establecer una conexión con el servidor."
				if (e.Status == WebExceptionStatus.ConnectFailure) {
					// Window_Data keeps whatever it held before; only Ack and Error are set on
					// connection failure.
					Data.Ack = false;
					Data.Error = new Error ();
					Data.Error.Code = clsErrorCode.CONNECT_FAILURE;
					Data.Error.Error_Message = clsErrorCode.getErrorMessage (756);
					return Data;
				}

				// Failures other than a refused connection return null after the retry.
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


	public class Remote_Data
	{
		/// <summary>
		/// One entry per window of the home; null when the server omits the list.
		/// </summary>
		public Window_Data[] Window_Data = null;
		public bool Ack = false;
		public Error Error = null;
	}

	public class Window_Data {
		public string Id_Window = null;
		public bool Active = false;
		public string Ip = null;
	}

	public class ServerHomeConnection
	{
		public Remote_Data Remote_Data = new Remote_Data();
	}

	public class JHomeConnection
	{
		/** Método que decomprime los datos recibidos del server
		 * @param JSON
		 * @return Remote_Data -> Datos del JSON
		 * @version 1.0
		 */
		public Remote_Data unzip(string JSON)
		{
			try
			{
				ServerHomeConnection server = new ServerHomeConnection();
				server = JsonConvert.DeserializeObject<ServerHomeConnection>(JSON);

				// Returns null on malformed JSON or a literal null body.
				return server.Remote_Data;
			}
			catch 
			{
				return null;
			}
		}
	}
}
