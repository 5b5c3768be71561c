/*
 * Produces the rows the room view shows for a room's windows, each a TestChildRoom holding a name
 * and an opening value in Estado. setChildData first runs setChildDataDo. That method asks the
 * Apertura service for the room's sensor data under a shared lock and writes each active window's
 * reading to BlickStateDatabase under OP_APERTURA. setChildData then returns the list that init
 * builds from the schema, service, connection and BlickState stores. A row that cannot show a
 * window uses the "no associated windows" string with Estado 777, and a failure becomes such a row
 * instead of an exception.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using CyviZa.Remote_Sensor_Room;
using Bralalia.Comunicaciones;
using Bralalia.Services.Room.Test.Utils;
using Core;
using Core.Environment;
using Modelo.Habitaciones;
using Modelo.Schema;
using Modelo.Servicios;
using Modelo.Ventanas;
using Modelo.WindowConnection;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Bralalia.Linkers.Room
{
    /// <summary>
    /// Builds the per-room list of window openings for the room view. 777 as Estado marks a
    /// placeholder row with the "no associated windows" text.
    /// </summary>
    public static class LinkerAperturaRoom
    {
        /// <summary>
        /// The lock object is static, so it is shared by every call whatever room is passed in.
        /// </summary>
        private static object Lock = new object();
        public static List<TestChildRoom> lista_ventanas_por_habitacion = new List<TestChildRoom>();


        /// <summary>
        /// Runs the live refresh, which stores each reading, and then returns the list rebuilt from
        /// storage by init. The locally built List_Windows and its placeholder are discarded.
        /// </summary>
        public static List<TestChildRoom> setChildData(Modelo.Habitaciones.HabitacionTable Room)
        {
            try
            {
                List<TestChildRoom> List_Windows = new List<TestChildRoom>();
                setChildDataDo(Room, ref List_Windows);

                if (List_Windows.Count == 0)
                {
                    List_Windows.Add(new TestChildRoom() { Nombre = Xamarin.Essentials.Platform.CurrentActivity.Resources.GetString(Resource.String.habitacion_sin_ventanas_asociadas), Estado = 777 });
                }
                return init(Room);
            }
            catch
            {

                // Reached only when an exception escapes the steps above, and the result is then a
                // one-row list holding the placeholder.
                return new List<TestChildRoom> { new TestChildRoom() { Nombre = Xamarin.Essentials.Platform.CurrentActivity.Resources.GetString(Resource.String.habitacion_sin_ventanas_asociadas), Estado = 777 } };

            }
        }

        /// <summary>
        /// Appends one row per sensor of each window in the Apertura result, and a window whose
        /// Sensors is null adds nothing. If anything throws, the rows already appended stay and one
        /// placeholder is added after them.
        /// </summary>
        public static void setChildDataDo(Modelo.Habitaciones.HabitacionTable Room, ref List<TestChildRoom> List_Windows)
        {
            try
            {
                int Opening = 777;
                // The lock serialises refreshes of the room so stored readings are not
                // interleaved.
                lock (Lock)
                {
                    using (Core.Services.Apertura Apertura = new Core.Services.Apertura(clsEnvironment.Home, Room.Id_Room))
                    {
                        foreach (var Window in Apertura.runRoom().Sensor_Data)
                        {
                            if (Window.Sensors != null)
                            {
                                foreach (var Sensor in Window.Sensors)
                                {
                                    // Inactive connections are not stored and are added as
                                    // placeholders, one per sensor.
                                    if (WindowConnectionDatabase.GetDatabase().Get(Window.Id_Window).Active)
                                    {
                                        //Guardo el estado de la apertura
                                        Modelo.BlickState.BlickStateTable BlickStateTable = new Modelo.BlickState.BlickStateTable();
                                        BlickStateTable.Id_Window = Window.Id_Window;
                                        BlickStateTable.Op = Core.Operations.clsOperations.OP_APERTURA;
                                        BlickStateTable.Value = Sensor.Value;
                                        BlickStateTable.Date = Sensor.Date;
                                        // The reading is stored before the row is added, so it
                                        // stays saved even if the name lookup that follows throws.
                                        Modelo.BlickState.BlickStateDatabase.GetDatabase().setBlickState(BlickStateTable);

                                        // Convert.ToInt32 rounds the sensor value, for example
                                        // 49.5 becomes 50 under banker's rounding and 50.5 also
                                        // becomes 50.
                                        Opening = Convert.ToInt32(Sensor.Value);
                                        // A window with several sensors appears once per sensor,
                                        // every time with the same name and each time with that
                                        // sensor's rounded value.
                                        List_Windows.Add(new TestChildRoom() { Nombre = VentanaDatabase.GetDatabase().Get(Window.Id_Window).Name, Estado = Opening });

                                    }
                                    else
                                    {
                                        List_Windows.Add(new TestChildRoom() { Nombre = Xamarin.Essentials.Platform.CurrentActivity.Resources.GetString(Resource.String.habitacion_sin_ventanas_asociadas), Estado = 777 });
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch
            {
                List_Windows.Add(new TestChildRoom() { Nombre = Xamarin.Essentials.Platform.CurrentActivity.Resources.GetString(Resource.String.habitacion_sin_ventanas_asociadas), Estado = 777 });
            }
        }


        /// <summary>
        /// Lists only windows that have service "S1", using the last stored opening. A stored value
        /// that cannot be read shows as 777.
        /// </summary>
        public static List<TestChildRoom> init(HabitacionTable Room)
        {
            List<TestChildRoom> List_Windows = new List<TestChildRoom>();
            int Opening = 0;
            try
            {
                // Windows come from the schema rows matching the room, clsEnvironment.Home and
                // clsEnvironment.Id. ToList snapshots them before the per-window lookups run.
                foreach (var item in SchemaDatabase.GetDatabase().GetAllByHabitacion(Room.Id_Room, clsEnvironment.Home, clsEnvironment.Id).ToList())
                {
                    // Reset for each window so that a value from the previous window does not
                    // carry into this one.
                    Opening = 0;
                    if (ServicioDatabase.GetDatabase().Existe("S1", item.Id_Window))
                    {
                        try
                        {
                            // A failure in the read or in the conversion affects only this window.
                            // Its Estado becomes 777 and the loop goes on to the next window.
                            Opening = Convert.ToInt32(Modelo.BlickState.BlickStateDatabase.GetDatabase().GetValue(item.Id_Window, Core.Operations.clsOperations.OP_APERTURA));
                        }
                        catch
                        {
                            Opening = 777;
                        }

                        // The connection check comes after the stored value is read, so an
                        // inactive window shows the placeholder whatever value is stored for it.
                        if (WindowConnectionDatabase.GetDatabase().Get(item.Id_Window).Active)
                        {
                            List_Windows.Add(new TestChildRoom() { Nombre = VentanaDatabase.GetDatabase().Get(item.Id_Window).Name, Estado = Opening });
                        }
                        else
                        {
                            List_Windows.Add(new TestChildRoom() { Nombre = Xamarin.Essentials.Platform.CurrentActivity.Resources.GetString(Resource.String.habitacion_sin_ventanas_asociadas), Estado = 777 });
                        }

                    }
                }

                // An empty result still returns one placeholder row, so the list is never empty.
                if (List_Windows.Count == 0)
                {
                    List_Windows.Add(new TestChildRoom() { Nombre = Xamarin.Essentials.Platform.CurrentActivity.Resources.GetString(Resource.String.habitacion_sin_ventanas_asociadas), Estado = 777 });
                }

                return List_Windows;
            }
            catch
            {
                // The rows built before the exception are kept and one placeholder is appended.
                // For example, two windows listed and then a failure gives three rows.
                List_Windows.Add(new TestChildRoom() { Nombre = Xamarin.Essentials.Platform.CurrentActivity.Resources.GetString(Resource.String.habitacion_sin_ventanas_asociadas), Estado = 777 });
                return List_Windows;
            }
        }

        /// <summary>
        /// Empties the shared static list. The Count check only avoids calling Clear on a list that
        /// is already empty.
        /// </summary>
        public static void Clear()
        {
            if (lista_ventanas_por_habitacion.Count > 0)
            {
                lista_ventanas_por_habitacion.Clear();
            }
        }
    }
}
