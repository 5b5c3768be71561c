/*
 * Shows the control screen for one VentanaTable record: five position buttons, up, stop and down
 * buttons, and an image of the current position. OnCreateView picks one of two layouts from the
 * active code stored in ViewsDatabase, then init binds the buttons, draws the starting position
 * through initSensor and starts runUpdate on a background task. runUpdate polls
 * LinkerPersianaWindow and redraws the image through selectImg on the UI thread, while the
 * lifecycle methods steer it through the shared Semaphore and Stop flags. Button handlers check
 * connectivity with ComunicacionesClase before sending commands through the linker classes, and
 * they report failures in toasts.
 */
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.Widget;
using AndroidX.Fragment.App;
using System;
using System.Threading;
using Bralalia.Linkers.Window;
using Bralalia;
using Core.Environment;
using System.Timers;
using Bralalia.Comunicaciones;
using System.Threading.Tasks;
using Bralalia.Linkers.Calibration;
using Modelo.DeviceWifi;
using Modelo.Ventanas;
using Modelo.Control_Configuration;
using Modelo.Views;
using Core.Errors;
using Newtonsoft.Json;

namespace Bralalia.Services.Window.Compact.Persiana
{
    public class ServicesFragmentPersiana : Fragment
    {
        private DrawerActivityPrincipal MainActivity;
        /// <summary>
        /// Position buttons. init hooks them to the handlers that send positions 1 to 5, and
        /// desactiveAllBackground clears their highlight.
        /// </summary>
        public AppCompatImageButton ImgClosed, ImgMidClosed, ImgMiddle, ImgMidOpened, ImgOpened;
        public AppCompatImageButton ControlUp, ControlStop, ControlDown, ControlMando4, ImgBlind;
        public ImageButton ImgButChangeView;
        /// <summary>
        /// Holds a color resource id, not a color value, so it is applied with
        /// SetBackgroundResource rather than SetBackgroundColor.
        /// </summary>
        public int BgPersianaColor;
        public Modelo.Ventanas.VentanaTable ventana;
        public View view;
        public Android.App.Activity activity;
        /// <summary>
        /// Last drawable resource id chosen by selectImg.
        /// </summary>
        int ui;
        /// <summary>
        /// Gates for the up, stop and down buttons. A gate closes after repeated successful presses
        /// of the same button and reopens when another of the three succeeds.
        /// </summary>
        private bool Upping = true, Downing = true, Stopping = true;
        private LayoutInflater Inflater;
        private ViewGroup Container;
        private Bundle SavedInstanceState;
        /// <summary>
        /// Either "S3_AA" or "S3_AB" once OnCreateView has run. It selects both the layout and the
        /// drawable family used by selectImg.
        /// </summary>
        public string Code_View;
        /// <summary>
        /// Semaphore lets runUpdate's inner loop keep polling. Stop ends its outer loop, and only
        /// OnDestroy sets it.
        /// </summary>
        public bool Semaphore = true, Stop;
        /// <summary>
        /// True while a runUpdate loop is alive, so that init, which runs again after every view
        /// switch, does not start a second polling task.
        /// </summary>
        private bool Is_Update;
        public System.Timers.Timer timer;
        /// <summary>
        /// Count of consecutive successful presses of each control button, used with the gates
        /// above.
        /// </summary>
        int Ind_Upping, Ind_Downing, Ind_Stopping;
        /// <summary>
        /// Parameterless form used when the system recreates the fragment. OnCreateView then reads
        /// the window back from Arguments.
        /// </summary>
        public ServicesFragmentPersiana()
        {
            this.ventana = null;
        }
        public ServicesFragmentPersiana(Modelo.Ventanas.VentanaTable ventana)
        {
            this.ventana = ventana;
            // Also kept in Arguments, so a fragment that the system recreates finds its window again.
            Arguments = new Bundle();
            Arguments.PutString("ventana", JsonConvert.SerializeObject(ventana));
        }
        /// <summary>
        /// Background polling loop for the window's position, run on a Task started by init. After
        /// a 4 s start delay it polls every sensorTime ms while Semaphore is true. When Semaphore
        /// is false (paused), it checks again every isinstanceTime ms until Stop is set. Returns
        /// false if anything throws, and clears Is_Update in both exit paths so a later init can
        /// start a new loop.
        /// </summary>
        private bool runUpdate()
        {
            try
            {
                // Defaults of 3000 ms each. With SensorPush they shrink to 300 ms of polling and
                // 500 ms of paused checking.
                int sensorTime = 3000;
                int isinstanceTime = 3000;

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
                Thread.Sleep(4000);
                // The inner loop checks only Semaphore, so Stop alone does not end polling.
                // OnDestroy clears Semaphore as well so that both loops exit.
                while (!this.Stop)
                {
                    while (Semaphore)
                    {
                        // Skips polling, but still sleeps, while the fragment is not marked
                        // visible to the user.
                        if (this.UserVisibleHint)
                        {
                            if (!this.ventana.SensorPush)
                            {
                                // Without SensorPush the position is queried only when the
                                // window's connection record is active. The image is redrawn only
                                // when ImgBlind_Click reports success.
                                if (Modelo.WindowConnection.WindowConnectionDatabase.GetDatabase().Get(ventana.Id_Window).Active)
                                {
                                    if (LinkerPersianaWindow.ImgBlind_Click(this.ventana, true))
                                    {
                                        // View updates must run on the UI thread, because this
                                        // loop runs on a worker thread.
                                        this.Activity.RunOnUiThread(() =>
                                        {
                                            selectImg(LinkerPersianaWindow.Position);
                                        });
                                    }
                                }
                            }
                            else
                            {
                                // With SensorPush, LinkerPersianaWindow.init runs on the UI thread
                                // on every pass, and the image is redrawn from its Position
                                // whatever init returns.
                                this.Activity.RunOnUiThread(() =>
                                {
                                    LinkerPersianaWindow.init(ventana);
                                    selectImg(Convert.ToInt32(LinkerPersianaWindow.Position));
                                });
                            }
                        }
                        Thread.Sleep(sensorTime);
                    }
                    Thread.Sleep(isinstanceTime);
                }
                Is_Update = false;
                return true;
            }
            catch (Exception e)
            {
                Is_Update = false;
                return false;
            }
        }
        /// <summary>
        /// Supplies the menu containing action_main. It only appears because OnCreateView sets
        /// HasOptionsMenu.
        /// </summary>
        public override void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater)
        {
            try
            {
                inflater.Inflate(Resource.Menu.menu_main, menu);
            }
            catch (Exception e)
            {
                // On failure the default menu handling is used instead.
                base.OnCreateOptionsMenu(menu, inflater);
            }
        }
        /// <summary>
        /// The action_main item switches between the two layouts. Any exception reports the item as
        /// unhandled.
        /// </summary>
        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            try
            {
                if (item.ItemId == Resource.Id.action_main)
                {

                    return this.changeView();

                }

                return base.OnOptionsItemSelected(item);
            }
            catch (Exception e)
            {
                return false;
            }
        }
        /// <summary>
        /// Runs on first display and again after each changeView, since detach and attach rebuild
        /// the view. Each run re-reads the stored layout code and calls init on the new view.
        /// </summary>
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            try
            {
                // Restores the window from the JSON in Arguments when the parameterless
                // constructor was used.
                ventana ??= JsonConvert.DeserializeObject<Modelo.Ventanas.VentanaTable>(Arguments.GetString("ventana"));
                this.Inflater = inflater;
                this.Container = container;
                this.SavedInstanceState = savedInstanceState;
                //set flag for own menu items
                HasOptionsMenu = true;

                // Any stored value other than "S3_AA", after trimming, is normalised to "S3_AB".
                // For example, " S3_AA " gives the first layout, and anything else gives
                // martina_control_v2. A null value makes Trim throw and ends in the catch below.
                Code_View = ViewsDatabase.GetDatabase().GetActive();
                if (Code_View.Trim() == "S3_AA")
                {
                    Code_View = "S3_AA";
                    this.view = this.Inflater.Inflate(Resource.Layout.martina_control, Container, false);
                }
                else
                {
                    Code_View = "S3_AB";
                    this.view = this.Inflater.Inflate(Resource.Layout.martina_control_v2, Container, false);
                }

                this.init(view);

                return view;
            }
            catch (Exception e)
            {

                // On failure the default view creation is used instead.
                return base.OnCreateView(inflater, container, savedInstanceState);
            }
        }
        /// <summary>
        /// Lets the polling loop resume its inner loop on its next paused check.
        /// </summary>
        public override void OnResume()
        {
            base.OnResume();
            Semaphore = true;
        }
        /// <summary>
        /// Pauses polling without ending the task, and sets the shared Static_Position on
        /// LinkerPersianaWindow to 777, as OnDestroy also does.
        /// </summary>
        public override void OnPause()
        {
            base.OnPause();
            Semaphore = false;
            LinkerPersianaWindow.Static_Position = 777;
        }
        /// <summary>
        /// Sets Stop and clears Semaphore so the background loop exits after its current sleep.
        /// Then it unhooks and disposes the views through Dispose.
        /// </summary>
        public override void OnDestroy()
        {
            try
            {
                base.OnDestroy();
                Stop = true;
                Semaphore = false;
                LinkerPersianaWindow.Static_Position = 777;
                this.Dispose();
            }
            catch
            {

            }
        }
        /// <summary>
        /// Flips the stored layout code, for example from "S3_AA" to "S3_AB", and saves it before
        /// detaching and re-attaching this fragment. The rebuilt view is then inflated by
        /// OnCreateView from the saved code. The save must come first, because OnCreateView reads
        /// the database, not this field.
        /// </summary>
        private bool changeView()
        {
            try
            {
                if (Code_View.Trim() == "S3_AA")
                {
                    Code_View = "S3_AB";
                    ViewsDatabase.GetDatabase().SetActive(Code_View);
                }
                else
                {
                    Code_View = "S3_AA";
                    ViewsDatabase.GetDatabase().SetActive(Code_View);
                }
                // The same fragment instance is reused, so the running runUpdate task keeps going,
                // and Is_Update stops init from starting another.
                FragmentTransaction ft = FragmentManager.BeginTransaction();
                ft.Detach(this);
                ft.Attach(this);
                ft.Commit();
                return true;
            }
            catch
            {

                Toast.MakeText(activity, Core.Errors.clsErrorCode.getErrorMessage(791), ToastLength.Short).Show();
                return false;
            }
        }
        /// <summary>
        /// Long press on stop sends a request through LinkerCalibration when there is a connection.
        /// On success it toasts the Calibration_Message string, and on failure the linker's error
        /// text.
        /// </summary>
        private void ControlStop_LongClick(object sender, View.LongClickEventArgs e)
        {
            try
            {
                // ComprobarComunicaciones runs first so that isConexion reflects a fresh check.
                ComunicacionesClase.ComprobarComunicaciones();
                if (ComunicacionesClase.isConexion())
                {

                    if (!LinkerCalibration.ControlStop_LongClick(ventana))
                    {
                        Toast.MakeText(activity, LinkerCalibration.Error_Message, ToastLength.Short).Show();
                    }
                    else
                    {

                        Toast.MakeText(activity, this.activity.GetString(Resource.String.Calibration_Message), ToastLength.Short).Show();
                    }
                }
                else
                {
                    Toast.MakeText(activity, clsErrorCode.getErrorMessage(755), ToastLength.Short).Show();
                }
            }
            catch
            {
                Toast.MakeText(activity, clsErrorCode.getErrorMessage(751), ToastLength.Short).Show();
            }
        }
        /// <summary>
        /// Sends position 5. On success it clears all five highlights and highlights ImgClosed. On
        /// failure the highlights stay as they were and the linker's message is shown. Exceptions
        /// are swallowed silently.
        /// </summary>
        private void ImgClosed_Click(object sender, EventArgs e)
        {
            try
            {
                ComunicacionesClase.ComprobarComunicaciones();
                if (ComunicacionesClase.isConexion())
                {
                    // The number sent matches selectImg's drawables: 1 opened, 2 midopened, 3
                    // middle, 4 midclosed, 5 closed.
                    if (!LinkerPersianaDefaultWindow.Position_Click(ventana, 5))
                    {
                        Toast.MakeText(activity, LinkerPersianaDefaultWindow.Error_Message, ToastLength.Short).Show();
                    }
                    else
                    {
                        desactiveAllBackground();
                        ImgClosed.SetBackgroundResource(BgPersianaColor);
                    }
                }
                else
                {
                    Toast.MakeText(activity, clsErrorCode.getErrorMessage(755), ToastLength.Short).Show();
                }
            }
            catch
            {
            }
        }
        /// <summary>
        /// Sends position 4 and, on success, highlights only ImgMidClosed. It follows the same
        /// pattern as ImgClosed_Click.
        /// </summary>
        private void ImgMidClosed_Click(object sender, EventArgs e)
        {
            try
            {
                ComunicacionesClase.ComprobarComunicaciones();
                if (ComunicacionesClase.isConexion())
                {
                    if (!LinkerPersianaDefaultWindow.Position_Click(ventana, 4))
                    {
                        Toast.MakeText(activity, LinkerPersianaDefaultWindow.Error_Message, ToastLength.Short).Show();
                    }
                    else
                    {

                        desactiveAllBackground();
                        ImgMidClosed.SetBackgroundResource(BgPersianaColor);

                    }
                }
                else
                {
                    Toast.MakeText(activity, clsErrorCode.getErrorMessage(755), ToastLength.Short).Show();
                }
            }
            catch
            {
            }
        }
        /// <summary>
        /// Sends position 3, the middle. This handler is hooked to ImgMiddle in both wirings that
        /// init chooses between.
        /// </summary>
        private void ImgMiddle_Click(object sender, EventArgs e)
        {
            try
            {
                ComunicacionesClase.ComprobarComunicaciones();
                if (ComunicacionesClase.isConexion())
                {

                    if (!LinkerPersianaDefaultWindow.Position_Click(ventana, 3))
                    {
                        Toast.MakeText(activity, LinkerPersianaDefaultWindow.Error_Message, ToastLength.Short).Show();
                    }
                    else
                    {
                        desactiveAllBackground();
                        ImgMiddle.SetBackgroundResource(BgPersianaColor);

                    }
                }
                else
                {
                    Toast.MakeText(activity, clsErrorCode.getErrorMessage(755), ToastLength.Short).Show();
                }
            }
            catch
            {

            }
        }
        /// <summary>
        /// Sends position 2 and, on success, highlights only ImgMidOpened.
        /// </summary>
        private void ImgMidOpened_Click(object sender, EventArgs e)
        {
            try
            {
                ComunicacionesClase.ComprobarComunicaciones();
                if (ComunicacionesClase.isConexion())
                {
                    if (!LinkerPersianaDefaultWindow.Position_Click(ventana, 2))
                    {
                        Toast.MakeText(activity, LinkerPersianaDefaultWindow.Error_Message, ToastLength.Short).Show();
                    }
                    else
                    {

                        desactiveAllBackground();
                        ImgMidOpened.SetBackgroundResource(BgPersianaColor);
                    }
                }
                else
                {
                    Toast.MakeText(activity, clsErrorCode.getErrorMessage(755), ToastLength.Short).Show();
                }
            }
            catch
            {

            }
        }
        /// <summary>
        /// Sends position 1 and, on success, highlights only ImgOpened.
        /// </summary>
        private void ImgOpened_Click(object sender, EventArgs e)
        {
            try
            {
                ComunicacionesClase.ComprobarComunicaciones();
                if (ComunicacionesClase.isConexion())
                {
                    if (!LinkerPersianaDefaultWindow.Position_Click(ventana, 1))
                    {
                        Toast.MakeText(activity, LinkerPersianaDefaultWindow.Error_Message, ToastLength.Short).Show();
                    }
                    else
                    {
                        // The highlight follows this handler, not the tapped button. Under the
                        // swapped wiring, a tap on ImgClosed runs this handler, so ImgOpened is
                        // highlighted.
                        desactiveAllBackground();
                        ImgOpened.SetBackgroundResource(BgPersianaColor);

                    }
                }
                else
                {
                    Toast.MakeText(activity, clsErrorCode.getErrorMessage(755), ToastLength.Short).Show();
                }
            }
            catch
            {
            }
        }
        /// <summary>
        /// Sends an up command when the Upping gate is open. The second argument tells the linker
        /// whether the Wi-Fi SSID stored for this window counts as local.
        /// </summary>
        private void ControlUp_Click(object sender, EventArgs e)
        {
            try
            {
                if (this.Upping)
                {
                    ComunicacionesClase.ComprobarComunicaciones();
                    if (ComunicacionesClase.isConexion())
                    {
                        if (!LinkerPersianaWindow.ControlUp_Click(ventana, ComunicacionesClase.isLocal(DeviceWifiDatabase.GetDatabase().Get(ventana.Id_Window).Ssid)))
                        {
                            Toast.MakeText(activity, LinkerPersianaWindow.Error_Message, ToastLength.Short).Show();
                        }
                        else
                        {
                            // The check comes before the increment, so presses with counts 0 to 6
                            // all send. The seventh success closes the gate, and the eighth press
                            // is ignored with no toast. A failed send leaves the counters
                            // unchanged.
                            if (this.Ind_Upping > 5)
                            {
                                this.Upping = false;
                            }
                            this.Ind_Upping++;
                            // A successful up reopens the stop and down gates and zeroes their
                            // counts.
                            this.Stopping = true;
                            this.Ind_Stopping = 0;
                            this.Downing = true;
                            this.Ind_Downing = 0;
                        }
                    }
                    else
                    {
                        Toast.MakeText(activity, clsErrorCode.getErrorMessage(755), ToastLength.Short).Show();
                    }
                }
            }
            catch
            {
                Toast.MakeText(activity, clsErrorCode.getErrorMessage(751), ToastLength.Short).Show();
            }
        }
        /// <summary>
        /// Sends stop while the Stopping gate is open. It uses the same counting as
        /// ControlUp_Click, and success reopens the up and down gates.
        /// </summary>
        private void ControlStop_Click(object sender, EventArgs e)
        {
            try
            {
                if (this.Stopping)
                {
                    ComunicacionesClase.ComprobarComunicaciones();
                    if (ComunicacionesClase.isConexion())
                    {

                        if (!LinkerPersianaWindow.ControlStop_Click(ventana, ComunicacionesClase.isLocal(DeviceWifiDatabase.GetDatabase().Get(ventana.Id_Window).Ssid)))
                        {
                            Toast.MakeText(activity, LinkerPersianaWindow.Error_Message, ToastLength.Short).Show();
                        }
                        else
                        {
                            if (this.Ind_Stopping > 5)
                            {
                                this.Stopping = false;
                            }
                            this.Ind_Stopping++;
                            this.Upping = true;
                            this.Ind_Upping = 0;
                            this.Downing = true;
                            this.Ind_Downing = 0;
                        }

                    }
                    else
                    {
                        Toast.MakeText(activity, clsErrorCode.getErrorMessage(755), ToastLength.Short).Show();
                    }
                }
            }
            catch
            {
                Toast.MakeText(activity, clsErrorCode.getErrorMessage(751), ToastLength.Short).Show();
            }


        }
        /// <summary>
        /// Sends down while the Downing gate is open. Success reopens the up and stop gates and
        /// resets their counts.
        /// </summary>
        private void ControlDown_Click(object sender, EventArgs e)
        {
            try
            {
                if (this.Downing)
                {
                    ComunicacionesClase.ComprobarComunicaciones();
                    if (ComunicacionesClase.isConexion())
                    {

                        if (!LinkerPersianaWindow.ControlDown_Click(ventana, ComunicacionesClase.isLocal(DeviceWifiDatabase.GetDatabase().Get(ventana.Id_Window).Ssid)))
                        {
                            Toast.MakeText(activity, LinkerPersianaWindow.Error_Message, ToastLength.Short).Show();
                        }
                        else
                        {
                            if (this.Ind_Downing > 5)
                            {
                                this.Downing = false;
                            }
                            this.Ind_Downing++;
                            this.Upping = true;
                            this.Ind_Upping = 0;
                            this.Stopping = true;
                            this.Ind_Stopping = 0;
                        }
                    }
                    else
                    {
                        Toast.MakeText(activity, clsErrorCode.getErrorMessage(755), ToastLength.Short).Show();
                    }
                }
            }
            catch
            {
                Toast.MakeText(activity, clsErrorCode.getErrorMessage(751), ToastLength.Short).Show();
            }
        }
        /// <summary>
        /// Loads the starting position into LinkerPersianaWindow and draws it. When init fails, the
        /// linker's defaultValue is loaded instead, so selectImg always receives some Position.
        /// </summary>
        private bool initSensor()
        {
            try
            {
                // clsEnvironment.CurrentBlind is shared state: the first successful init sets it,
                // and once it is set the same steps run without touching it again.
                if (!clsEnvironment.CurrentBlind)
                {
                    if (!LinkerPersianaWindow.init(ventana))
                    {
                        LinkerPersianaWindow.defaultValue();
                    }
                    else
                    {
                        clsEnvironment.CurrentBlind = true;
                    }
                }
                else
                {
                    if (!LinkerPersianaWindow.init(ventana))
                    {
                        LinkerPersianaWindow.defaultValue();
                    }
                }
                selectImg(LinkerPersianaWindow.Position);
                return true;
            }
            catch
            {

                return false;
            }
        }
        /// <summary>
        /// Binds the freshly inflated view, wires the handlers, draws the starting position and
        /// starts polling if no loop is running. It runs on every OnCreateView, including after
        /// changeView.
        /// </summary>
        private bool init(View view)
        {
            try
            {
                this.view = view;
                // The Activity is cached because the handlers use it for toasts and strings.
                this.activity = this.Activity;

                BgPersianaColor = Resource.Color.mitad_abajo_pressed;

                this.ImgClosed = view.FindViewById<AppCompatImageButton>(Resource.Id.ImgClosed);
                this.ImgMidClosed = view.FindViewById<AppCompatImageButton>(Resource.Id.ImgMidClosed);
                this.ImgMiddle = view.FindViewById<AppCompatImageButton>(Resource.Id.ImgMiddle);
                this.ImgMidOpened = view.FindViewById<AppCompatImageButton>(Resource.Id.ImgMidOpened);
                this.ImgOpened = view.FindViewById<AppCompatImageButton>(Resource.Id.ImgOpened);

                this.ControlUp = view.FindViewById<AppCompatImageButton>(Resource.Id.ControlUp);
                this.ControlStop = view.FindViewById<AppCompatImageButton>(Resource.Id.ControlStop);
                this.ControlDown = view.FindViewById<AppCompatImageButton>(Resource.Id.ControlDown);

                // When ControlDatabase has a record for the current Id and Home, the position
                // buttons and the up and down buttons are wired to their opposites. For example,
                // ImgClosed then sends position 1 and ControlUp sends down. ImgMiddle and
                // ControlStop are the same in both cases.
                if (ControlDatabase.GetDatabase().Existe(clsEnvironment.Id, clsEnvironment.Home))
                {
                    this.ImgClosed.Click += ImgOpened_Click;
                    this.ImgMidClosed.Click += ImgMidOpened_Click;
                    this.ImgMidOpened.Click += ImgMidClosed_Click;
                    this.ImgOpened.Click += ImgClosed_Click;

                    this.ControlUp.Click += ControlDown_Click;
                    this.ControlDown.Click += ControlUp_Click;
                }
                else
                {
                    this.ImgClosed.Click += ImgClosed_Click;
                    this.ImgMidClosed.Click += ImgMidClosed_Click;
                    this.ImgMidOpened.Click += ImgMidOpened_Click;
                    this.ImgOpened.Click += ImgOpened_Click;

                    this.ControlUp.Click += ControlUp_Click;
                    this.ControlDown.Click += ControlDown_Click;
                }

                this.ImgMiddle.Click += ImgMiddle_Click;
                this.ControlStop.Click += ControlStop_Click;


                this.ControlStop.LongClick += ControlStop_LongClick;

                this.ImgBlind = view.FindViewById<AppCompatImageButton>(Resource.Id.ImgBlind);

                // Polling is enabled before the loop starts, so a loop started here enters its
                // inner loop right after the initial delay.
                Semaphore = true;
                initSensor();

                if (!Is_Update)
                {
                    // Task is created and then started separately, so the constructor alone would
                    // not run it.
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
        /// Maps a position to a drawable and shows it in ImgBlind. Values 1 to 5 run from opened to
        /// closed, and 0 shows the same image as 1. Any other value leaves the image unchanged.
        /// With Code_View "S3_AA" the panel_ variants are used, for example position 4 gives
        /// panel_midclosed, otherwise midclosed.
        /// </summary>
        public void selectImg(int Position)
        {
            try
            {
                // ImgBlind is looked up again on every call because changeView can replace the
                // view between calls.
                this.ImgBlind = view.FindViewById<AppCompatImageButton>(Resource.Id.ImgBlind);

                if (Position == 1)
                {
                    if (Code_View == "S3_AA")
                    {
                        ui = Resource.Drawable.panel_opened;
                    }
                    else ui = Resource.Drawable.opened;

                    this.ImgBlind.SetImageResource(ui);
                }
                if (Position == 2)
                {
                    if (Code_View == "S3_AA")
                    {
                        ui = Resource.Drawable.panel_midopened;
                    }
                    else ui = Resource.Drawable.midopened;

                    this.ImgBlind.SetImageResource(ui);
                }
                if (Position == 3)
                {
                    if (Code_View == "S3_AA")
                    {
                        ui = Resource.Drawable.panel_middle;
                    }
                    else ui = Resource.Drawable.middle;

                    this.ImgBlind.SetImageResource(ui);
                }
                if (Position == 4)
                {
                    if (Code_View == "S3_AA")
                    {
                        ui = Resource.Drawable.panel_midclosed;
                    }
                    else ui = Resource.Drawable.midclosed;

                    this.ImgBlind.SetImageResource(ui);
                }
                if (Position == 5)
                {
                    if (Code_View == "S3_AA")
                    {
                        ui = Resource.Drawable.panel_closed;
                    }
                    else ui = Resource.Drawable.closed;

                    this.ImgBlind.SetImageResource(ui);
                }
                if (Position == 0)
                {
                    if (Code_View == "S3_AA")
                    {
                        ui = Resource.Drawable.panel_opened;
                    }
                    else ui = Resource.Drawable.opened;

                    this.ImgBlind.SetImageResource(ui);
                }
            }
            catch
            {

            }
        }
        /// <summary>
        /// Clears the highlight on the five position buttons before a handler highlights the chosen
        /// one. It is wrapped so that null buttons after Dispose do not throw.
        /// </summary>
        private void desactiveAllBackground()
        {
            try
            {
                ImgClosed.SetBackgroundColor(Color.Transparent);
                ImgMidClosed.SetBackgroundColor(Color.Transparent);
                ImgMiddle.SetBackgroundColor(Color.Transparent);
                ImgMidOpened.SetBackgroundColor(Color.Transparent);
                ImgOpened.SetBackgroundColor(Color.Transparent);
            }
            catch
            {

            }
        }
        /// <summary>
        /// Releases the fragment's views. Called from OnDestroy. Three separate try blocks let a
        /// failure in unhooking or disposing still allow the later steps to run.
        /// </summary>
        public void Dispose()
        {
            try
            {

                try
                {
                    // Repeats the Existe check from init so that it removes the same handler pairs
                    // init added.
                    if (ControlDatabase.GetDatabase().Existe(clsEnvironment.Id, clsEnvironment.Home))
                    {
                        this.ImgClosed.Click -= ImgOpened_Click;
                        this.ImgMidClosed.Click -= ImgMidOpened_Click;
                        this.ImgMidOpened.Click -= ImgMidClosed_Click;
                        this.ImgOpened.Click -= ImgClosed_Click;

                        this.ControlUp.Click -= ControlDown_Click;
                        this.ControlDown.Click -= ControlUp_Click;
                    }
                    else
                    {
                        this.ImgClosed.Click -= ImgClosed_Click;
                        this.ImgMidClosed.Click -= ImgMidClosed_Click;
                        this.ImgMidOpened.Click -= ImgMidOpened_Click;
                        this.ImgOpened.Click -= ImgOpened_Click;

                        this.ControlUp.Click -= ControlUp_Click;
                        this.ControlDown.Click -= ControlDown_Click;
                    }

                    this.ImgMiddle.Click -= ImgMiddle_Click;
                    this.ControlStop.Click -= ControlStop_Click;
                    this.ControlStop.LongClick -= ControlStop_LongClick;

                }
                catch
                {

                }
                try
                {
                    // Disposes the managed wrappers of the views, inflater and container held by
                    // this fragment.
                    view.Dispose();
                    Inflater.Dispose();
                    Container.Dispose();
                    ImgClosed.Dispose();
                    ImgMidClosed.Dispose();
                    ImgMiddle.Dispose();
                    ImgMidOpened.Dispose();
                    ImgOpened.Dispose();
                    ControlUp.Dispose();
                    ControlStop.Dispose();
                    ControlDown.Dispose();
                    ImgBlind.Dispose();
                    ImgButChangeView.Dispose();

                }
                catch
                {

                }
                try
                {


                    // Nulls the references, so that later calls such as selectImg or
                    // desactiveAllBackground hit their own catch blocks instead of using disposed
                    // objects.
                    view = null;
                    Inflater = null;
                    Container = null;
                    ImgClosed = null;
                    ImgMidClosed = null;
                    ImgMiddle = null;
                    ImgMidOpened = null;
                    ImgOpened = null;
                    ControlUp = null;
                    ControlStop = null;
                    ControlDown = null;
                    ImgBlind = null;
                    ImgButChangeView = null;
                }
                catch
                {

                }
                // Asks both the .NET and the Java runtime to collect, so the released wrappers and
                // their Java peers can be reclaimed.
                System.GC.Collect();
                Java.Lang.Runtime.GetRuntime().Gc();
            }
            catch
            {

            }
        }
    }
}
