using Core.Linkers.UpdateSensor.Home;
using Core.Operations;
using Modelo.Servicios;
using System;
using System.Collections.Generic;
using System.Text;
using static Core.Environment.clsEnvironment;

namespace Core.Services
{
    /// <summary>
    /// Refreshes home-wide sensor data at most about every 5 minutes, except on the first call or
    /// when Exit asks for an immediate refresh.
    /// </summary>
    public class UpdateSensorHome : IDisposable
    {
        static DateTime Last_Update = DateTime.Now;
        public static bool First = true;

        StringBuilder Services = new StringBuilder();

        /// <summary>
        /// The first call always returns true but leaves Last_Update at class load time, so the
        /// timer counts from then, not from this refresh.
        /// </summary>
        static bool is_Update()
        {
            try
            {
                if (!First)
                {
                    if (Exit)
                    {
                        Exit = false;
                        return true;
                    }

                    TimeSpan Result = DateTime.Now.Subtract(Last_Update);

                    if (Result.TotalMinutes > 5)
                    {
                        Last_Update = DateTime.Now;
                        return true;
                    }

                    return false;
                }
                First = false;
                return true;
            }
            catch
            {
                return false;
            }
        }
        
        /// <summary>
        /// Builds a comma-separated list of operation codes from the home's services, for example
        /// "S2" gives temperature and humidity codes. Returns false when no refresh is due.
        /// </summary>
        public bool update(int Id_Home)
        {
            if (is_Update())
            {
                Servicios.Globals.clsServicios Servicios = new Servicios.Globals.clsServicios();

                try
                {
                    Services.Clear();

                    List<ServicioTable> ListServices = ServicioDatabase.GetDatabase().getServiceFragmentHome(Id_Home);

                    foreach (ServicioTable ST in ListServices)
                    {
                        if (ST.Id_Service == "S1")
                        {
                            Services.Append(Convert.ToString(clsOperations.OP_APERTURA));
                            Services.Append(",");
                        }
                        else if (ST.Id_Service == "S2")
                        {
                            Services.Append(Convert.ToString(clsOperations.OP_TEMP));
                            Services.Append(",");

                            Services.Append(Convert.ToString(clsOperations.OP_HUMEDAD));
                            Services.Append(",");
                        }
                        else if (ST.Id_Service == "S3")
                        {
                            Services.Append(Convert.ToString(clsOperations.OP_POSITION_BLIND));
                            Services.Append(",");
                        }
                        else if (ST.Id_Service == "S6")
                        {
                            Services.Append(Convert.ToString(clsOperations.OP_LIGHT));
                            Services.Append(",");
                        }
                        else if (ST.Id_Service == "S7")
                        {
                            Services.Append(Convert.ToString(clsOperations.OP_CO2));
                            Services.Append(",");

                            Services.Append(Convert.ToString(clsOperations.OP_VOC));
                            Services.Append(",");
                        }
                    }

                    // Drops the trailing comma. With no matching services the builder is empty,
                    // Remove throws and the catch returns false.
                    Services.Remove(Services.Length - 1, 1);

                    if (Services.Length > 0)
                    {
                        return LinkerUpdateSensorHome.updateDo(Services);
                    }

                }
                catch
                {
                    Servicios = null;
                    return false;
                }

            }

            return false;
        }

        public void Dispose()
        {
            GC.SuppressFinalize(this);
        }
    }
}
