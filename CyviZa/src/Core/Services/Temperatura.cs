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
    /// Reads the temperature through Informer. The reading is stored in Temperature, together with
    /// the last error and timestamp.
    /// </summary>
    public class Temperatura : Informer, IDisposable
    {
        /// <summary>
        /// One instance is shared across the process. GetTemperatura(Window) creates it, and
        /// Dispose clears it.
        /// </summary>
        private static Temperatura instance;
        private RequestTable RTable;
        private int Code = clsOperations.OP_TEMP;
        private bool Local = false;
        private int Type = clsTypes.TYPE_SENSOR;
        private string Windows = null;
        public bool Ack = false;
        public int Error_Code = 0;
        public string Error_Message = null;
        public string Date = null;
        /// <summary>
        /// 777 is the value used on every failure path, so callers have to treat 777 as "no
        /// reading" and not as a real temperature.
        /// </summary>
        public Double Temperature = 777;

        public Temperatura(VentanaTable Window) : base(Window) { }
        public Temperatura(int id_home) { Id_Home = id_home; }

        public Temperatura(int id_home, int id_room) 
        {
            Id_Home = id_home;
            Id_Room = id_room;
        }

        public Temperatura(string windows) { Windows = windows; }

        //getter
        public static Temperatura GetTemperatura()
        {
            if (instance == null) { return null; }
            return instance;
        }

        //setter
        public static Temperatura GetTemperatura(VentanaTable Window)
        {
            if (instance == null)
            {
                instance = new Temperatura(Window);
                return instance;
            }

            instance.Window = Window;
            return instance;
        }

        /// <summary>
        /// Never throws. Ack tells a valid reading (true) from a failure (false), and on failure
        /// Temperature and the return value are both 777.
        /// </summary>
        public Double run()
        {
            try
            {
                RTable = handleRequest(Local, Code);

                // No table came back, so a generic message is stored for code 750 and the
                // timestamp is taken locally.
                if (RTable == null) 
                {
                     Ack = false;
                     Error_Code = 0;
                     Error_Message = clsErrorCode.getErrorMessage(750);
                     Date = DateTime.Now.ToString();
                     Temperature = 777;
                    return 777; 
                }

                // The timestamp is the table's Date and Time concatenated as strings, with no
                // separator added.
                Date = RTable.Date + RTable.Time;

                // The request was answered but refused, so the table's own error code and message
                // are passed on.
                if (!RTable.Ack)
                {
                    Ack = false;
                    Error_Code = RTable.Error_Code;
                    Error_Message = RTable.Error_Message;
                    Temperature = 777;
                    return 777; 
                }

                Ack = true;
                Error_Code = 0;
                Error_Message = null;
                Temperature = Convert.ToDouble(RTable.Value);
                return Convert.ToDouble(RTable.Value);
            }
            catch
            {
                Ack = false;
                Error_Code = 0;
                Error_Message = clsErrorCode.getErrorMessage(750);
                Date = DateTime.Now.ToString();
                Temperature = 777;
                return 777; 
            }
        }

        //funcion para el proceso automatico
        public CyviZa.Remote_Sensor_Home.Remote_Data runHome()
        {
            try
            {
                CyviZa.Remote_Sensor_Home.Remote_Data data = null;
                data = new CyviZa.Remote_Sensor_Home.Remote_Data(); //inicializo la estructura

                // The client is disposed when the block ends, even if getDo throws.
                using (CyviZa.Remote_Sensor_Home.clsRemoteSensorHome API = new CyviZa.Remote_Sensor_Home.clsRemoteSensorHome())
                { data = API.getDo(Environment.clsEnvironment.Id, Environment.clsEnvironment.Pin, Id_Home, Convert.ToString(clsOperations.OP_TEMP)); }

                if (data != null) { return data; }
                return null;
            }
            catch
            {
                return null;
            }
        }

        //funcion para el proceso automatico
        public CyviZa.Remote_Sensor_Room.Remote_Data runRoom()
        {
            try
            {
                CyviZa.Remote_Sensor_Room.Remote_Data data = null;
                data = new CyviZa.Remote_Sensor_Room.Remote_Data(); //inicializo la estructura

                using (CyviZa.Remote_Sensor_Room.clsRemoteSensorRoom API = new CyviZa.Remote_Sensor_Room.clsRemoteSensorRoom())
                { data = API.getDo(Environment.clsEnvironment.Id, Environment.clsEnvironment.Pin, Id_Home, Id_Room, Convert.ToString(clsOperations.OP_TEMP)); }

                if (data != null) { return data; }
                return null;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Clears the shared instance first, so the next GetTemperatura(Window) builds a new one.
        /// </summary>
        public void Dispose() { instance = null; GC.SuppressFinalize(this); base.Dispose(); }
    }
}
