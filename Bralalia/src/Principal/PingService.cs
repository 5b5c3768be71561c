/*
 * Runs an Android started service with the same lifecycle as the other timer services: the first
 * start creates a timer that ticks at once and then every 300000 ms, later starts only log, and
 * OnDestroy disposes the timer and clears isStarted. On each tick, PingMasive runs a thread-pool
 * task that only writes a console line, and the callback then logs how long the service has been
 * running. OnStartCommand returns Sticky, and OnBind returns null.
 */
using System;
using Android.App;
using Android.OS;
using Android.Content;

using Timer = System.Threading.Timer;

namespace Bralalia.Principal {
    [Service]
    public class PingService : Service {
        static readonly string TAG = typeof(HomeConnectionService).FullName;
        /// <summary>
        /// 300000 ms equals five minutes per tick.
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
            // The isStarted guard keeps a single timer across repeated start requests.
            if (isStarted) {
                TimeSpan runtime = DateTime.UtcNow.Subtract(startTime);
                Android.Util.Log.Debug(TAG, $"This service was already started, it's been running for {runtime:c}.");
            } else {
                startTime = DateTime.UtcNow;
                Android.Util.Log.Debug(TAG, $"Starting the service, at {startTime}.");
                // Due time 0 gives an immediate first tick; startTime becomes the callback's state
                // argument.
                timer = new Timer(HandleTimerCallback, startTime, 0, TimerWait);
                isStarted = true;
            }
            return StartCommandResult.Sticky;
        }

        public override IBinder OnBind(Intent intent) {
            return null;
        }

        public override void OnDestroy() {
            // Disposing here stops the ticks; OnStartCommand must have run first for timer to be
            // set.
            timer.Dispose();
            timer = null;
            isStarted = false;
            TimeSpan runtime = DateTime.UtcNow.Subtract(startTime);
            Android.Util.Log.Debug(TAG, $"Simple Service destroyed at {DateTime.UtcNow} after running for {runtime:c}.");
            base.OnDestroy();
        }

        public async void HandleTimerCallback(object state) {
            // The elapsed time is taken before awaiting PingMasive, so the log shows the age at
            // the start of the tick.
            TimeSpan runTime = DateTime.UtcNow.Subtract(startTime);            
            await this.PingMasive();
            Android.Util.Log.Debug(TAG, $"This service has been running for {runTime:c} (since ${state}).");
        }

        public async System.Threading.Tasks.Task PingMasive() {
            await System.Threading.Tasks.Task.Run(() => { 
                Console.WriteLine("Haciendo ping a las ventanas");            
            });
        }
}
}
