using System;

using Modelo.Ventanas;

namespace Core.Controls
{
    public class Informer : IDisposable
    {
        Core.Communications.clsCommunication Communication;

        protected int Id_Home = 0;
        protected int Id_Room = 0;

        protected VentanaTable Window = null;

        /// <summary>
        /// Constructor without table windows
        /// </summary>
        public Informer()
        {

        }

        /// <summary>
        /// Constructor with window table
        /// </summary>
        /// <param name="window"></param>
        public Informer(VentanaTable window)
        {
            Window = window;
        }

        /// <summary>
        /// Constructor with identifiers.
        /// </summary>
        /// <param name="id_home">Home identifier</param>
        /// <param name="id_room">Room identifier</param>
        /// <param name="window">Window Model</param>
        public Informer(int id_home, int id_room, VentanaTable window)
        {
            Id_Home = id_home;
            Id_Room = id_room;

            Window = window;
        }

        /// <summary>
        /// Get request by op without arguments
        /// </summary>
        /// <param name="Local">Communication Local=true, Remote=false</param>
        /// <param name="Op">Operation number</param>
        /// <returns>RequestTable Object</returns>
        protected Modelo.Request.RequestTable handleRequest(bool Local, int Op)
        {
            // Any exception from building or running the request is swallowed, so callers get null
            // both on failure and when run returns null.
            try
            {
                // A fresh communication object is made on every request; the field only ever holds
                // the one from the last call.
                Communication = new Communications.clsCommunication();
                // Id_Home and Id_Room stay 0 unless the three-argument constructor was used, and
                // every request is sent as a sensor type.
                return Communication.run(Id_Home, Id_Room, Window, Local, Op, null, Core.Services.Types.clsTypes.TYPE_SENSOR);

            }
            catch { return null; }
        }

        /// <summary>
        /// Get request by Op with arguments
        /// </summary>
        /// <param name="Local">Communication Local=true, Remote=false</param>
        /// <param name="Op">Operation number</param>
        /// <param name="Args">Request arguments</param>
        /// <returns>RequestTable Object</returns>
        protected Modelo.Request.RequestTable handleRequest(bool Local, int Op, string Args)
        {
            try
            {
                Communication = new Communications.clsCommunication();
                // Same as the overload without arguments, but Args is passed through as given;
                // null here behaves like the other overload.
                return Communication.run(Id_Home, Id_Room, Window, Local, Op, Args, Core.Services.Types.clsTypes.TYPE_SENSOR);

            }
            catch { return null; }
        }

        /// <summary>
        /// Implementation of IDispose
        /// </summary>
        public void Dispose()
        {
            // There is no finalizer and nothing is released here, so disposing only keeps the
            // object out of finalization.
            GC.SuppressFinalize(this);
        }
    }
}
