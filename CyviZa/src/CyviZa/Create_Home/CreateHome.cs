using System;
using System.IO;
using System.Net;
using System.Net.Security;

using Core.Errors;
using Core.Environment;

using Newtonsoft.Json;

namespace CyviZa.Create_Home
{
	/** Clase para Request al Server, operaciones de red separadas para no congestionar la GUI
	 * @version 1.0
	 */
	public class clsCreateHome : IDisposable
	{
		private bool Reafirmation = false; // Para no reintentar infinitas veces
		public Remote_Data Data = new Remote_Data(); // Datos de respuesta

		/* 
		{
		    "User_Data": {
		        "Id_User": 7
		    },
		    "Home_Data": {
		        "Name": "Mi casa nueva"
		    }
		}
		* v1.0
		*/
		public Remote_Data createDo (int Id_User, string Bearer, string Name) 
		{
			try 
			{
				// The name is percent-encoded, so "Mi casa nueva" becomes "Mi%20casa%20nueva"; a
				// null name is sent empty.
				string url = "https://www.homecloud.example:" + clsEnvironment.Port + "/hope/" + clsEnvironment.Version + "/homes/creations?name=" + Uri.EscapeDataString(Name ?? "");

				HttpWebRequest httpWebRequest = (HttpWebRequest) WebRequest.Create(url);
				// Process-wide limit shared with every request in the process.
				System.Net.ServicePointManager.DefaultConnectionLimit = 20;
				// Accepts only certificates without policy errors and replaces any callback set
				// elsewhere.
				System.Net.ServicePointManager.ServerCertificateValidationCallback = (s, v, c, o) => {
					return o == SslPolicyErrors.None;
				};
				httpWebRequest.Method = "POST";
				// Six seconds for the response and nine per read; two attempts can take about
				// twelve seconds.
				httpWebRequest.Timeout = 6000;
				httpWebRequest.KeepAlive = false;
				httpWebRequest.Proxy = null;
				httpWebRequest.ReadWriteTimeout = 9000;

				httpWebRequest.ContentLength = 0;
				httpWebRequest.PreAuthenticate = true;
				httpWebRequest.Headers.Add("Authorization", "Bearer " + Bearer);

				using (WebResponse response = httpWebRequest.GetResponse())
				{
					using (var streamReader = new StreamReader (response.GetResponseStream ()))
					{
						// An empty body becomes null after deserializing and ends in the general
						// catch, returning null.
						string result = streamReader.ReadToEnd ().Trim ();

						ServerCreateHome server = new ServerCreateHome();
						server = JsonConvert.DeserializeObject<ServerCreateHome>(result);

						// Ack defaults to false here, so a response without Ack reads as a failed
						// creation.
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
				// The flag is never reset, so one instance makes at most one retry.
				if (!Reafirmation && e.Status == WebExceptionStatus.ConnectFailure) 
				{
					Reafirmation = true;
					// Retries only when no connection was made, so the POST never reached the
					// server.
					return createDo (Id_User, Bearer, Name);
				}

				// CORE 756 - "Error de comunicación con PRIREBEX. No se puede establecer una conexión con el servidor."
				if (e.Status == WebExceptionStatus.ConnectFailure) {
					// Clears the id and keys from any earlier success so the error result carries
					// no stale home.
					Data.Id_Home = 0;
					Data.HomeKey = null;
					Data.MasterKey = null;
					Data.Ack = false;
					Data.Error = new Error ();
					Data.Error.Code = clsErrorCode.CONNECT_FAILURE;
					Data.Error.Error_Message = clsErrorCode.getErrorMessage (756);
					return Data;
				}

				// Failures other than a refused connection return null after the retry.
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

	public class Error
	{
		public int Code = 0;
		public string Error_Message = null;
	}

	public class Home_Data
	{
		public string Name = null;
	}

	public class Remote_Data
	{
		public int Id_Home = 0;
		public string HomeKey = null;
		public string MasterKey = null;
		public Error Error = null;
		public bool Ack = false;
	}

	public class User_Data
	{
		public int Id_User;
		public string User;
		public string Pass;
	}

	public class RequestCreateHome
	{
		public User_Data User_Data = new User_Data();
		public Home_Data Home_Data = new Home_Data();
	}

	public class ServerCreateHome
	{
		public Remote_Data Remote_Data = new Remote_Data();
	}

	public class JCreateHome
	{
		/** Método que compacta los datos a enviar al servidor
		 * @param Id_User
		 * @param User
		 * @param Pass
		 * @param Name
		 * @return String
		 * @version 1.0
		 */
		public String zip(int Id_User, string User, string Pass, string Name)
		{
			RequestCreateHome requestCreateHome = new RequestCreateHome();

			requestCreateHome.User_Data.Id_User = Id_User;
			requestCreateHome.User_Data.User = User;
			requestCreateHome.User_Data.Pass = Pass;
			requestCreateHome.Home_Data.Name = Name;

			// User and Pass go into the JSON as given; createDo does not use this builder.
			return JsonConvert.SerializeObject(requestCreateHome);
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
				ServerCreateHome server = new ServerCreateHome();
				server = JsonConvert.DeserializeObject<ServerCreateHome>(JSON);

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
