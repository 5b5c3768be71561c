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
    /// Sends the stop command for one window, either locally or remotely depending on Local.
    /// </summary>
    public class Stop : Actuator, IDisposable
    {
        /// <summary>
        /// Only one instance exists. The getter reuses it and refreshes the window, Local and the
        /// home and room ids.
        /// </summary>
        private static Stop instance;
        private int Code = clsOperations.OP_STOP;
        private bool Local = false;
        private int Type = clsTypes.TYPE_ACTUATOR;
        public int Error_Code = 0;
        public string Error_Message = null;
        public string Date = null;
        public string Id_Request = null;

        public Stop(int id_home, int id_room, VentanaTable window, bool local) : base(id_home, id_room, window) { Local = local; }
        public Stop(int id_home, int id_room, string windows) : base(id_home, id_room, windows) { Local = false; }

        //setter
        public static Stop GetStop(int id_home,int id_room, VentanaTable window, bool Local)
        {
            if (instance == null) { instance = new Stop(id_home, id_room, window, Local); return instance; }
            //por si hubieran cambios de ajustes
            instance.Window = window; //por si hubieran cambios de ajustes
            instance.Local = Local;
            instance.Id_Home = id_home;
            instance.Id_Room = id_room;
            return instance;
        }

        /// <summary>
        /// Returns true only when the request was acknowledged. On failure, Error_Message and
        /// possibly Error_Code explain why.
        /// </summary>
        public bool run()
        {
            try
            {
                RequestTable RTable = handleRequest(Local, Code);

                // The base is released right after the request and before the result is checked,
                // so this runs on both the success and refusal paths.
                base.Dispose();

                // No table came back, so a message is stored for code 751.
                if (RTable == null) { Error_Message = clsErrorCode.getErrorMessage(751); return false; }

                if (!RTable.Ack) { Error_Code = RTable.Error_Code; Error_Message = RTable.Error_Message; return false; }

                Date = RTable.Date + RTable.Time;
                return RTable.Ack;
            }
            catch
            {
                Error_Message = clsErrorCode.getErrorMessage(751); return false; 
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
