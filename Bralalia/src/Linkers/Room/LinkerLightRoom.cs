/*
 * Fetches light readings for a room from the remote sensor service, stores each as its window's
 * latest state and collects the values; getDataLightInit instead reads the stored states back for
 * active windows offering service S6. ControlLight_Click wraps the fetch and turns an empty result
 * into null.
 */
using System;
using System.Collections.Generic;

using AndroidX.Fragment.App;
using AndroidX.ViewPager.Widget;

using Bralalia.Services;
using Modelo.Habitaciones;
using Modelo.Servicios;
using Core.Operations;
using Modelo.Schema;
using Modelo.WindowConnection;
using Modelo.BlickState;
using CyviZa.Remote_Sensor_Room;


namespace Bralalia.Linkers.Room
{
    public static class LinkerLightRoom
    {
        #region MetodosPublicos

        /// <summary>
        /// Unlike the CO2 and temperature fetches, this one neither checks whether a window is
        /// active nor takes a lock, so every reading in the reply is stored and added.
        /// </summary>
        public static bool getDataLight(HabitacionTable Room, ref List<double> ListLight)
        {
            try
            {
                using (Core.Services.clsLight _Light = new Core.Services.clsLight(Core.Environment.clsEnvironment.Home, Room.Id_Room))
                {

                    Remote_Data _Result = _Light.runRoom();


                    foreach (Sensor_Data rs in _Result.Sensor_Data)
                    {
                        foreach (Sensors dataSensor in rs.Sensors)
                        {
                            BlickStateTable blickState = new BlickStateTable();
                            blickState.Id_Window = rs.Id_Window;
                            blickState.Op = clsOperations.OP_LIGHT;
                            blickState.Value = dataSensor.Value;
                            blickState.Date = dataSensor.Date;
                            BlickStateDatabase.GetDatabase().setBlickState(blickState);
                            ListLight.Add(dataSensor.Value);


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

        public static List<double> getDataLightInit(HabitacionTable Room)
        {
            try
            {
                double valLight = 0;

                List<double> ListLight = new List<double>();

                foreach (SchemaTable schema in SchemaDatabase.GetDatabase().GetAllByHabitacion(Room.Id_Room))
                {
                    // A throw for one window only skips it; a throw from the room's schema lookup
                    // returns null instead.
                    try
                    {
                        if (ServicioDatabase.GetDatabase().Existe("S6", schema.Id_Window))
                        {
                            if (WindowConnectionDatabase.GetDatabase().Get(schema.Id_Window).Active)
                            {
                                valLight = BlickStateDatabase.GetDatabase().GetValue(schema.Id_Window, clsOperations.OP_LIGHT);

                                // Only 777 is excluded, so zero values are added: stored 0 and 300
                                // give [0, 300].
                                if (valLight != 777)
                                {
                                    ListLight.Add(valLight);
                                }
                            }
                        }
                    }
                    catch
                    {
                        valLight = 0;
                    }

                }
                return ListLight;
            }
            catch
            {
                return null;
            }

        }
        #endregion


        /// <summary>
        /// The bool from getDataLight is ignored; the list is returned when it holds any entries,
        /// including ones the caller put there before, and null when empty or on an exception. A
        /// failed fetch into a list already holding one value still returns that list.
        /// </summary>
        public static List<double> ControlLight_Click(HabitacionTable Room, ref List<double> ListLight)
        {
            try
            {
                getDataLight(Room, ref ListLight);
                if (ListLight.Count != 0)
                {
                    return ListLight;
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


    }
}
