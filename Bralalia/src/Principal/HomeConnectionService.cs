/*
 * Runs an Android started service that, on its first start, creates a System.Threading.Timer that
 * fires at once and then every 300000 ms. Each tick runs LinkerHomeConnectionService.update_Do on
 * a thread-pool task and prints the linker's Error_Message to the console when the call returns
 * false. OnStartCommand creates the timer only while isStarted is false and returns Sticky.
 * OnDestroy disposes the timer and clears isStarted, so the next start builds a fresh timer.
 * OnBind returns null, so the service offers no binding interface.
 */
using System;
using System.Threading.Tasks;

using Android.App;
using Android.OS;
using Android.Content;

using Bralalia.Linkers.Login;

using Timer = System.Threading.Timer;

namespace Bralalia.Principal {
    [Service]
    public class HomeConnectionService : Service {
        static readonly string TAG = typeof(HomeConnectionService).FullName;
        /// <summary>
        /// Timer period in milliseconds: 300000 ms is five minutes between ticks.
        /// </summary>
        static readonly int TimerWait = 300000;

        Timer timer;
        DateTime startTime;
        bool isStarted;

        public override void OnCreate() {
            Android.Util.Log.Info(TAG, "OnCreate: the service is initializing.");
            base.OnCreate();
        }

        public override StartCommandResult OnStartCommand(Intent intent, StartCommandFlags flags, int startId) {
            Android.Util.Log.Debug(TAG, $"OnStartCommand called at {startTime}, flags={flags}, startid={startId}");
            // Repeated start requests reach this branch and only log, so a second timer is never
            // created while one is running.
            if (isStarted) {
                TimeSpan runtime = DateTime.UtcNow.Subtract(startTime);
                Android.Util.Log.Debug(TAG, $"This service was already started, it's been running for {runtime:c}.");
            } else {
                startTime = DateTime.UtcNow;
                Android.Util.Log.Debug(TAG, $"Starting the service, at {startTime}.");
                // A due time of 0 makes the first tick run right away; startTime is passed as the
                // state object that the callback writes into its log line.
                timer = new Timer(HandleTimerCallback, startTime, 0, TimerWait);
                isStarted = true;
            }
            return StartCommandResult.Sticky;
        }

        public override IBinder OnBind(Intent intent) {
            return null;
        }

        public override void OnDestroy() {
            // Disposing the timer stops further ticks; this relies on OnStartCommand having
            // created it earlier.
            timer.Dispose();
            timer = null;
            isStarted = false;
            TimeSpan runtime = DateTime.UtcNow.Subtract(startTime);
            Android.Util.Log.Debug(TAG, $"Simple Service destroyed at {DateTime.UtcNow} after running for {runtime:c}.");
            base.OnDestroy();
        }

        public async void HandleTimerCallback(object state) {
            // runTime is measured before the update runs, so the logged duration is the age at the
            // start of the tick, not after the update finishes.
            TimeSpan runTime = DateTime.UtcNow.Subtract(startTime);            
            await this.UpdateWindowConnection();
            Android.Util.Log.Debug(TAG, $"This service has been running for {runTime:c} (since ${state}).");
        }

        public async Task UpdateWindowConnection() {
            // The linker call runs on a thread-pool task; a false result is only written to the
            // console and does not stop later ticks.
            await Task.Run(() => {
                Console.WriteLine("ACTUALIZANDO DATOS DE CONECTIVIDAD DE LAS VENTANAS!!!!!!!!!!!!!!!");

                if (!LinkerHomeConnectionService.update_Do()) {
                    Console.WriteLine(LinkerHomeConnectionService.Error_Message);
                }
            });
        }
}
}
