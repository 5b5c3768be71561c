using CyviZa.Remote_Actuator;
using CyviZa.Remote_Sensor_Window;
using Core.Connection.P_802_11.Free.v2;
using Core.Environment;
using Core.Errors;
using Core.Services.JSON.Remote.State;
using Modelo.Request;
using Modelo.Schema;
using System;
using System.Linq;
using System.Text;
using static Core.Connection.P_802_11.Free.v2.clsConnection;
using static Core.Environment.clsEnvironment;

namespace Core.Communications.Remote
{
    /// <summary>
    /// Sends sensor and actuator requests through the remote service and state queries over an open
    /// connection; every method returns null when anything throws.
    /// </summary>
    public class RemoteCommunication
    {
        //Request Sensor
        public RequestTable sendSRemoteRequest(String Id_Window, int Op)
        {
            try
            {
                RequestTable ResRequest = new RequestTable();

                using (clsRemoteSensorWindow API = new clsRemoteSensorWindow())
                {
                    // The room id comes from the first stored row for this window; a window with
                    // no stored row throws here and the method returns null.
                    CyviZa.Remote_Sensor_Window.Remote_Data reply = API.getDo(Id, Pin, Home, SchemaDatabase.GetDatabase().Get(Id_Window).ElementAt(0).Id_Room, Id_Window, Convert.ToString(Op));

                    if (reply != null)
                    {
                        ResRequest.Id_Window = reply.Window_Data.Id_Window;
                        ResRequest.Op = reply.Sensor_Data[0].Sensors[0].Op;
                        ResRequest.Value = reply.Sensor_Data[0].Sensors[0].Value;
                        ResRequest.Date = reply.Sensor_Data[0].Sensors[0].Date;
                        ResRequest.Ack = reply.Ack;

                        if (reply.Error != null)
                            ResRequest.Error_Message = reply.Error.Error_Message;
                    }
                    else
                    {
                        // A null reply is turned into a placeholder result with 777 in Op, Value
                        // and Date, Ack false and the message for code 751, rather than returning
                        // null.
                        ResRequest.Id_Window = Id_Window;
                        ResRequest.Op = 777;
                        ResRequest.Value = 777;
                        ResRequest.Date = "777";
                        ResRequest.Ack = false;
                        ResRequest.Error_Message = clsErrorCode.getErrorMessage(751);
                    }

                    return ResRequest;
                }
            }
            catch
            {
                return null;
            }

        }

        //Request Actuator
        public RequestTable sendARemoteRequest(int Id_Home, int Id_Room, String Id_Window, int Op, String Args)
        {
            try
            {
                RequestTable ResRequest = new RequestTable();

                using (Remote_Actuator API = new Remote_Actuator())
                {
                    // The reply is read without a null check, so a null reply throws and the
                    // method returns null.
                    CyviZa.Remote_Actuator.Remote_Data reply = API.setDo(Id, Pin, Id_Home, Id_Room, Id_Window, Op, Args, DateTime.Now.ToString());

                    ResRequest.Requests = null;
                    ResRequest.Date = DateTime.Now.ToString();
                    ResRequest.Ack = reply.Ack;

                    if (reply.Error != null)
                    {
                        ResRequest.Error_Code = reply.Error.Code;
                        ResRequest.Error_Message = reply.Error.Error_Message;
                    }

                    return ResRequest;
                }
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// The request is framed with a trailing "$" and the reply is read from the same
        /// connection; a failed send returns null without listening.
        /// </summary>
        public StateTable getRemoteState(clsConnection Connection, string Id_Request, int Op)
        {
            try
            {
                JState JSon = new JState();
                string Buffer = JSon.zip(Id_Request, Op);
                Buffer += "$";

                if (Connection.send(Encoding.UTF8.GetBytes(Buffer)))
                    return JSon.unzip(Connection.listen());
                else
                    return null;

            }
            catch
            {
                return null;
            }
        }

    }
}
