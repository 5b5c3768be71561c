/*
 * Drives a blind window: ImgBlind_Click reads its current position, the control clicks send up,
 * stop and down commands, and init and defaultValue prepare the shared state before use. Position,
 * Date and Error_Message are static results that the caller reads after each call. Static_Position
 * remembers the last position written to the local state table, so only changes are stored. Reads
 * are serialized by a lock, and command clicks may first probe the window on its local port.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.Widget;
using AndroidX.Fragment.App;
using Bralalia.Comunicaciones;
using Bralalia.Services;
using Core;
using Core.Connection.Ping.Free;
using Core.Environment;
using Core.Errors;
using Core.Operations;
using Modelo.Servicios;
using Modelo.Ventanas;
using Modelo.WindowConnection;
using Newtonsoft.Json;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Bralalia.Linkers.Window
{
    public static class LinkerPersianaWindow
    {
        /// <summary>
        /// Guards reading and saving the position in ImgBlind_Click, so that concurrent reads do
        /// not interleave their updates of the shared fields.
        /// </summary>
        private static object Lock = new object();
        /// <summary>
        /// Holds the last position saved. A read that has no usable position also reports 777, so
        /// starting at this value makes the first real reading differ and be stored.
        /// </summary>
        public static int Static_Position = 777;
        private static int Intents = 0;
        private static IDictionary<String, bool> Connections = new Dictionary<String, bool>();
        public static int Position = 0;
        public static String Date = null;
        public static string Error_Message = null;

        public static bool ImgBlind_Click(VentanaTable Window,bool inBackGround)
        {
            try
            {
                // The result fields are cleared before taking the lock, so a caller sees no
                // leftover position, date or message from a previous call.
                Position = 0;
                Date = null;
                Error_Message = null;
                lock (Lock)
                {    
                    // In the foreground, a new StateBlind is created and disposed on each call. In
                    // the background, the instance returned by GetStateBlind is used, and Date is
                    // read through the parameterless GetStateBlind.
                    if (!inBackGround)
                    {
                        using (Core.Services.StateBlind Service = new Core.Services.StateBlind(Window))
                        {
                            Position = Service.run();
                            Date = Service.Date;
                        }
                    }
                    else
                    {
                        Position = Core.Services.StateBlind.GetStateBlind(Window).run();
                        Date = Core.Services.StateBlind.GetStateBlind().Date;
                    }

                    // A run result of 777 returns false without touching Static_Position or the
                    // table, and Position keeps 777.
                    if (Position == 777)
                    {
                        return false;
                    }
                    
                    // Example: after init, Static_Position is 777, so a reading of 40 differs and
                    // 40 is saved with its date. A following reading of 40 saves nothing.
                    if (Static_Position != Position)
                    {
                        Static_Position = Position;

                        //Guardo el estado de la persiana
                        Modelo.BlickState.BlickStateTable BlickStateTable = new Modelo.BlickState.BlickStateTable();
                        BlickStateTable.Id_Window = Window.Id_Window;
                        BlickStateTable.Op = clsOperations.OP_POSITION_BLIND;
                        BlickStateTable.Value = Position;
                        BlickStateTable.Date = Date;
                        Modelo.BlickState.BlickStateDatabase.GetDatabase().setBlickState(BlickStateTable);
                    }

                
                    return true;
                }
            }
            catch
            {
                // Any exception also resets Position to 0.
                Error_Message = clsErrorCode.getErrorMessage(750);
                Position = 0;
                return false;
            }
        }

        /// <summary>
        /// Loads the stored position for the window into Position and into the environment's
        /// C_Blind, and resets Static_Position to 777 so the next reading is saved. If the value
        /// cannot be read or converted, both become 0 and false is returned.
        /// </summary>
        public static bool init(VentanaTable Window)
        {
            try
            {
                Static_Position = 777;
                Position = Convert.ToInt32(Modelo.BlickState.BlickStateDatabase.GetDatabase().GetValue(Window.Id_Window, clsOperations.OP_POSITION_BLIND));
                Core.Environment.clsEnvironment.C_Blind = Position;
                return true;
            }
            catch
            {
                Position = 0;
                Core.Environment.clsEnvironment.C_Blind = 0;
                return false;
            }
        }

        /// <summary>
        /// Resets the shared state without reading any stored value. The catch repeats the same
        /// assignments.
        /// </summary>
        public static bool defaultValue()
        {
            try
            {
                Static_Position = 777;
                Position = 0;
                Core.Environment.clsEnvironment.C_Blind = 0;
                return true;
            }
            catch
            {
                Static_Position = 777;
                Position = 0;
                Core.Environment.clsEnvironment.C_Blind = 0;
                return false;
            }
        }

        public static bool ControlUp_Click(VentanaTable Window, bool Remote)
        {
            try
            {
                Error_Message = null;
                // fail being true means the command is sent. It becomes false only for a remote
                // command to a window whose connection record is not local and whose local port
                // does not answer the ping. In that case false is returned and Error_Message stays
                // null.
                bool fail = true;
                if (Remote)
                {
                    if (!Modelo.WindowConnection.WindowConnectionDatabase.GetDatabase().Get(Window.Id_Window).Local)
                    {
                        fail = localTest(Window.Ip);
                    }
                }

                if (fail)
                {
                    // The room id comes from the first schema row of the window, and the Remote
                    // flag is handed to the service. A failed run turns the service's Error_Code
                    // into the message.
                    using (Core.Services.Subir Subir = new Core.Services.Subir(Core.Environment.clsEnvironment.Home, Modelo.Schema.SchemaDatabase.GetDatabase().Get(Window.Id_Window).ElementAt(0).Id_Room, Window, Remote))
                    {
                        if (Subir.run())
                        {
                            return true;
                        }
                        else
                        {
                            Error_Message = Core.Errors.clsErrorCode.getMessage(Subir.Error_Code);
                            return false;
                        }
                    }
                }
                else
                {
                    return false;
                }
            }
            catch
            {
                Error_Message = clsErrorCode.getErrorMessage(750);
                return false;
            }
        }

        /// <summary>
        /// Same flow as ControlUp_Click, sending a stop command through Core.Services.Stop.
        /// </summary>
        public static bool ControlStop_Click(VentanaTable Window, bool Remote)
        {
            try
            {
                Error_Message = null;
                bool fail = true;
                if (Remote)
                {
                    if (!Modelo.WindowConnection.WindowConnectionDatabase.GetDatabase().Get(Window.Id_Window).Local)
                    {
                        fail = localTest(Window.Ip);
                    }
                }

                if (fail)
                {
                    using (Core.Services.Stop Stop = new Core.Services.Stop(Core.Environment.clsEnvironment.Home, Modelo.Schema.SchemaDatabase.GetDatabase().Get(Window.Id_Window).ElementAt(0).Id_Room, Window, Remote))
                    {

                        if (Stop.run())
                        {
                            return true;
                        }
                        else
                        {
                            Error_Message = Core.Errors.clsErrorCode.getMessage(Stop.Error_Code);
                            return false;
                        }
                    }
                }
                else
                {
                    return false;
                }
            }
            catch
            {
                Error_Message = clsErrorCode.getErrorMessage(750);
                return false;
            }
        }

        /// <summary>
        /// Same flow as ControlUp_Click, sending a down command through Core.Services.Bajar.
        /// </summary>
        public static bool ControlDown_Click(VentanaTable Window, bool Remote)
        {
            try
            {
                Error_Message = null;
                bool fail = true;
                if (Remote)
                {
                    if (!Modelo.WindowConnection.WindowConnectionDatabase.GetDatabase().Get(Window.Id_Window).Local)
                    {
                        fail = localTest(Window.Ip);
                    }
                }

                if (fail)
                {
                    using (Core.Services.Bajar Bajar = new Core.Services.Bajar(Core.Environment.clsEnvironment.Home, Modelo.Schema.SchemaDatabase.GetDatabase().Get(Window.Id_Window).ElementAt(0).Id_Room, Window, Remote))
                    {
                        if (Bajar.run())
                        {
                            return true;
                        }
                        else
                        {
                            Error_Message = Core.Errors.clsErrorCode.getMessage(Bajar.Error_Code);
                            return false;
                        }
                    }
                }
                else
                {
                    return false;
                }
            }
            catch
            {
                Error_Message = clsErrorCode.getErrorMessage(750);
                return false;
            }
        }

        /// <summary>
        /// Pings the given IP on the local port and returns the result. The connection is closed
        /// before returning, and any exception counts as no answer.
        /// </summary>
        private static Boolean localTest(string ip)
        {
            try
            {
                using (Core.Connection.Ping.Free.clsConnection Connection = new Core.Connection.Ping.Free.clsConnection())
                {
                    Core.Connection.Ping.Free.Addresing Address = new Core.Connection.Ping.Free.Addresing(ip, Core.Connection.Globals.Ports.LOCAL);
                    var result = Connection.ping(Address);
                    Connection.closeConnection();
                    return result;
                }
            }
            catch
            {
                return false;
            }
        }
    }
}
