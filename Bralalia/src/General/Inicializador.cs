/*
 * Seeds local tables on first run and copies the stored environment settings into clsEnvironment.
 * initDatabase runs InicializarDatabaseDrawer and then initAlarms, and it returns false only when
 * initAlarms throws, because the first step catches everything itself. Each seeding step inserts
 * rows only when its table is empty, so repeated calls add no duplicates.
 */
using System.Linq;
using Core.Environment;
using Modelo.Alarmas;
using Modelo.Globals;
using Modelo.Schema;
using Modelo.ServicesAvailable;
using Modelo.Ventanas;
using Modelo.Wifi;

namespace Bralalia.General
{
    public class Inicializador
    {

        #region "Database Options"

        public static void InicializarDatabaseDrawer()
        {
            try
            {
                //Environment Init

                try
                {
                    // Copies the service flags of the first environment row. An empty result makes
                    // ElementAt throw, and the inner catch ignores it so that service seeding
                    // still runs.
                    var environments = EnvironmentDatabase.GetDatabase().GetAll();
                    if (environments != null)
                    {
                        clsEnvironment.Connection_Service = environments.ElementAt(0).Connection_Service;
                        clsEnvironment.Alarm_Service = environments.ElementAt(0).Alarm_Service;
                        clsEnvironment.Connection_Service_Continue = environments.ElementAt(0).Connection_Service_Continue;
                        clsEnvironment.Alarm_Service_Continue = environments.ElementAt(0).Alarm_Service_Continue;
                        clsEnvironment.END_Alarm_Service = environments.ElementAt(0).END_Alarm_Service;
                        clsEnvironment.END_Connection_Service = environments.ElementAt(0).END_Connection_Service;
                    }
                }
                catch
                {
                }

                //Inicialización de Servicios disponibles y Estados de servicio

                if (ServicesAvailableDatabase.GetDatabase().GetAll().Count() == 0)
                {

                    // The service name comes from the resources of Xamarin.Essentials' current
                    // Activity. If there is no current Activity, the outer catch skips the insert
                    // and the table stays empty until a later call.
                    ServiceAvailableTable srv = new ServiceAvailableTable();
                    srv.Id_Service = "S5";
                    srv.Name = Xamarin.Essentials.Platform.CurrentActivity.Resources.GetString(Resource.String.drawer_service_motorizados);
                    srv.Img_Service = "drawable/add_services_img_motor";
                    ServicesAvailableDatabase.GetDatabase().Insertar(srv);

                }

            }
            catch
            {
            }
        }

        public static bool initAlarms()
        {
            if (UmbralDatabase.GetDatabase().GetAll().Count() == 0)
            {

                // One UmbralTable object is changed and inserted six times, giving rows with
                // Code_Type 1 to 6 and their own Value and Active flags. Only types 1 and 4 start
                // active.
                UmbralTable umbral = new UmbralTable();
                umbral.Code_Type = 1;
                umbral.Value = 0;
                umbral.Active = true;
                UmbralDatabase.GetDatabase().Insertar(umbral);

                umbral.Code_Type = 2;
                umbral.Value = 40;
                umbral.Active = false;
                UmbralDatabase.GetDatabase().Insertar(umbral);

                umbral.Code_Type = 3;
                umbral.Value = 60;
                umbral.Active = false;
                UmbralDatabase.GetDatabase().Insertar(umbral);

                umbral.Code_Type = 4;
                umbral.Value = 3;
                umbral.Active = true;
                UmbralDatabase.GetDatabase().Insertar(umbral);

                umbral.Code_Type = 5;
                umbral.Value = 2000;
                umbral.Active = false;
                UmbralDatabase.GetDatabase().Insertar(umbral);

                umbral.Code_Type = 6;
                umbral.Value = 3;
                umbral.Active = false;
                UmbralDatabase.GetDatabase().Insertar(umbral);
            }

            // Returns true whether or not rows were added. A database exception propagates to
            // initDatabase.
            return true;
        }

        #endregion
        public static bool initDatabase()
        {
            try
            {

                InicializarDatabaseDrawer();
                initAlarms();


                return true;
            }
            catch
            {
                return false;
            }
        }
    }
}
