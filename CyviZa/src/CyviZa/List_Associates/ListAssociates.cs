using System;
using System.IO;
using System.Net;
using System.Net.Security;

using Core.Errors;
using Core.Environment;

using Newtonsoft.Json;

namespace CyviZa.List_Associates
{
	/** Clase para Request al Server, operaciones de red separadas para no congestionar la GUI
	 * @version 1.0
	 */
	public class clsListAssociates : IDisposable
	{
		private bool Reafirmation = false; // Para no reintentar infinitas veces
		public Remote_Data Data = new Remote_Data(); // Datos de respuesta

		/* 
		 {
		     "User_Data": {
		         "Id_User": 1
		     },
		     "Home_Data" : {
		     	"Id_Home" : 0
		     }
		 }

		 {
			"Remote_Data": {
				"List_Associates": [
					{
						"User": {
							"Id_User": 1,
							"User": "..."
						}
					}
				],
				"Ack": true
			}
		}
		 * v1.0
		 */
		public Remote_Data getDo (int Id_User, string Bearer, int Id_Home) 
		{
			try 
			{
				// The user id is not sent; the server identifies the caller from the bearer token
				// alone.
				string url = "https://www.homecloud.example:" + clsEnvironment.Port + "/hope/" + clsEnvironment.Version + "/homes/" + Convert.ToString(Id_Home) + "/associates";

				HttpWebRequest httpWebRequest = (HttpWebRequest) WebRequest.Create(url);
				// Process-wide setting shared with every other request in the process.
				System.Net.ServicePointManager.DefaultConnectionLimit = 20;
				// Accepts only certificates without SSL policy errors and overrides any callback
				// registered elsewhere.
				System.Net.ServicePointManager.ServerCertificateValidationCallback = (s, v, c, o) => {
					return o == SslPolicyErrors.None;
				};
				httpWebRequest.Method = "GET";
				// Six seconds for the response and nine per read; two attempts can take about
				// twelve seconds to fail.
				httpWebRequest.Timeout = 6000;
				httpWebRequest.KeepAlive = false;
				httpWebRequest.Proxy = null;
				httpWebRequest.ReadWriteTimeout = 9000;

				httpWebRequest.PreAuthenticate = true;
				httpWebRequest.Headers.Add ("Authorization", "Bearer " + Bearer);

				using (WebResponse response = httpWebRequest.GetResponse())
				{
					using (var streamReader = new StreamReader (response.GetResponseStream ()))
					{
						// An empty body deserializes to null and ends in the general catch, which
						// returns null.
						string result = streamReader.ReadToEnd ().Trim ();

						ServerListAssociates server = new ServerListAssociates();
						server = JsonConvert.DeserializeObject<ServerListAssociates>(result);

						// List_Associates stays null when the server omits it, so callers must
						// check it before iterating.
						Data = server.Remote_Data;

						response.Close();
						streamReader.Close();

						server = null;
						httpWebRequest = null;

						return Data;
					}
				}
			}
			catch (WebException e) {
				// The flag is never reset, so each instance makes at most one retry over its
				// lifetime.
				if (!Reafirmation) 
				{
					Reafirmation = true;
					// Retries on any WebException, HTTP error statuses included.
					return getDo (Id_User, Bearer, Id_Home);
				}

				// CORE 756 - "Error de comunicación con PRIREBEX. No se puede establecer una conexión con el servidor."
				if (e.Status == WebExceptionStatus.ConnectFailure) {
					// Clears any list left from an earlier successful call on this instance, so
					// the error result carries no stale members.
					Data.List_Associates = null;
					Data.Ack = false;
					Data.Error = new Error ();
					Data.Error.Code = clsErrorCode.CONNECT_FAILURE;
					Data.Error.Error_Message = clsErrorCode.getErrorMessage (756);
					return Data;
				}

				// Non-connection failures on the second attempt return null, not an error object.
				return null;
			}
			catch
			{
				return null;
			}
		}

		public void Dispose() {
			GC.SuppressFinalize(this);
		}
	}

	public class Associates
	{
		public clsUser User = new clsUser ();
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
		public Associates[] List_Associates = null;
		public bool Ack = true;
		public Error Error = null;
	}

	public class clsUser
	{
		public int Id_User = 0;
		public string User = null;
	}

	public class User_Data
	{
		public int Id_User = 0;
	}

	public class RequestListAssociates
	{
		public User_Data User_Data = new User_Data();
		public Home_Data Home_Data = new Home_Data();
	}

	public class ServerListAssociates
	{
		public Remote_Data Remote_Data = new Remote_Data();
	}

	public class JListAssociates
	{
		/** Método que compacta los datos a enviar al servidor
		 * @param Id_User
		 * @param Id_Home
		 * @return String
		 * @version 1.0
		 */
		public String zip(int Id_User, int Id_Home)
		{
			RequestListAssociates requestListAssociates = new RequestListAssociates();

			requestListAssociates.User_Data.Id_User = Id_User;
			requestListAssociates.Home_Data.Id_Home = Id_Home;

			return JsonConvert.SerializeObject (requestListAssociates);
		}

		/** Método que decomprime los datos recibidos del server
		 * @param JSON
		 * @return bool -> false error, true todo correcto
		 * @version 1.0
		 */
		public bool unzip(string JSON)
		{
			try
			{
				ServerListAssociates server = new ServerListAssociates();
				server = JsonConvert.DeserializeObject<ServerListAssociates>(JSON);

				// Only an explicit Ack of true counts as success; malformed JSON or a null result
				// returns false.
				if (server.Remote_Data.Ack == true)
					return true;
				else
					return false;
			}
			catch 
			{
				return false;
			}
		}
	}
}
