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
    /// Reads the CO2 level through Informer and keeps the result, error and timestamp of the last
    /// read in its public fields.
    /// </summary>
    public class Co2 : Informer, IDisposable
    {
        /// <summary>
        /// One instance is shared across the process. GetCo2(Window) creates it, and Dispose clears
        /// it.
        /// </summary>
        private static Co2 instance;
        private RequestTable RTable;
        private int Code = clsOperations.OP_CO2;
        private int Type = clsTypes.TYPE_SENSOR;
        private bool Local = false;
        private string Windows = null;
        public bool Ack = false;
        public int Error_Code = 0;
        public string Error_Message = null;
        public string Date = null;
        /// <summary>
        /// 777 is the value used on every failure path, so callers have to treat 777 as "no
        /// reading" and not as a real level.
        /// </summary>
        public Double Ppm = 777;

        public Co2(VentanaTable Window) : base(Window) { }
        public Co2(int id_home) { Id_Home = id_home; }

        public Co2(int id_home, int id_room) 
        {
            Id_Home = id_home;
            Id_Room = id_room;
        }

        public Co2(string windows) { Windows = windows;  }

        //getter
        public static Co2 GetCo2()
        {
            if (instance == null) { return null; }
            return instance;
        }

        //setter
        public static Co2 GetCo2(VentanaTable Window)
        {
            if (instance == null)
            {
                instance = new Co2(Window);
                return instance;
            }

            instance.Window = Window;
            return instance;
        }

        /// <summary>
        /// Never throws. Ack tells a valid reading (true) from a failure (false), and on failure
        /// the return value is always 777.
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
                    Ppm = 777;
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
                    Ppm = 777;
                    return 777;
                }

                Ack = true;
                Error_Code = 0;
                Error_Message = null;
                Ppm = Convert.ToDouble(RTable.Value);
                return Convert.ToDouble(RTable.Value);
            }
            catch
            {
                Ack = false;
                Error_Code = 0;
                Error_Message = clsErrorCode.getErrorMessage(750);
                Date = DateTime.Now.ToString();
                Ppm = 777;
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
                { data = API.getDo(Environment.clsEnvironment.Id, Environment.clsEnvironment.Pin, Id_Home, Convert.ToString(clsOperations.OP_CO2)); }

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
                { data = API.getDo(Environment.clsEnvironment.Id, Environment.clsEnvironment.Pin, Id_Home, Id_Room, Convert.ToString(clsOperations.OP_CO2)); }

                if (data != null) { return data; }
                return null;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Clears the shared instance first, so the next GetCo2(Window) builds a new one.
        /// </summary>
        public void Dispose() { instance = null; GC.SuppressFinalize(this); base.Dispose();}
    }
}
