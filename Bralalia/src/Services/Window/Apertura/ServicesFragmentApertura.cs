/*
 * Shows a window's open or closed image in a fragment and keeps it current from a background task.
 * OnCreateView restores the window from Arguments if needed, inflates the layout and calls init.
 * init works out the S8 flag, loads state through LinkerAperturaWindow, draws once and starts
 * runUpdate unless Is_Update shows a loop is already running. The loop reads the linker's static
 * State and posts selectImg to the UI thread. Semaphore, cleared in OnPause and OnDestroy and set
 * in OnResume and init, pauses the loop; Stop, set in OnDestroy, ends it.
 */
using Android.Content;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.Widget;
using AndroidX.Fragment.App;
using System;
using System.Threading;
using Bralalia.Linkers.Window;
using Core.Environment;
using Modelo.Ventanas;
using System.Threading.Tasks;
using Modelo.WindowConnection;
using Modelo.Servicios;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Bralalia.Services.Window.Apertura
{
    /// <summary>
    /// Open/closed indicator for a window, refreshed by a background loop like the blind screen.
    /// </summary>
    public class ServicesFragmentApertura : Fragment
    {
        /// <summary>
        /// Image button that selectImg draws into. Dispose sets it to null, after which selectImg's
        /// SetImageResource throws and its catch swallows the error.
        /// </summary>
        public AppCompatImageButton Window;
        public Modelo.Ventanas.VentanaTable ventana;
        public View view;
        public Android.App.Activity activity;
        /// <summary>
        /// Set only in OnDestroy and never cleared in this class, so a loop that sees it exits for
        /// good.
        /// </summary>
        private bool Stop;
        /// <summary>
        /// True from the start of runUpdate until it returns. init checks it so that recreating the
        /// view does not start a second polling task.
        /// </summary>
        private bool Is_Update;
        /// <summary>
        /// True when the window has service "S8"; selects the alternate drawables.
        /// </summary>
        public bool Servicef8State;
        /// <summary>
        /// Gate for the inner polling loop. It is read by the worker thread and written by the
        /// lifecycle methods on the UI thread.
        /// </summary>
        public bool Semaphore = true;
       
        /// <summary>
        /// Leaves ventana null, so OnCreateView must recover the window from Arguments.
        /// </summary>
        public ServicesFragmentApertura()
        {
            this.ventana = null;
        }
        public ServicesFragmentApertura(Modelo.Ventanas.VentanaTable ventana)
        {
            this.ventana = ventana;
            // Also kept in Arguments, so a fragment that the system recreates finds its window again.
            Arguments = new Android.OS.Bundle();
            Arguments.PutString("ventana", JsonConvert.SerializeObject(ventana));
        }
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Android.OS.Bundle savedInstanceState)
        {
            try
            {
                // Deserializes only when the field is null, as after the parameterless
                // constructor. If Arguments or the key is missing, the exception falls to the
                // catch below.
                ventana ??= JsonConvert.DeserializeObject<Modelo.Ventanas.VentanaTable>(Arguments.GetString("ventana"));
                view = inflater.Inflate(Resource.Layout.apertura_control, container, false);
                // init catches its own failures and returns false, which is ignored here, so the
                // inflated view is returned either way.
                this.init(view);
                return view;

            }
            catch (Exception e)
            {

                // Any failure above yields the base fragment's view instead of the control layout.
                return base.OnCreateView(inflater, container, savedInstanceState);
            }
        }
        /// <summary>
        /// Setting Stop ends the polling task's outer loop. 777 is written into the linker's static
        /// value when the screen is left.
        /// </summary>
        public override void OnDestroy()
        {
            try
            {

                base.OnDestroy();
                Stop = true;
                Semaphore = false;
                LinkerAperturaWindow.Static_Value = 777;
                // Calls this class's own Dispose, which drops the view and button and forces a
                // collection in both runtimes.
                this.Dispose();

            }
            catch
            {

            }
        }

        public override void OnResume()
        {
            base.OnResume();
            Semaphore = true;

        }

        public override void OnPause()
        {

            base.OnPause();
            // Only pauses the inner loop. The worker keeps cycling the outer loop, sleeping
            // isinstanceTime between checks.
            Semaphore = false;
            LinkerAperturaWindow.Static_Value = 777;

        }
        /// <summary>
        /// Same polling structure as the blind screen: 300/500 ms for push-sensor windows, 3 s
        /// otherwise, stopping on Stop and idling while Semaphore is false.
        /// </summary>
        private bool runUpdate()
        {
            try
            {

                int sensorTime = 3000;
                int isinstanceTime = 3000;

                // Example: a push window checks every 300 ms while active and every 500 ms while
                // paused; any other window uses 3000 ms for both.
                if (this.ventana.SensorPush)
                {
                    sensorTime = 300;
                    isinstanceTime = 500;

                }
                else
                {
                    sensorTime = 3000;
                    isinstanceTime = 3000;

                }

                Is_Update = true;
                // 2 s initial delay before the first poll.
                Thread.Sleep(500 * 4);
                while (!this.Stop)
                {
                    // When Semaphore turns false, control drops to the outer loop, which sleeps
                    // and then rechecks Stop before re-entering here.
                    while (Semaphore)
                    {

                        // A fragment that is not user-visible skips the poll but still sleeps
                        // sensorTime.
                        if (this.UserVisibleHint)
                        {
                            if (!ventana.SensorPush)
                            {
                                // Non-push windows are polled only while their connection record
                                // is Active, and they are redrawn only when Window_Click returns
                                // true.
                                if (WindowConnectionDatabase.GetDatabase().Get(ventana.Id_Window).Active)
                                {
                                    if (LinkerAperturaWindow.Window_Click(this.ventana, true))
                                    {
                                        // If the fragment no longer has an Activity, this throws.
                                        // The catch below then ends the whole loop and clears
                                        // Is_Update, so a later init can start a new one.
                                        this.Activity.RunOnUiThread(() =>
                                        {

                                            // State is read when the posted action runs on the UI
                                            // thread, not when it is posted.
                                            this.selectImg(LinkerAperturaWindow.State, Servicef8State);
                                        });
                                    }
                                }
                            }
                            else
                            {
                                // For push windows the state is reloaded on the worker thread, and
                                // only the drawing is posted to the UI thread.
                                LinkerAperturaWindow.init(ventana);
                                this.Activity.RunOnUiThread(() =>
                                {


                                    this.selectImg(LinkerAperturaWindow.State, Servicef8State);
                                });
                            }
                        }

                        Thread.Sleep(sensorTime);
                    }
                    Thread.Sleep(isinstanceTime);
                }
                // Reached only after Stop has been set.
                Is_Update = false;
                return true;
            }
            catch
            {
                Is_Update = false;
                return false;
            }

        }
        /// <summary>
        /// Returns the result of the fallback when the load fails. CurrentState is set after the
        /// first successful load.
        /// </summary>
        private bool initSensor()
        {

            try
            {
                // Both branches reload the same way and fall back to defaultValue. Only the first
                // branch sets the shared clsEnvironment.CurrentState, and only on success.
                if (!clsEnvironment.CurrentState)
                {
                    if (!LinkerAperturaWindow.init(ventana))
                    {
                        return LinkerAperturaWindow.defaultValue();
                    }
                    else
                    {
                        clsEnvironment.CurrentState = true;
                        return true;
                    }
                }
                else
                {
                    if (!LinkerAperturaWindow.init(ventana))
                    {
                        return LinkerAperturaWindow.defaultValue();
                    }
                    return true;
                }
            }

            catch
            {

                return false;
            }
        }
        private bool init(View view)
        {
            try
            {
                // Computed before drawing because selectImg needs it; queries the service list
                // once for each view creation.
                Servicef8State = IsS8Service(this.ventana);
                this.view = view;
                this.activity = this.Activity;
                Semaphore = true;

                this.Window = view.FindViewById<AppCompatImageButton>(Resource.Id.Window);
               
                // The result is ignored. The next line draws whatever LinkerAperturaWindow.State
                // holds after the load or the fallback.
                initSensor();
                this.selectImg(LinkerAperturaWindow.State, Servicef8State);

                if (!Is_Update)
                {

                    // The task is not awaited, so init returns at once while the loop runs on a
                    // thread-pool thread.
                    Task tsk = new Task(() =>
                    {
                        runUpdate();
                    });
                    tsk.Start();
                }
                return true;

            }
            catch
            {

                return false;
            }

        }
        /// <summary>
        /// 1 draws the right image; 0 and any other value, including 777, draw the left image.
        /// </summary>
        public void selectImg(int State, bool servicef8State)
        {
            try
            {
                // Example: State 1 with servicef8State true draws right_service_logo_servicef8,
                // while State 777 takes the default branch and draws the left image.
                switch (State)
                {
                    case 0:
                        if (servicef8State)
                        {
                            this.Window.SetImageResource(Resource.Drawable.left_service_logo_servicef8);
                        }
                        else
                        {
                            this.Window.SetImageResource(Resource.Drawable.left_service_logo);
                        }
                        break;
                    case 1:
                        if (servicef8State)
                        {
                            this.Window.SetImageResource(Resource.Drawable.right_service_logo_servicef8);
                        }
                        else
                        {
                            this.Window.SetImageResource(Resource.Drawable.right_service_logo);
                        }
                        break;
                    default:
                        if (servicef8State)
                        {
                            this.Window.SetImageResource(Resource.Drawable.left_service_logo_servicef8);
                        }
                        else
                        {
                            this.Window.SetImageResource(Resource.Drawable.left_service_logo);
                        }
                        break;
                }
            }
            catch
            {

            }
        }
        /// <summary>
        /// True if any service listed for this window has the id "S8"; false for an empty list.
        /// </summary>
        public bool IsS8Service(VentanaTable ventana)
        {
            bool servicef8State = false;

            clsService service = new clsService(ventana);
            // If this call throws, IsS8Service has no catch, so init's catch returns false before
            // anything is drawn.
            List<ServicioTable> servicios = service.Services.getServices(ventana.Id_Window);

            foreach (ServicioTable servicio in servicios)
            {
                // The comparison is ordinal and case-sensitive, so "s8" does not match. The loop
                // stops at the first match.
                if (servicio.Id_Service == "S8")
                {
                    servicef8State = true;
                    break;
                }
            }
            return servicef8State;
        }
        public void Dispose()
        {
            try
            {
                // Kept in its own try so that a failure while disposing the view still lets the
                // references below be cleared.
                try
                {
                    view.Dispose();
                    this.Window.Dispose();

                }
                catch
                {

                }
                try
                {
                    view = null;
                    this.Window = null;
                }
                catch
                {

                }
                // After the references are dropped, this forces a .NET collection and then asks
                // the Java runtime to collect.
                System.GC.Collect();
                Java.Lang.Runtime.GetRuntime().Gc();
            }
            catch
            {

            }
        }
    }
}
