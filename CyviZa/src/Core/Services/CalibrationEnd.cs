using CyviZa.Remote_Actuator;
using Core.Controls;
using Core.Environment;
using Core.Errors;
using Core.Operations;
using Core.Services.Types;
using Modelo.Request;
using Modelo.Ventanas;
using System;
using static Core.Controls.Actuator;

namespace Core.Services
{
    /// <summary>
    /// Calibration step sent to one window or, through the string constructor, to several windows
    /// remotely.
    /// </summary>
    public class CalibrationEnd : Actuator, IDisposable
    {
        private static CalibrationEnd instance;
        private int Code = clsOperations.OP_CALIBRATION_END;
        private bool Local = false;
        private int Type = clsTypes.TYPE_ACTUATOR;

        public int Error_Code = 0;
        public String Error_Message = null;
        public String Date = null;
        public String Id_Request = null;

        public CalibrationEnd(int id_home, int id_room, VentanaTable window, bool local) : base(id_home, id_room, window) { Local = local; }
        public CalibrationEnd(int id_home, int id_room, String windows) : base(id_home, id_room, windows) { Local = false; }
        /// <summary>
        /// Despite its name, this getter returns the CalibrationEnd singleton.
        /// </summary>
        public static CalibrationEnd GetCalibrationStart(int id_home, int id_room, VentanaTable window, bool Local)
        {
            if (instance == null)
            {
                instance = new CalibrationEnd(id_home, id_room, window, Local);
                return instance;
            }
            else
            {
                instance.Window = window;
                instance.Local = Local;
                instance.Id_Home = id_home;
                instance.Id_Room = id_room;
                return instance;
            }
        }
        public bool run()
        {
            try
            {
                RequestTable RT = handleRequest(Local, Code);

                // The base is disposed right after the request, before the result is checked, so
                // later requests on this instance go through an already disposed base.
                base.Dispose();

                if (RT == null)
                {
                    // Error_Code keeps its previous value on this path; only the message is
                    // replaced.
                    Error_Message = clsErrorCode.getErrorMessage(751);
                    return false;
                }

                if (!RT.Ack)
                {
                    Error_Code = RT.Error_Code;
                    Error_Message = RT.Error_Message;
                    return false;
                }

                Date = RT.Date + RT.Time;

                return RT.Ack;
            }
            catch
            {
                Error_Message = clsErrorCode.getErrorMessage(751);
                return false;
            }
        }
        public void Dispose()
        {
            instance = null;
            GC.SuppressFinalize(this);
        }
    }

    /// <summary>
    /// Calibration reset with an integer argument sent as text.
    /// </summary>
    public class CalibrationReset : Actuator, IDisposable
    {
        private static CalibrationReset instance;
        private int Code = clsOperations.OP_CALIBRATION_RESET;
        private int Args = 0;

        private bool Local = false;
        private int Type = clsTypes.TYPE_ACTUATOR;

        public CyviZa.Remote_Actuator.Remote_Data Data = null;
        
        public int Error_Code = 0;
        public String Error_Message = null;
        public String Date = null;
        public String Id_Request = null;


        public CalibrationReset(int id_home, int id_room, VentanaTable window, int args, bool local) : base(id_home, id_room, window)
        {
            Local = local;
            Args = args;
        }


        /// <summary>
        /// A reused instance has its Window, Local, Args and home and room ids refreshed from the
        /// given arguments.
        /// </summary>
        public static CalibrationReset GetBlindDefault(int id_home, int id_room, VentanaTable window, int Args, bool Local)
        {
            if (instance == null)
            {
                instance = new CalibrationReset(id_home, id_room, window, Args, Local);
                return instance;
            }
            else
            {
                instance.Window = window;
                instance.Args = Args;
                instance.Local = Local;
                instance.Id_Home = id_home;
                instance.Id_Room = id_room;
                return instance;
            }
        }


        public bool run()
        {
            try
            {
                RequestTable RT = handleRequest(Local, Code, Convert.ToString(Args));

                base.Dispose();

                // A null result returns false without setting any error fields.
                if (RT == null) return false;

                if (!RT.Ack)
                {
                    Error_Code = RT.Error_Code;
                    Error_Message = RT.Error_Message;
                    return false;
                }

                Date = RT.Date + RT.Time;

                return RT.Ack;
            }
            catch
            {
                return false;
            }
        }
        public void Dispose()
        {
            instance = null;
            GC.SuppressFinalize(this);
        }
    }

    /// <summary>
    /// Same flow as CalibrationEnd, sending the start operation.
    /// </summary>
    public class CalibrationStart : Actuator, IDisposable
    {
        private static CalibrationStart instance;
        private int Code = clsOperations.OP_CALIBRATION_START;
        private bool Local = false;
        private int Type = clsTypes.TYPE_ACTUATOR;

        public int Error_Code = 0;
        public String Error_Message = null;
        public String Date = null;
        public String Id_Request = null;
        
        public CalibrationStart(int id_home, int id_room, VentanaTable window, bool local) : base(id_home, id_room, window) { Local = local; }
        public CalibrationStart(int id_home, int id_room, String windows) : base(id_home, id_room, windows) { Local = false; }
        public static CalibrationStart GetCalibrationStart(int id_home, int id_room, VentanaTable window, bool Local)
        {
            if (instance == null)
            {
                instance = new CalibrationStart(id_home, id_room, window, Local);
                return instance;
            }
            else
            {
                instance.Window = window;
                instance.Local = Local;
                instance.Id_Home = id_home;
                instance.Id_Room = id_room;
                return instance;
            }
        }
        public bool run()
        {
            try
            {
                RequestTable RT = handleRequest(Local, Code);

                // Disposed before the result is checked, as in CalibrationEnd.
                base.Dispose();

                if (RT == null)
                {
                    Error_Message = clsErrorCode.getErrorMessage(751);
                    return false;
                }

                if (!RT.Ack)
                {
                    Error_Code = RT.Error_Code;
                    Error_Message = RT.Error_Message;
                    return false;
                }

                Date = RT.Date + RT.Time;


                return RT.Ack;
            }
            catch
            {
                Error_Message = clsErrorCode.getErrorMessage(751);
                return false;
            }
        }
        public void Dispose()
        {
            instance = null;
            GC.SuppressFinalize(this);
        }
    }

}
