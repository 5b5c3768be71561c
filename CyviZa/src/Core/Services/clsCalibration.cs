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
    /// Single shared instance per operation type; the getters refresh Window, Local, home and room
    /// on an existing instance.
    /// </summary>
    public class clsCalibration : Actuator, IDisposable
    {
        private static clsCalibration instance;
        private int Code = clsOperations.OP_CALIBRATION;
        private bool Local = false;
        private int Type = clsTypes.TYPE_ACTUATOR;

        public clsCalibration(int id_home, int id_room, VentanaTable window, bool local) : base(id_home, id_room, window) { Local = local; }
        public static clsCalibration GetCalibration(int id_home, int id_room, VentanaTable window, bool Local)
        {
            if (instance == null)
            {
                instance = new clsCalibration(id_home, id_room, window, Local);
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
                // A null result from handleRequest throws here and is reported as false.
                return handleRequest(Local, Code).Ack;
            }
            catch
            {
                return false;
            }
        }
        public void Dispose()
        {
            // Clears the shared instance so the next getter builds a new one with fresh home and
            // room.
            instance = null;
            GC.SuppressFinalize(this);
        }

    }

    /// <summary>
    /// Same singleton pattern as clsCalibration, sending the reset operation.
    /// </summary>
    public class clsReset : Actuator, IDisposable
    {
        private static clsReset instance;
        private int Code = clsOperations.OP_RESET;
        private bool Local = false;
        private int Type = clsTypes.TYPE_ACTUATOR;

        public clsReset(int Id_Home, int Id_Room, VentanaTable Window,bool local) : base(Id_Home, Id_Room, Window)
        {
            Local = local;
        }

        public static clsReset GetReset(int Id_Home, int Id_Room, VentanaTable Window, bool Local)
        {
            if (instance == null)
            {
                instance = new clsReset(Id_Home, Id_Room, Window, Local);
                return instance;
            }
            else
            {
                instance.Window = Window;
                instance.Local = Local;
                instance.Id_Home = Id_Home;
                instance.Id_Room = Id_Room;
                return instance;
            }
        }

        public bool run()
        {
            try
            {
                return handleRequest(Local, Code).Ack;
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
    /// Same singleton pattern, sending the alarm-off operation. The string constructor targets
    /// several windows and always goes remote.
    /// </summary>
    public class AlarmOff : Actuator, IDisposable
    {
        private static AlarmOff instance;
        private int Code = clsOperations.OP_ALARM_OFF;
        private bool Local = false;
        private int Type = clsTypes.TYPE_ACTUATOR;

        public AlarmOff(int Id_Home, int Id_Room, VentanaTable Window,bool local) : base(Id_Home, Id_Room, Window)
        {
            Local = local;
        }

        public AlarmOff(int Id_Home, int Id_Room, String windows) : base(Id_Home, Id_Room, windows)
        {
            Local = false;
        }

        public static AlarmOff GetAlarmOff(int Id_Home, int Id_Room, VentanaTable Window, bool Local)
        {
            if (instance == null)
            {
                instance = new AlarmOff(Id_Home, Id_Room, Window, Local);
                return instance;
            }
            else
            {
                instance.Window = Window;
                instance.Local = Local;
                instance.Id_Home = Id_Home;
                instance.Id_Room = Id_Room;
                return instance;
            }
        }

        public bool run()
        {
            try
            {
                return handleRequest(Local, Code).Ack;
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
    /// Alarm-on carries one integer argument sent as text; the getter also refreshes Args on a
    /// reused instance.
    /// </summary>
    public class AlarmOn : Actuator, IDisposable
    {
        private static AlarmOn instance;
        private int Code = clsOperations.OP_ALARM_ON;
        private bool Local = false;
        public String Date = null;

        private int Args = 0;
        private int Type = clsTypes.TYPE_ACTUATOR;

        public AlarmOn(int Id_Home, int Id_Room, VentanaTable Window, int args,bool local) : base(Id_Home, Id_Room, Window)
        {
            Local = local;
            Args = args;
        }

        public AlarmOn(int Id_Home, int Id_Room, String windows, int args) : base(Id_Home, Id_Room, windows)
        {
            Local = false;
            Args = args;
        }

        public static AlarmOn GetAlarmOn(int Id_Home, int Id_Room, VentanaTable Window, int args, bool Local)
        {
            if (instance == null)
            {
                instance = new AlarmOn(Id_Home, Id_Room, Window, args, Local);
                return instance;
            }
            else
            {
                instance.Window = Window;
                instance.Local = Local;
                instance.Id_Home = Id_Home;
                instance.Id_Room = Id_Room;
                instance.Args = args;
                return instance;
            }
        }

        public bool run()
        {
            try
            {
                RequestTable RT = handleRequest(Local, Code, Convert.ToString(Args));

                if (RT == null)
                 return false;

                if (!RT.Ack)
                    return false;

                // Date is set only on success and keeps its previous value after a failure.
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

}
