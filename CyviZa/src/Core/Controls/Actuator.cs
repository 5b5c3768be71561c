using System;

using Modelo.Ventanas;

namespace Core.Controls
{
    /// <summary>
    /// Base de los servicios que mueven la ventana (subir, bajar, abrir, calibrar...). Igual que
    /// Informer, pero las peticiones van como actuador.
    /// </summary>
    public class Actuator : IDisposable
    {
        Core.Communications.clsCommunication Communication;

        protected int Id_Home = 0;
        protected int Id_Room = 0;

        /// <summary>
        /// Sin ventana (null) la orden va a la habitación (Id_Room > 0) o a toda la vivienda.
        /// </summary>
        protected VentanaTable Window = null;
        protected string Windows = null;

        public Actuator(int id_home, int id_room, VentanaTable window)
        {
            Id_Home = id_home;
            Id_Room = id_room;

            Window = window;
        }

        public Actuator(int id_home, int id_room, string windows)
        {
            Id_Home = id_home;
            Id_Room = id_room;

            Windows = windows;
        }

        protected Modelo.Request.RequestTable handleRequest(bool Local, int Op)
        {
            return handleRequest(Local, Op, null);
        }

        protected Modelo.Request.RequestTable handleRequest(bool Local, int Op, string Args)
        {
            try
            {
                Communication = new Communications.clsCommunication();
                return Communication.run(Id_Home, Id_Room, Window, Local, Op, Args, Core.Services.Types.clsTypes.TYPE_ACTUATOR);
            }
            catch { return null; }
        }

        public void Dispose()
        {
            GC.SuppressFinalize(this);
        }
    }
}
