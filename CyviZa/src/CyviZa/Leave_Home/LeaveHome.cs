using System;
using System.IO;
using System.Net;
using System.Net.Security;

using Core.Errors;
using Core.Environment;

using Newtonsoft.Json;

namespace CyviZa.Leave_Home
{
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
		public string User = null;
		public string Pass = null;
		public int Id_User_Leave = 0;
	}

	public class RequestLeaveHome
	{
		public Home_Data Home_Data = new Home_Data();
		public User_Data User_Data = new User_Data();
	}

	public class ServerLeaveHome
	{
		public Remote_Data Remote_Data = new Remote_Data();
	}

	public class JLeaveHome
	{
		/** Método que compacta los datos a enviar al servidor
		 * @param Id_Home
		 * @param User
		 * @param Pass
		 * @param Id_User_Leave
		 * @return String
		 * @version 1.0
		 */
		public String zip(int Id_Home, string User, string Pass, int Id_User_Leave)
		{
			// The payload carries User and Pass in plain JSON; leaveDo does not use this builder.
			RequestLeaveHome requestLeaveHome = new RequestLeaveHome();

			requestLeaveHome.Home_Data.Id_Home = Id_Home;
			requestLeaveHome.User_Data.User = User;
			requestLeaveHome.User_Data.Pass = Pass;
			requestLeaveHome.User_Data.Id_User_Leave = Id_User_Leave;

			return JsonConvert.SerializeObject(requestLeaveHome);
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
				ServerLeaveHome server = new ServerLeaveHome();
				server = JsonConvert.DeserializeObject<ServerLeaveHome>(JSON);

				// Returns null for malformed JSON or a literal null body.
				return server.Remote_Data;
			}
			catch 
			{
				return null;
			}
		}
	}

	/** Clase para Request al Server, operaciones de red separadas para no congestionar la GUI
	 * @version 1.0
	 */
	public class LeaveHome : IDisposable
	{
		private bool Reafirmation = false; // Para no reintentar infinitas veces
		public Remote_Data Data = new Remote_Data(); // Datos de respuesta

		/* 
		 {
		 		"User_Data" : {
		 			"Id_User_Leave" : 3
		 		},
			    "Home_Data": {
					"Id_Home": 1
				}
			}
		 * v1.0
		 */
		public Remote_Data leaveDo (int Id_User, string Bearer, int Id_Home, int Id_User_Leave) 
		{
			try 
			{
				// The departing user's id goes in the query; Id_User is used only to repeat the
				// call on retry.
				string url = "https://www.homecloud.example:" + clsEnvironment.Port + "/hope/" + clsEnvironment.Version + "/homes/" + Convert.ToString(Id_Home) + "/desertions?user_leave="+Id_User_Leave;

				HttpWebRequest httpWebRequest = (HttpWebRequest) WebRequest.Create(url);
				// Process-wide limit shared with every request in the process.
				System.Net.ServicePointManager.DefaultConnectionLimit = 20;
				// Accepts only certificates without policy errors; it replaces any callback set
				// elsewhere.
				System.Net.ServicePointManager.ServerCertificateValidationCallback = (s, v, c, o) => {
					return o == SslPolicyErrors.None;
				};
				httpWebRequest.Method = "DELETE";
				// Six seconds for the response and nine per read, so two attempts can take about
				// twelve seconds.
				httpWebRequest.Timeout = 6000;
				httpWebRequest.KeepAlive = false;
				httpWebRequest.Proxy = null;
				httpWebRequest.ReadWriteTimeout = 9000;

				// DELETE with no body; everything is in the URL.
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

						ServerLeaveHome server = new ServerLeaveHome();
						server = JsonConvert.DeserializeObject<ServerLeaveHome>(result);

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
				if (!Reafirmation) 
				{
					Reafirmation = true;
					// Any WebException triggers the retry, HTTP error statuses included.
					return leaveDo (Id_User, Bearer, Id_Home, Id_User_Leave);
				}

				// CORE 756 - "Error de comunicación con PRIREBEX. No se puede establecer una conexión con el servidor."
				if (e.Status == WebExceptionStatus.ConnectFailure) {
					// Only a connection failure yields the local code 900 result; any other
					// failure returns null.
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
}
