/*
 * Fetches temperature and humidity readings for a room from the remote sensor service, stores each
 * reading of an active window as that window's latest state and appends the values to
 * caller-supplied lists. getDataTemperatureInit instead reads the stored values back for active
 * windows offering service S2, so both lists can be filled without a network call.
 * ControlTemperatura_Click runs both fetches and succeeds when either list ends up non-empty.
 */
using System;
using System.Collections.Generic;

using AndroidX.Fragment.App;
using AndroidX.ViewPager.Widget;

using Bralalia.Services;
using Modelo.Habitaciones;
using System.Threading;
using Modelo.Servicios;
using Core.Operations;
using Modelo.Schema;
using Modelo.WindowConnection;
using Modelo.BlickState;
using System.Timers;
using CyviZa.Remote_Sensor_Room;

namespace Bralalia.Linkers.Room
{
    public static class LinkerTemperaturaRoom
    {
        private static object Lock = new object();

        #region MetodosPublicos

        /// <summary>
        /// Appends to the caller's list; a null reply or a throw returns false, keeping any values
        /// already added. Readings from inactive windows are neither stored nor added.
        /// </summary>
        public static bool getDataTemperature(HabitacionTable Room, ref List<double> Temperatures)
        {
            try
            {

                using (Core.Services.Temperatura _Temperatura = new Core.Services.Temperatura(Core.Environment.clsEnvironment.Home, Room.Id_Room))
                {

                    Remote_Data _Result = _Temperatura.runRoom();

                    foreach (Sensor_Data rs in _Result.Sensor_Data)
                    {
                        foreach (Sensors dataSensor in rs.Sensors)
                        {
                            if (WindowConnectionDatabase.GetDatabase().Get(rs.Id_Window).Active)
                            {
                                BlickStateTable blickState = new BlickStateTable();
                                blickState.Id_Window = rs.Id_Window;
                                blickState.Op = clsOperations.OP_TEMP;
                                blickState.Value = dataSensor.Value;
                                blickState.Date = dataSensor.Date;
                                BlickStateDatabase.GetDatabase().setBlickState(blickState);
                                Temperatures.Add(dataSensor.Value);

                            }
                        }
                    }
                }
                return true;

            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Same as getDataTemperature with the humidity service; the two fetches are independent,
        /// so one can fail while the other fills its list.
        /// </summary>
        public static bool getDataHumedad(HabitacionTable Room, ref List<double> Humedities)
        {
            try
            {
                using (Core.Services.Humedad _Humedad = new Core.Services.Humedad(Core.Environment.clsEnvironment.Home, Room.Id_Room))
                {

                    Remote_Data _Result = _Humedad.runRoom();

                    foreach (Sensor_Data rs in _Result.Sensor_Data)
                    {
                        foreach (Sensors dataSensor in rs.Sensors)
                        {
                            if (WindowConnectionDatabase.GetDatabase().Get(rs.Id_Window).Active)
                            {
                                BlickStateTable blickState = new BlickStateTable();
                                blickState.Id_Window = rs.Id_Window;
                                blickState.Op = clsOperations.OP_HUMEDAD;
                                blickState.Value = dataSensor.Value;
                                blickState.Date = dataSensor.Date;
                                BlickStateDatabase.GetDatabase().setBlickState(blickState);
                                Humedities.Add(dataSensor.Value);

                            }
                        }

                    }
                }
                return true;

            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Fills both lists from the same windows in one pass and returns true even when nothing
        /// was added; only a throw from the room's schema lookup returns false.
        /// </summary>
        public static bool getDataTemperatureInit(HabitacionTable Room, ref List<double> Temperatures, ref List<double> Humedities)
        {
            try
            {
                double valTemp = 0;
                double valHum = 0;

                foreach (SchemaTable schema in SchemaDatabase.GetDatabase().GetAllByHabitacion(Room.Id_Room))
                {
                    try
                    {
                        if (ServicioDatabase.GetDatabase().Existe("S2", schema.Id_Window))
                        {
                            if (WindowConnectionDatabase.GetDatabase().Get(schema.Id_Window).Active)
                            {
                                valTemp = BlickStateDatabase.GetDatabase().GetValue(schema.Id_Window, clsOperations.OP_TEMP);

                                valHum = BlickStateDatabase.GetDatabase().GetValue(schema.Id_Window, clsOperations.OP_HUMEDAD);

                                // Temperature and humidity are filtered separately and only values
                                // above zero are kept: stored 21.5 and 0 add 21.5 to Temperatures
                                // and nothing to Humedities.
                                if (valTemp > 0)
                                {
                                    Temperatures.Add(valTemp);
                                }
                                if (valHum > 0)
                                {
                                    Humedities.Add(valHum);
                                }
                            }
                        }
                    }
                    catch
                    {
                        // A throw for one window skips whatever of its values was not yet added;
                        // resetting the locals has no effect on the lists.
                        valTemp = 0;
                        valHum = 0;
                    }

                }
                return true;
            }
            catch
            {

                return false;
            }

        }
        #endregion


        public static bool ControlTemperatura_Click(HabitacionTable Room, ref List<double> Temperatures, ref List<double> Humedities)
        {
            try
            {

                // Both return values are ignored; success is judged from the lists only.
                getDataTemperature(Room, ref Temperatures);
                getDataHumedad(Room, ref Humedities);


                // The counts include entries the caller put in before the call, so a caller
                // passing non-empty lists gets true even if both fetches fail.
                if (Temperatures.Count != 0 || Humedities.Count != 0)
                {
                    return true;
                }
                else
                {
                    return false;
                }


            }
            catch
            {

                return false;
            }
        }
    }
}
