/*
 * Builds the list of window opening states shown for one room. setChildDataDo fetches live sensor
 * data for the room and stores each active window's latest reading in the BlickState table. init
 * then builds the display list from the local schema, service, connection and BlickState tables.
 * Every path yields at least one entry: when nothing can be shown, a single placeholder with the
 * SinVentanaSensor text and Estado 777 is returned.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.App;
using Bralalia.Services.Home.Test.Utils;
using Core.Operations;
using Core.Services;
using Modelo.BlickState;
using Modelo.DeviceWifi;
using Modelo.Habitaciones;
using Modelo.Invitation;
using Modelo.Schema;
using Modelo.Servicios;
using Modelo.Viviendas;
using Modelo.Ventanas;
using Modelo.WindowConnection;
using Xamarin.Essentials;
using static Android.Graphics.ColorSpace;

namespace Bralalia.Linkers.Home
{
    public static class LinkerAperturaHome
    {
        /// <summary>
        /// Shared by every caller of setChildData, so only one refresh-and-build runs at a time.
        /// </summary>
        static Object Lock = new Object();
        /// <summary>
        /// Refreshes the room's cached readings first, then returns the list that init builds from
        /// the local tables.
        /// </summary>
        public static List<TestChildHome> setChildData(HabitacionTable room)
        {
            try
            {
                lock (Lock)
                {
                    List<TestChildHome> listRoom = new List<TestChildHome>();
                    List<VentanaTable> windows = new List<VentanaTable>();

                    // This call writes the fresh readings to the BlickState table, which init
                    // reads afterwards, so it must run before init.
                    setChildDataDo(room, ref listRoom);

                    if (listRoom.Count == 0)
                    {
                        listRoom.Add(new TestChildHome
                        {
                            Nombre = Xamarin.Essentials.Platform.CurrentActivity.Resources.GetString(Resource.String.SinVentanaSensor),
                            Estado = 777
                        });
                    }

                    // The returned list is the one built by init, not listRoom.
                    return init(room);
                }
            }
            catch
            {
                // Any exception in the refresh or the build ends with a list holding only the
                // placeholder entry.
                List<TestChildHome> listRoom = new List<TestChildHome>();

                if (listRoom.Count == 0)
                {
                    listRoom.Add(new TestChildHome
                    {
                        Nombre = Xamarin.Essentials.Platform.CurrentActivity.Resources.GetString(Resource.String.SinVentanaSensor),
                        Estado = 777
                    });
                }

                return listRoom;
            }
        }

        /// <summary>
        /// Runs the remote room query. For each window, it either records the first sensor reading
        /// and adds an entry, or adds a placeholder. Entries with a null window id are skipped.
        /// </summary>
        public static void setChildDataDo(HabitacionTable Room, ref List<TestChildHome> ListRoom)
        {
            try
            {
                int state = 0;

                using (Apertura data = new Apertura(Core.Environment.clsEnvironment.Home, Room.Id_Room))
                {
                    // An exception anywhere in this loop stops processing of the remaining windows
                    // and appends a single placeholder.
                    foreach (CyviZa.Remote_Sensor_Room.Sensor_Data Data in data.runRoom().Sensor_Data)
                    {
                        if (Data.Id_Window != null)
                        {
                            // A window needs an active connection and a non-null sensor list to be
                            // stored. Otherwise it gets a placeholder entry.
                            if (WindowConnectionDatabase.GetDatabase().Get(Data.Id_Window).Active && Data.Sensors != null)
                            {
                                if (WindowConnectionDatabase.GetDatabase().Get(Data.Id_Window).Active)
                                {
                                    BlickStateTable blickTable = new BlickStateTable();
                                    blickTable.Id_Window = Data.Id_Window;
                                    // Only the first sensor of each window is used. An empty
                                    // sensor list makes ElementAt(0) throw, which ends in the
                                    // catch.
                                    blickTable.Op = Data.Sensors.ElementAt(0).Op;
                                    blickTable.Value = Data.Sensors.ElementAt(0).Value;
                                    blickTable.Date = Data.Sensors.ElementAt(0).Date;
                                    BlickStateDatabase.GetDatabase().setBlickState(blickTable);

                                    // Convert.ToInt32 rounds a fractional value to the nearest
                                    // integer, with ties going to the even number, so 2.5 becomes
                                    // 2 and 3.5 becomes 4.
                                    state = Convert.ToInt32(Data.Sensors.ElementAt(0).Value);
                                    ListRoom.Add(new TestChildHome { Nombre = VentanaDatabase.GetDatabase().Get(Data.Id_Window).Name, Estado = state });
                                }
                            }
                            else
                            {
                                ListRoom.Add(new TestChildHome { Nombre = Xamarin.Essentials.Platform.CurrentActivity.Resources.GetString(Resource.String.SinVentanaSensor), Estado = 777 });
                            }
                        }
                    }
                }
            }
            catch
            {
                ListRoom.Add(new TestChildHome { Nombre = Xamarin.Essentials.Platform.CurrentActivity.Resources.GetString(Resource.String.SinVentanaSensor), Estado = 777 });
            }
        }


        /// <summary>
        /// Builds the list only from local data: the windows mapped to this room for the current
        /// home and user.
        /// </summary>
        public static List<TestChildHome> init(HabitacionTable room)
        {
            List<TestChildHome> ListRoom = new List<TestChildHome>();
            int state = 0;

            try
            {
                VentanaTable Windows;
                foreach (SchemaTable schema in SchemaDatabase.GetDatabase().GetAllByHabitacion(room.Id_Room, Core.Environment.clsEnvironment.Home, Core.Environment.clsEnvironment.Id).ToList())
                {
                    Windows = VentanaDatabase.GetDatabase().Get(schema.Id_Window);

                    state = 0;
                    // Only windows that have service "S1" get an entry. Other windows are skipped.
                    if (ServicioDatabase.GetDatabase().Existe("S1", Windows.Id_Window))
                    {
                        try
                        {
                            // A missing or unreadable cached opening value gives 777 for this
                            // window instead of aborting the whole list.
                            state = Convert.ToInt32(BlickStateDatabase.GetDatabase().GetValue(Windows.Id_Window, clsOperations.OP_APERTURA));
                        }
                        catch
                        {
                            state = 777;
                        }

                        // A window whose connection is inactive shows the placeholder text instead
                        // of its name, whatever its cached state.
                        if (WindowConnectionDatabase.GetDatabase().Get(schema.Id_Window).Active)
                        {
                            ListRoom.Add(new TestChildHome { Nombre = Windows.Name, Estado = state });
                        }
                        else
                        {
                            ListRoom.Add(new TestChildHome { Nombre = Xamarin.Essentials.Platform.CurrentActivity.Resources.GetString(Resource.String.SinVentanaSensor), Estado = 777 });
                        }
                    }
                }
                // An empty result, for example a room with no "S1" windows, becomes a single
                // placeholder entry.
                if (ListRoom.Count == 0)
                {
                    ListRoom.Add(new TestChildHome
                    {
                        Nombre = Xamarin.Essentials.Platform.CurrentActivity.Resources.GetString(Resource.String.SinVentanaSensor),
                        Estado = 777
                    });
                }

                return ListRoom;
            }
            catch
            {
                // The placeholder is appended after any entries already collected, so a failure
                // partway through keeps the earlier windows.
                ListRoom.Add(new TestChildHome
                {
                    Nombre = Xamarin.Essentials.Platform.CurrentActivity.Resources.GetString(Resource.String.SinVentanaSensor),
                    Estado = 777
                });
                return ListRoom;
            }
        }
    }
}
