using Core.Connection.P_802_11.Free.v2;
using Core.Errors;
using Core.Services.JSON.Local;
using Modelo.Request;
using System;
using System.Text;
using System.Threading;
using static Core.Connection.P_802_11.Free.v2.clsConnection;

namespace Core.Communications.Local
{
    /// <summary>
    /// Sends framed requests to a device on the local network; a failed send is retried once after
    /// 500 ms.
    /// </summary>
    public class LocalCommunication
    {
        /// <summary>
        /// Instance-wide retry flag shared by all three send methods; it is reset only after the
        /// retry also fails, so after a successful retry it stays true and the next failure on this
        /// instance is not retried.
        /// </summary>
        private bool Reafirmation = false;

        /// <summary>
        /// Ack only means the bytes were sent; no reply is read. The 1 s sleep after sending spaces
        /// out requests to the device.
        /// </summary>
        public RequestTable sendLocalRequest(clsConnection Connection, int Op, String Args, String Idl_Session)
        {
            try
            {
                JLocal JSon = new JLocal();
                RequestTable LReply = new RequestTable();
                LReply.Op = Op;
                LReply.Value = 0;
                // Date and Time are stored separately and callers join them as Date + Time.
                LReply.Date = Convert.ToString(DateTime.Now.Date);
                LReply.Time = Convert.ToString(DateTime.Now.TimeOfDay);

                String Buffer = JSon.zip(Op, Args, Idl_Session);
                Buffer += "\r\n";

                if (Connection.send(Encoding.UTF8.GetBytes(Buffer)))
                {
                    Thread.Sleep(1000);
                    LReply.Ack = true;
                    LReply.Error_Message = null;
                }
                else
                {
                    if (!Reafirmation)
                    {
                        Thread.Sleep(500);
                        Reafirmation = true;
                        return sendLocalRequest(Connection, Op, Args, Idl_Session);
                    }

                    LReply.Ack = false;
                    Reafirmation = false;
                    LReply.Error_Message = clsErrorCode.getErrorMessage(753);
                }

                return LReply;
                
            }
            catch
            {
                return null;
            }
        }
        /// <summary>
        /// Same as the session overload but without a session id in the payload.
        /// </summary>
        public RequestTable sendLocalRequest(clsConnection Connection, int Op, String Args)
        {
            try
            {
                JLocal JSon = new JLocal();
                RequestTable LReply = new RequestTable();
                LReply.Op = Op;
                LReply.Value = 0;
                LReply.Date = Convert.ToString(DateTime.Now.Date);
                LReply.Time = Convert.ToString(DateTime.Now.TimeOfDay);

                String Buffer = JSon.zip(Op,Args);
                Buffer += "\r\n";

                if (Connection.send(Encoding.UTF8.GetBytes(Buffer)))
                {
                    Thread.Sleep(1000);
                    LReply.Ack = true;
                    LReply.Error_Message = null;
                }
                else
                {
                    if (!Reafirmation)
                    {
                        Thread.Sleep(500);
                        Reafirmation = true;
                        return sendLocalRequest(Connection, Op, Args);
                    }

                    LReply.Ack = false;
                    Reafirmation = false;
                    LReply.Error_Message = clsErrorCode.getErrorMessage(753);
                }

                return LReply;
                
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Simpler payload carrying only the operation, with a shorter 250 ms pause after a
        /// successful send.
        /// </summary>
        public RequestTable sendLocalEsp32(clsConnection Connection, int Op)
        {
            try
            {
                Services.JSON.Local.Esp32.Free.JLocal JSon = new Services.JSON.Local.Esp32.Free.JLocal();
                RequestTable LReply = new RequestTable();
                LReply.Op = Op;
                LReply.Value = 0;
                LReply.Date = Convert.ToString(DateTime.Now.Date);
                LReply.Time = Convert.ToString(DateTime.Now.TimeOfDay);

                String Buffer = JSon.zip(Op);
                Buffer += "\r\n";

                if (Connection.send(Encoding.UTF8.GetBytes(Buffer)))
                {
                    Thread.Sleep(250);
                    LReply.Ack = true;
                    LReply.Error_Message = null;
                }
                else
                {
                    if (!Reafirmation)
                    {
                        Thread.Sleep(500);
                        Reafirmation = true;
                        return sendLocalEsp32(Connection, Op);
                    }

                    LReply.Ack = false;
                    Reafirmation = false;
                    LReply.Error_Message = clsErrorCode.getErrorMessage(753);
                }

                return LReply;

            }
            catch
            {
                return null;
            }
        }

    }
}
