using Core.Communications.Local;
using Core.Communications.Remote;
using Core.Connection.Globals;
using Core.Connection.P_802_11.Free.v2;
using Core.Services.Types;
using Modelo.Request;
using Modelo.Ventanas;

namespace Core.Communications
{
    /// <summary>
    /// Envía cada petición por la red local (directa a la ventana) o por el servidor, según Local
    /// y el tipo (sensor o actuador).
    /// </summary>
    public class clsCommunication
    {
        public RequestTable run(int Id_Home, int Id_Room, VentanaTable Window, bool Local, int Op, string Args, int Type)
        {
            try
            {
                if (Local)
                    return runLocal(Window, Op, Args);

                RemoteCommunication Remote = new RemoteCommunication();

                if (Type == clsTypes.TYPE_SENSOR)
                    return Remote.sendSRemoteRequest(Window.Id_Window, Op);

                return Remote.sendARemoteRequest(Id_Home, Id_Room, Window?.Id_Window, Op, Args);
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Orden local: sesión Ifjj de la ventana y conexión v2 a su IP en el puerto local.
        /// Sin sesión se envía sin ella.
        /// </summary>
        private RequestTable runLocal(VentanaTable Window, int Op, string Args)
        {
            Ifjj Session = new Ifjj();
            Session.getIfjj(Window.Id_Window);

            clsConnection Connection = new clsConnection();
            try
            {
                Connection.Connect(new Core.Connection.P_802_11.Addresing(Window.Ip, Ports.LOCAL));

                LocalCommunication Local = new LocalCommunication();

                if (Session.Idl_Session != null)
                    return Local.sendLocalRequest(Connection, Op, Args, Session.Idl_Session);

                return Local.sendLocalRequest(Connection, Op, Args);
            }
            finally
            {
                Connection.closeConnection();
            }
        }

        public StateTable getState(VentanaTable Window, int Op, string Id_Request)
        {
            clsConnection Connection = new clsConnection();
            try
            {
                Connection.Connect(new Core.Connection.P_802_11.Addresing(Window.Ip, Ports.LOCAL));
                return new RemoteCommunication().getRemoteState(Connection, Id_Request, Op);
            }
            catch
            {
                return null;
            }
            finally
            {
                Connection.closeConnection();
            }
        }
    }
}
