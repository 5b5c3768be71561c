/*
 * Runs a background loop that scans every stored AlarmaTable with a shared clsAlarm and passes any
 * alerts to LinkerAlarmsService. After each pass it sleeps 37 seconds. Each start command launches
 * its own worker task. The loop runs while clsEnvironment.Alarm_Service is true and keeps
 * clsEnvironment.Alarm_Service_Continue true while it runs, so other code can tell whether it is
 * still active. The binder returns this service instance to bound clients.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.OS;

using CyviZa.Alarm_Scan.User;
using Bralalia.Comunicaciones;
using Bralalia.Linkers.Alarmas;
using Core.Alarms;
using Core.Environment;
using Modelo.Alarmas;


namespace Core.Background.Alarm
{
    [Service]
    public class AlarmService : Service
    {

        /* Locks */

        public static object lockCommunications = new object();

        /* Lock for Alarms */

        public static bool LockAlarm = false;

        /// <summary>
        /// Static, so one scanner is shared by every instance and every worker task.
        /// </summary>
        private static clsAlarm Alarm = new clsAlarm();
        /// <summary>
        /// Holds the result of the most recent scan and is overwritten for each alarm in turn.
        /// </summary>
        private CyviZa.Alarm_Scan.User.Alerts[] ListAlerts;
        public bool END;



        public override StartCommandResult OnStartCommand(Intent intent, StartCommandFlags flags, int startId)
        {
            base.OnStartCommand(intent, flags, startId);

            Task Worker = new Task(() =>
            {
                init();
            });
            Worker.Start();

            // StickyCompatibility lets the system restart the service, but a later OnStartCommand
            // is not guaranteed.
            return StartCommandResult.StickyCompatibility;
        }

        public override IBinder OnBind(Intent intent)
        {
            return new AlarmServiceBinder(this);
        }

        public override void OnCreate()
        {
            base.OnCreate();
        }

        public void init()
        {
            while (clsEnvironment.Alarm_Service)
            {
                try
                {
                    // Set again on every iteration, so the flag reads true for as long as the loop
                    // keeps running.
                    clsEnvironment.Alarm_Service_Continue = true;

                    /*General Information*/
                    if (AlarmaDatabase.GetDatabase().GetAll().Count() > 0)
                    {

                        /*Scan Alarm for Home*/
                        foreach (AlarmaTable Alarma in AlarmaDatabase.GetDatabase().GetAll())
                        {
                            scanDo(Alarma);
                        }

                        // The 37 s wait comes after the whole pass, so every alarm is scanned once
                        // per cycle.
                        System.Threading.Thread.Sleep(37000);

                    }
                    else
                    {

                        /*Waiting for Alarm configuration*/
                        System.Threading.Thread.Sleep(37000);

                    }
                }
                catch
                {
                    // Any exception in the pass gets the same 37 s back-off, and the loop then
                    // goes on.
                    System.Threading.Thread.Sleep(37000);
                }
            }

            // Reached only after clsEnvironment.Alarm_Service turns false.
            clsEnvironment.Alarm_Service_Continue = false;
        }

        private bool scanDo(AlarmaTable Alarma)
        {
            try
            {
                // A null result means there are no alerts, so nothing is passed on.
                ListAlerts = Alarm.scanAlarm(Alarma.Id_Home, Alarma.Id_User, Alarma.Pin); if (ListAlerts != null)
                {

                    // A new linker is built for each alarm that returned alerts, bound to that
                    // alarm's home.
                    LinkerAlarmsService LinkerAlarms = new LinkerAlarmsService(Alarma.Id_Home, this.PackageName, this);
                    LinkerAlarms.init(ListAlerts);

                }

                return true;
            }
            catch (Exception e)
            {
                // init ignores this result, so a failed scan only skips that one alarm for this
                // pass.
                return false;
            }

        }

    }

    public class AlarmServiceBinder : Binder
    {
        public AlarmService Service { get; private set; }

        public AlarmServiceBinder(AlarmService Service)
        {
            this.Service = Service;
        }
    }
}
