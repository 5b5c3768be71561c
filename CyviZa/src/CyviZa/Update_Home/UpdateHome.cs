using System;
using System.IO;
using System.Net;
using System.Net.Security;

using Core.Errors;
using Core.Environment;

using Newtonsoft.Json;

namespace CyviZa.Update_Home
{
	/** Clase para Request al Server, operaciones de red separadas para no congestionar la GUI
	 * @version 1.0
	 */
	public class clsUpdateHome : IDisposable
	{
		private bool Reafirmation = false; // Para no reintentar infinitas veces
		public Remote_Data Data = new Remote_Data(); // Datos de respuesta

		/* 
		 {
		     "User_Data": {
		         "Id_User": 1
		     },
		     "Home_Data":{
		     	"Id_Home" : 0,
		         "Name": "Mi casa nueva",
		         "Description" : "Pues una descripción"
		     }
		 }
		 * v1.0
		 */
		public Remote_Data updateDo (int Id_User, string Bearer, 
			int Id_Home, string Name, string Description) 
		{
			try 
			{
				// Name and Description are percent-encoded into the query, so "Mi casa" is sent as
				// "Mi%20casa"; a null value is sent as an empty parameter.
				string url = "https://www.homecloud.example:" + clsEnvironment.Port + "/hope/" + clsEnvironment.Version + "/homes/" + Convert.ToString(Id_Home) + "/updatings?name=" + Uri.EscapeDataString(Name ?? "") + "&description=" + Uri.EscapeDataString(Description ?? "");

				HttpWebRequest httpWebRequest = (HttpWebRequest) WebRequest.Create(url);
				// ServicePointManager settings are process-wide, so this limit and the certificate
				// callback below apply to every request in the process, not just this one.
				System.Net.ServicePointManager.DefaultConnectionLimit = 20;
				// Accepts a server certificate only when there are no SSL policy errors; the
				// callback replaces any other callback set elsewhere in the process.
				System.Net.ServicePointManager.ServerCertificateValidationCallback = (s, v, c, o) => {
					return o == SslPolicyErrors.None;
				};
				httpWebRequest.Method = "PUT";
				// Six seconds to get a response and nine for each stream read or write; with the
				// one retry, a call can wait about twelve seconds before it gives up on
				// connecting.
				httpWebRequest.Timeout = 6000;
				httpWebRequest.KeepAlive = false;
				httpWebRequest.Proxy = null;
				httpWebRequest.ReadWriteTimeout = 9000;

				httpWebRequest.ContentType = "text/html; charset=utf-8";
				// The PUT carries no body; all the data travels in the URL path and query.
				httpWebRequest.ContentLength = 0;
				httpWebRequest.PreAuthenticate = true;
				httpWebRequest.Headers.Add("Authorization", "Bearer " + Bearer);

				using (WebResponse response = httpWebRequest.GetResponse())
				{
					using (var streamReader = new StreamReader (response.GetResponseStream ()))
					{
						// An empty or whitespace body deserializes to null, and the
						// NullReferenceException on the next access ends in the general catch,
						// which returns null.
						string result = streamReader.ReadToEnd ().Trim ();

						ServerUpdateHome server = new ServerUpdateHome();
						server = JsonConvert.DeserializeObject<ServerUpdateHome>(result);

						// Replaces the instance's Data, so the caller gets the server's object; if
						// Ack is absent from the JSON it keeps its default of true.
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
				// The flag is never reset, so one instance retries once in its lifetime; a second
				// call on the same instance after a failure goes straight to the error handling.
				if (!Reafirmation) 
				{
					Reafirmation = true;
					// Any WebException is retried, including HTTP error statuses, not only
					// connection failures.
					return updateDo (Id_User, Bearer, Id_Home, Name, Description);
				}

				// CORE 756 - "Error de comunicación con PRIREBEX. No se puede establecer una conexión con el servidor."
				if (e.Status == WebExceptionStatus.ConnectFailure) {
					// Only a failed connection yields a local error object with code 900; every
					// other failure on the second attempt returns null, so callers must handle
					// both.
					Data.Ack = false;
					Data.Error = new Error ();
					Data.Error.Code = clsErrorCode.CONNECT_FAILURE;
					Data.Error.Error_Message = clsErrorCode.getErrorMessage (756);
					return Data;
				}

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
		public int Id_Home = 0;
		public string Name = null;
		public string Description = null;		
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

	public class RequestUpdateHome
	{
		public User_Data User_Data = new User_Data();
		public Home_Data Home_Data = new Home_Data();
	}

	public class ServerUpdateHome
	{
		public Remote_Data Remote_Data = new Remote_Data();
	}

	/// <summary>
	/// Despite the name, this builds and parses the update-home payload, not a creation.
	/// </summary>
	public class JCreateHome
	{
		/** Método que compacta los datos a enviar al servidor
		 * @param Id_Home
		 * @param Id_User
		 * @param Name
		 * @param Description
		 * @return String
		 * @version 1.0
		 */
		public String zip(int Id_Home, int Id_User, 
			string Name, string Description)
		{
			RequestUpdateHome requestUpdateHome = new RequestUpdateHome();

			requestUpdateHome.Home_Data.Id_Home = Id_Home;
			requestUpdateHome.User_Data.Id_User = Id_User;
			requestUpdateHome.Home_Data.Name = Name;
			requestUpdateHome.Home_Data.Description = Description;

			// Builds the JSON shown above updateDo, nesting the ids under User_Data and Home_Data.
			return JsonConvert.SerializeObject(requestUpdateHome);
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
				ServerUpdateHome server = new ServerUpdateHome();
				server = JsonConvert.DeserializeObject<ServerUpdateHome>(JSON);

				// Returns null for malformed JSON, and also when the JSON is the literal null.
				return server.Remote_Data;
			}
			catch 
			{
				return null;
			}
		}
	}
}
