/*
 * Fetches CO2 and VOC readings for a room from the remote sensor service, records each reading of
 * an active window as that window's latest state in the local store, and collects the values into
 * caller-supplied lists. The Init methods skip the network and read those stored states back, so
 * values can be shown before a fresh fetch. ControlCo2_Click runs both fetches in turn and reports
 * whether either worked.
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
    public static class LinkerCo2Room
    {
        /// <summary>
        /// Both remote fetches take this lock, so a CO2 fetch and a VOC fetch never run at the same
        /// time; the Init methods read the store without it.
        /// </summary>
        private static object Lock = new object();

        #region MetodosPublicos

        /// <summary>
        /// The list is appended to, not replaced, so values already in it stay; a null reply or a
        /// throw partway through returns false but keeps whatever was added before the failure.
        /// </summary>
        public static bool getDataCo2(HabitacionTable Room, ref List<double> ListCo2)
        {
            try
            {
                lock (Lock)
                {
                    using (Core.Services.Co2 _Co2 = new Core.Services.Co2(Core.Environment.clsEnvironment.Home, Room.Id_Room))
                    {

                        Remote_Data _Result = _Co2.runRoom();

                        foreach (Sensor_Data rs in _Result.Sensor_Data)
                        {
                            foreach (Sensors dataSensor in rs.Sensors)
                            {
                                // Readings from inactive windows are dropped entirely: neither
                                // stored nor added to the list.
                                if (WindowConnectionDatabase.GetDatabase().Get(rs.Id_Window).Active)
                                {
                                    BlickStateTable blickState = new BlickStateTable();
                                    blickState.Id_Window = rs.Id_Window;
                                    blickState.Op = clsOperations.OP_CO2;
                                    blickState.Value = dataSensor.Value;
                                    blickState.Date = dataSensor.Date;
                                    BlickStateDatabase.GetDatabase().setBlickState(blickState);
                                    ListCo2.Add(dataSensor.Value);

                                }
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
        /// Same flow as getDataCo2 with the VOC service, and it shares the same lock.
        /// </summary>
        public static bool getDataVoc(HabitacionTable Room, ref List<double> ListVoc)
        {
            try
            {
                lock (Lock)
                {
                    using (Core.Services.Voc _Voc = new Core.Services.Voc(Core.Environment.clsEnvironment.Home, Room.Id_Room))
                    {

                        Remote_Data _Result = _Voc.runRoom();

                        foreach (Sensor_Data rs in _Result.Sensor_Data)
                        {
                            foreach (Sensors dataSensor in rs.Sensors)
                            {
                                if (WindowConnectionDatabase.GetDatabase().Get(rs.Id_Window).Active)
                                {
                                    BlickStateTable blickState = new BlickStateTable();
                                    blickState.Id_Window = rs.Id_Window;
                                    blickState.Op = clsOperations.OP_VOC;
                                    blickState.Value = dataSensor.Value;
                                    blickState.Date = dataSensor.Date;
                                    BlickStateDatabase.GetDatabase().setBlickState(blickState);
                                    ListVoc.Add(dataSensor.Value);

                                }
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
        /// Returns a fresh list built from stored values of active windows in the room that have
        /// service S7, or null if the room's schema lookup itself throws.
        /// </summary>
        public static List<double> getDataCo2Init(HabitacionTable Room)
        {
            try
            {
                double valCo2 = 0;

                List<double> ListCo2 = new List<double>();

                foreach (SchemaTable schema in SchemaDatabase.GetDatabase().GetAllByHabitacion(Room.Id_Room))
                {
                    // A failure for one window only skips that window; resetting valCo2 has no
                    // effect on what is returned.
                    try
                    {
                        if (ServicioDatabase.GetDatabase().Existe("S7", schema.Id_Window))
                        {
                            if (WindowConnectionDatabase.GetDatabase().Get(schema.Id_Window).Active)
                            {
                                valCo2 = BlickStateDatabase.GetDatabase().GetValue(schema.Id_Window, clsOperations.OP_CO2);

                                // Zero, negative and 777 values are skipped: for stored values 0,
                                // 450 and 777 only 450 is added.
                                if (valCo2 > 0 && valCo2 != 777)
                                {
                                    ListCo2.Add(valCo2);

                                }
                            }
                        }
                    }
                    catch
                    {
                        valCo2 = 0;
                    }
                }
                return ListCo2;

            }
            catch
            {
                return null;
            }

        }

        public static List<double> getDataVocInit(HabitacionTable Room)
        {
            try
            {

                double valVoc = 0;

                List<double> ListVoc = new List<double>();

                foreach (SchemaTable schema in SchemaDatabase.GetDatabase().GetAllByHabitacion(Room.Id_Room))
                {
                    try
                    {
                        if (ServicioDatabase.GetDatabase().Existe("S7", schema.Id_Window))
                        {
                            if (WindowConnectionDatabase.GetDatabase().Get(schema.Id_Window).Active)
                            {
                                valVoc = BlickStateDatabase.GetDatabase().GetValue(schema.Id_Window, clsOperations.OP_VOC);

                                // Unlike the CO2 check, only 777 is skipped here, so zero and
                                // negative VOC values are kept: stored 0, 120 and 777 yield [0,
                                // 120].
                                if (valVoc != 777)
                                {
                                    ListVoc.Add(valVoc);
                                }
                            }
                        }
                    }
                    catch
                    {
                        valVoc = 0;
                    }

                }
                return ListVoc;
            }
            catch
            {
                return null;
            }

        }

        #endregion

        /// <summary>
        /// Returns true when getDataCo2 or getDataVoc succeeded; callers inspect each list.
        /// </summary>
        public static bool ControlCo2_Click(HabitacionTable Room, ref List<double> ListCo2, ref List<double> ListVoc)
        {
            try
            {
                // The two calls are separate statements, so the VOC fetch still runs when the CO2
                // fetch fails; with CO2 failing and VOC succeeding the result is true.
                bool co2Ok = getDataCo2(Room, ref ListCo2);
                bool vocOk = getDataVoc(Room, ref ListVoc);

                return co2Ok || vocOk;

            }
            catch
            {

                return false;
            }
        }




    }
}
