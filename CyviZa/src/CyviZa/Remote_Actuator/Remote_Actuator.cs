/*
 * Sends an actuator command as a POST with no body. The target is a window, a room or a whole
 * home, and the operation, arguments and date go in the query string. setDo returns the instance's
 * own Data object as soon as the server answers, without reading the response. A WebException
 * causes one repeat. After that, a connect failure fills Data with an error, and any other failure
 * gives null.
 */
using Core.Errors;
using Core.Environment;
using System;
using System.Net;

namespace CyviZa.Remote_Actuator
{
    public class Remote_Actuator : IDisposable
    {
        /// <summary>
        /// Set on the first WebException and never cleared, so later calls on this instance are not
        /// retried.
        /// </summary>
        private Boolean Reafirmation = false;
        /// <summary>
        /// The same object is returned on every success, so callers share it. After a connect
        /// failure it keeps Ack false and its Error for later returns.
        /// </summary>
        private Remote_Data Data = new Remote_Data();

        /// <summary>
        /// Percent-encodes a query or path value, with null becoming empty. For example, a b&amp;c
        /// becomes a%20b%26c, so the value cannot break the query string.
        /// </summary>
        private static string Esc(string value)
        {
            return value == null ? "" : Uri.EscapeDataString(value);
        }

        public Remote_Data setDo(int Id_User,
                                     String Bearer,
                                     int Id_Home,
                                     int Id_Room,
                                     String Id_Window,
                                     int Op,
                                     String Args,
                                     String Date)
        {
            try
            {
                string ruta = null;

                // Target choice: a non-null Id_Window wins even when Id_Room is 0, which gives
                // rooms/0/windows/...; a null Id_Window with Id_Room 3 targets room 3; a null
                // Id_Window with Id_Room 0 or below targets the whole home.
                if (Id_Window != null)
                    ruta = "https://api.home-service.example:" + clsEnvironment.Port + "/hope/" + clsEnvironment.Version + "/homes/" + Convert.ToString(Id_Home) + "/rooms/" + Convert.ToString(Id_Room) + "/windows/" + Esc(Id_Window) + "/requests/actuators?op=" + Convert.ToString(Op) + "&args=" + Esc(Args) + "&date=" + Esc(Date);
                else
                    if (Id_Room > 0)
                        ruta = "https://api.home-service.example:" + clsEnvironment.Port + "/hope/" + clsEnvironment.Version + "/homes/" + Convert.ToString(Id_Home) + "/rooms/" + Convert.ToString(Id_Room) + "/requests/actuators?op=" + Convert.ToString(Op) + "&args=" + Esc(Args) + "&date=" + Esc(Date);
                    else
                        ruta = "https://api.home-service.example:" + clsEnvironment.Port + "/hope/" + clsEnvironment.Version + "/homes/" + Convert.ToString(Id_Home) + "/requests/actuators?op=" + Convert.ToString(Op) + "&args=" + Esc(Args) + "&date=" + Esc(Date);

                var request = WebRequest.Create(ruta) as HttpWebRequest;

                // Process-wide. Other request classes set 20, so whichever call runs last decides
                // the limit for service points created afterwards.
                ServicePointManager.DefaultConnectionLimit = 120;

                request.Method = "POST";
                request.KeepAlive = false;
                request.Proxy = null;
                request.Timeout = 6000;
                request.ReadWriteTimeout = 9000;
                request.ContentLength = 0;
                request.PreAuthenticate = true;

                request.Headers.Add("Authorization", "Bearer " + Bearer);

                // Reaching this point means the server accepted the request. The response is
                // disposed unread, and Data is returned with whatever values it already holds.
                using (WebResponse wResp = request.GetResponse())
                {
                    return Data;
                }
            }
            catch (WebException webEx)
            {
                // First failure: call setDo again with the same arguments. Its result, success or
                // error, is returned as is.
                if (!Reafirmation)
                {
                    Reafirmation = true;
                    return setDo(Id_User, Bearer, Id_Home, Id_Room, Id_Window, Op, Args, Date);
                }

                // Requests is cleared, and Ack false with a clsErrorCode error marks the connect
                // failure. Timeouts and HTTP error statuses return null instead.
                if (webEx.Status == WebExceptionStatus.ConnectFailure)
                {
                    Data.Requests = null;
                    Data.Ack = false;
                    Data.Error = new Error();
                    Data.Error.Code = clsErrorCode.CONNECT_FAILURE;
                    Data.Error.Error_Message = clsErrorCode.getErrorMessage(756);

                    return Data;
                }

                return null;
            }
            catch
            {
                return null;
            }
        }

        public void Dispose()
        {
            GC.SuppressFinalize(this);
        }
    }
}
