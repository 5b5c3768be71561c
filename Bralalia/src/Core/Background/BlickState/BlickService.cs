/*
 * Starts one background task per service instance. The task waits 97 s, then checks every 360 s,
 * for as long as clsEnvironment.Connection_Service is true. When a home is selected (Home > 0), it
 * checks communications and, if there is a connection, reports the home as active through
 * LinkerHomeActive using the stored Id, Pin and Home. Connection_Service_Continue shows whether
 * the loop is running.
 */
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.OS;

using Core.Environment;
using Modelo.Alarmas;
using Core.Servicios.Globals;
using Bralalia.Comunicaciones;
using Bralalia.Linkers.HomeActive;

namespace Core.Background.BlickState
{
    [Service]
    public class BlickService : Service
    {
        public static object lockCommunications = new object();
        private Task Worker;

        public override StartCommandResult OnStartCommand(Intent intent, StartCommandFlags flags, int startId)
        {
            base.OnStartCommand(intent, flags, startId);

            // The null check means repeated start commands reuse the existing task instead of
            // starting a second loop.
            if (Worker == null)
            {
                Worker = new Task(() =>
                {
                    initWindowConnection();
                });
                Worker.Start();
            }
            return StartCommandResult.Sticky;
        }

        public override IBinder OnBind(Intent intent)
        {
            return new BlickServiceBinder(this);
        }


        public void initWindowConnection()
        {
            // An initial delay of 97 s passes before the first check.
            System.Threading.Thread.Sleep(97000);

            clsServicios Servicios_Globales = new clsServicios();

            while (clsEnvironment.Connection_Service)
            {
                try
                {
                    clsEnvironment.Connection_Service_Continue = true;

                    /*General Information*/

                    if (clsEnvironment.Home > 0)
                    {
                        ComunicacionesClase.ComprobarComunicaciones();
                        if (ComunicacionesClase.isConexion()) LinkerHomeActive.getActive(clsEnvironment.Id, clsEnvironment.Pin, clsEnvironment.Home);
                    }
                }
                catch
                {
                    // After an error, this short pause is followed by the normal 360 s sleep
                    // below.
                    System.Threading.Thread.Sleep(100);
                }

                // 360000 ms gives one check every 6 minutes.
                System.Threading.Thread.Sleep(360000);
            }

            clsEnvironment.Connection_Service_Continue = false;
        }
    }

    public class BlickServiceBinder : Binder
    {
        public BlickService Service { get; private set; }

        public BlickServiceBinder(BlickService Service)
        {
            this.Service = Service;
        }
    }
}
