using System;
using System.IO;
using System.Net;
using System.Net.Security;

using Core.Errors;
using Core.Environment;

using Newtonsoft.Json;

namespace CyviZa.Generate_Invitation
{
	/** Clase para Request al Server, operaciones de red separadas para no congestionar la GUI
	 * @version 1.0
	 */
	public class clsGenerateInvitation : IDisposable
	{
		private bool Reafirmation = false; // Para no reintentar infinitas veces
		public Remote_Data Data = new Remote_Data(); // Datos de respuesta

		/* 
		 {
		     "User_Data": {
		         "Id_User": 1
		     },
		    "Home_Data": {
				"Id_Home": 1,
			}
		 }
		 * v1.0
		 */
		public Remote_Data generateDo (int Id_User, string Bearer, int Id_Home) 
		{
			try 
			{
				// Id_User is not sent; the server takes the caller from the bearer token.
				string url = "https://www.homecloud.example:" + clsEnvironment.Port + "/hope/" + clsEnvironment.Version + "/homes/" + Convert.ToString(Id_Home) + "/invitations";

				HttpWebRequest httpWebRequest = (HttpWebRequest) WebRequest.Create(url);
				// Process-wide limit; it affects every request in the process.
				System.Net.ServicePointManager.DefaultConnectionLimit = 20;
				// Accepts only certificates without policy errors, replacing any callback set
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

				// POST with an empty body; the home id in the path is the only input.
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

						ServerGenerateInvitation server = new ServerGenerateInvitation();
						server = JsonConvert.DeserializeObject<ServerGenerateInvitation>(result);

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
					return generateDo (Id_User, Bearer, Id_Home);
				}

				// CORE 756 - "Error de comunicación con PRIREBEX. No se puede establecer una conexión con el servidor."
				if (e.Status == WebExceptionStatus.ConnectFailure) {
					// Clears the invitation and date from any earlier call so the error result
					// carries no stale values.
					Data.Invitation = null;
					Data.Date = null;
					Data.Ack = false;
					Data.Error = new Error ();
					Data.Error.Code = clsErrorCode.CONNECT_FAILURE;
					Data.Error.Error_Message = clsErrorCode.getErrorMessage (756);
					return Data;
				}

				// Other failures on the second attempt return null, not an error object.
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
	}

	public class Remote_Data
	{
		public string Invitation = null;
		public string Date = null;
		public bool Ack = true;
		public Error Error = null;
	}

	public class User_Data
	{
		public int Id_User = 0;
	}

	public class RequestGenerateInvitation
	{
		public User_Data User_Data = new User_Data();
		public Home_Data Home_Data = new Home_Data();
	}

	public class ServerGenerateInvitation
	{
		public Remote_Data Remote_Data = new Remote_Data();
	}

	public class JGenerateInvitation
	{
		/** Método que compacta los datos a enviar al servidor
		 * @param Id_Home
		 * @param Id_User
		 * @return String
		 * @version 1.0
		 */
		public String zip(int Id_Home, int Id_User)
		{
			RequestGenerateInvitation requestGenerateInvitation = new RequestGenerateInvitation();

			requestGenerateInvitation.Home_Data.Id_Home = Id_Home;
			requestGenerateInvitation.User_Data.Id_User = Id_User;

			return JsonConvert.SerializeObject(requestGenerateInvitation);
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
				ServerGenerateInvitation server = new ServerGenerateInvitation();
				server = JsonConvert.DeserializeObject<ServerGenerateInvitation>(JSON);

				return server.Remote_Data;
			}
			catch 
			{
				return null;
			}
		}
	}
}
