using CyviZa.Remote_Sensor_Home;
using CyviZa.Remote_Sensor_Room;
using Core.Controls;
using Core.Environment;
using Core.Errors;
using Core.Operations;
using Core.Services.Types;
using Modelo.Request;
using Modelo.Ventanas;
using System;
using static Core.Controls.Informer;
using static Core.Environment.clsEnvironment;

namespace Core.Services
{
    /// <summary>
    /// Reads the open state of windows. State and the public fields mirror the last run(), with 777
    /// meaning no reading.
    /// </summary>
    public class Apertura : Informer, IDisposable
    {
        static Apertura instance;

        RequestTable RTable;

        int Code = clsOperations.OP_APERTURA;
        int Type = clsTypes.TYPE_SENSOR;
        String Windows = null;

        public Boolean Ack = false;
        public int Error_Code = 0;
        public String Error_Message = null;
        public String Date = null;
        public int State = 777;

        public Apertura(VentanaTable Window) : base(Window) { }
        /// <summary>
        /// Home-level and room-level constructors serve runHome and runRoom, which call the remote
        /// service directly rather than handleRequest.
        /// </summary>
        public Apertura(int id_home) { Id_Home = id_home; }
        public Apertura(int id_home, int id_room) { Id_Home = id_home; Id_Room = id_room; }
        public Apertura(String windows) { Windows = windows; }
        public static Apertura GetApertura() { return instance; }
        public static Apertura GetApertura(VentanaTable Window)
        {
            if (instance == null)
            {
                instance = new Apertura(Window);
                return instance;
            }
            else
            {
                instance.Window = Window;
                return instance;
            }
        }
        /// <summary>
        /// Función para obtener el estado de apertura de la ventana.
        /// También retorna el valor de apertura por medio de la función.
        /// 
        /// Values:
        /// 0 = CLOSE
        /// 1 = OPEN
        /// 777 = Without read
        /// </summary>
        public int run()
        {
            try
            {
                // Always sends a non-local request.
                RTable = handleRequest(false, Code);

                if (RTable == null)
                {
                    Ack = false;
                    Error_Code = 0;
                    Error_Message = clsErrorCode.getErrorMessage(750);
                    Date = DateTime.Now.ToString();
                    State = 777;

                    return 777;
                }

                // Date is set before the Ack check, so it is filled on refused replies too.
                Date = RTable.Date + RTable.Time;
                
                if (!RTable.Ack)
                {
                    Ack = false;
                    Error_Code = RTable.Error_Code;
                    Error_Message = RTable.Error_Message;
                    State = 777;

                    return 777;
                }

                Ack = true;
                Error_Code = 0;
                Error_Message = null;
                State = Convert.ToInt32(RTable.Value);

                return Convert.ToInt32(RTable.Value);

            }
            catch
            {
                // Ack is not reset here, so after an exception it keeps the value from the
                // previous run.
                Error_Code = 0;
                Error_Message = clsErrorCode.getErrorMessage(750);
                Date = DateTime.Now.ToString();
                State = 777;

                return 777;
            }

        }

        public CyviZa.Remote_Sensor_Home.Remote_Data runHome()
        {
            try
            {
                CyviZa.Remote_Sensor_Home.Remote_Data RT = null;

                RT = new CyviZa.Remote_Sensor_Home.Remote_Data();

                using (clsRemoteSensorHome Home = new clsRemoteSensorHome())
                {
                    RT = Home.getDo(Id, Pin, Id_Home, Convert.ToString(clsOperations.OP_APERTURA));
                }

                if (RT != null)
                {
                    return RT;
                }
                else
                {
                    return null;
                }
            }
            catch
            {
                return null;
            }

        }
        public CyviZa.Remote_Sensor_Room.Remote_Data runRoom()
        {
            try
            {
                CyviZa.Remote_Sensor_Room.Remote_Data RT = null;

                RT = new CyviZa.Remote_Sensor_Room.Remote_Data();

                using (clsRemoteSensorRoom Room = new clsRemoteSensorRoom())
                {
                    RT = Room.getDo(Id, Pin, Id_Home, Id_Room, Convert.ToString(clsOperations.OP_APERTURA));
                }

                if (RT != null)
                {
                    return RT;
                }
                else
                {
                    return null;
                }
            }
            catch
            {
                return null;
            }
        }

        public void Dispose()
        {
            instance = null;
            GC.SuppressFinalize(this);
            // Clears the shared instance before disposing the base.
            base.Dispose();
        }

    }
}
