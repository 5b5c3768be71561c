using Core.Controls;
using Core.Errors;
using Core.Operations;
using Core.Services.Types;
using Modelo.Request;
using Modelo.Ventanas;
using System;

namespace Core.Services
{
    /// <summary>
    /// Sends the command that moves the blind to its default position. Args goes along as the
    /// request's argument string.
    /// </summary>
    public class BlindDefault : Actuator, IDisposable
    {
        /// <summary>
        /// Only one instance exists. The getter refreshes the window, Local, Args and the home and
        /// room ids.
        /// </summary>
        private static BlindDefault instance;
        private int Code = clsOperations.OP_BLIND_DEFAULT;
        private int Args = 0;
        private bool Local = false;
        private int Type = clsTypes.TYPE_ACTUATOR;
        public CyviZa.Remote_Actuator.Remote_Data Data = null;
        public int Error_Code = 0;
        public string Error_Message = null;
        public string Date = null;
        public string Id_Request = null;

        public BlindDefault(int id_home,int id_room, VentanaTable window, int args, bool local) : base(id_home,id_room,window) { Local = local; Args = args; }

        //setter
        public static BlindDefault GetBlindDefault(int id_home, int id_room, VentanaTable window, int Args, bool Local)
        {
            if (instance == null) { instance = new BlindDefault(id_home, id_room, window, Args, Local); return instance; }
            //por si hubieran cambios de ajustes
            instance.Window = window;
            instance.Local = Local;
            instance.Args = Args;
            instance.Id_Home = id_home;
            instance.Id_Room = id_room;
            return instance;
        }

        /// <summary>
        /// Returns true only when the request was acknowledged. A missing table or an exception
        /// returns false without setting any message.
        /// </summary>
        public bool run()
        {
            try
            {
                // Args is converted to a string before sending. For example, 3 is sent as "3".
                RequestTable RTable = handleRequest(Local, Code, Convert.ToString(Args));
                // The base is released right after the request and before the result is checked.
                base.Dispose();

                if (RTable == null) { return false; }

                if (!RTable.Ack) { Error_Code = RTable.Error_Code; Error_Message = RTable.Error_Message; return false; }

                Date = RTable.Date + RTable.Time;
                return RTable.Ack;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Clears only the static instance. The base was already disposed inside run.
        /// </summary>
        public void Dispose()
        {
            instance = null;
            GC.SuppressFinalize(this);
        }
    }
}
