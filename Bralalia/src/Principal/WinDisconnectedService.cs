/*
 * Runs an Android started service whose first start creates a timer that fires at once and then
 * every 60000 ms. Each tick runs LinkerHomeConnectionService.check_Do on a thread-pool task and
 * prints the linker's Error_Message to the console when the call returns false. Later start
 * requests only log the current runtime, because isStarted blocks a second timer. OnDestroy
 * disposes the timer and clears the flag. OnStartCommand returns Sticky, and OnBind returns null.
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
    public class WinDisconnectedService : Service {
        static readonly string TAG = typeof(WinDisconnectedService).FullName;
        /// <summary>
        /// 60000 ms makes this timer tick once a minute, five times as often as the other two
        /// services.
        /// </summary>
        static readonly int TimerWait = 60000;

        Timer timer;
        DateTime startTime;
        bool isStarted;

        public override void OnCreate() {
            Android.Util.Log.Info(TAG, "OnCreate: the service is initializing.");
            base.OnCreate();
        }

        public override StartCommandResult OnStartCommand(Intent intent, StartCommandFlags flags, int startId) {
            Android.Util.Log.Debug(TAG, $"OnStartCommand called at {startTime}, flags={flags}, startid={startId}");
            // When the service is already running, a start request only logs the runtime and
            // leaves the existing timer in place.
            if (isStarted) {
                TimeSpan runtime = DateTime.UtcNow.Subtract(startTime);
                Android.Util.Log.Debug(TAG, $"This service was already started, it's been running for {runtime:c}.");
            } else {
                startTime = DateTime.UtcNow;
                Android.Util.Log.Debug(TAG, $"Starting the service, at {startTime}.");
                // Due time 0 runs the first check immediately; startTime is handed to the callback
                // as state.
                timer = new Timer(HandleTimerCallback, startTime, 0, TimerWait);
                isStarted = true;
            }
            return StartCommandResult.Sticky;
        }

        public override IBinder OnBind(Intent intent) {
            return null;
        }

        public override void OnDestroy() {
            // Stops the ticks; this expects the timer created in OnStartCommand.
            timer.Dispose();
            timer = null;
            isStarted = false;
            TimeSpan runtime = DateTime.UtcNow.Subtract(startTime);
            Android.Util.Log.Debug(TAG, $"Simple Service destroyed at {DateTime.UtcNow} after running for {runtime:c}.");
            base.OnDestroy();
        }

        public async void HandleTimerCallback(object state) {
            // runTime is computed before the check and passed in, but CheckWindowConnection does
            // not use it.
            TimeSpan runTime = DateTime.UtcNow.Subtract(startTime);            
            await this.CheckWindowConnection(runTime);
            Android.Util.Log.Debug(TAG, $"This service has been running for {runTime:c} (since ${state}).");
        }

        public async Task CheckWindowConnection(TimeSpan runTime) {
            // A false result from check_Do only goes to the console; the timer keeps ticking
            // regardless.
            await Task.Run(() => {
                Console.WriteLine("COMPROBANDO DISPOSITIVOS DESCONECTADOS!!!!!!!!!!!!!!!");

                if (!LinkerHomeConnectionService.check_Do()) {
                    Console.WriteLine(LinkerHomeConnectionService.Error_Message);
                }
            });
        }
    }
}
