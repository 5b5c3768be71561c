/*
 * Shows the control screen for one blind (persiana) window and turns button presses into commands
 * for it. OnCreateView restores the window, inflates one of two layouts chosen by the active view
 * code, and calls init to wire the buttons. Each command handler first refreshes the connection
 * state through ComunicacionesClase, then calls a linker and reports the outcome in a Toast. The
 * Up, Stop and Down handlers share counters that cap repeated presses of one control. init and
 * Dispose evaluate the same ControlDatabase check, so the handlers Dispose removes are the ones
 * init attached.
 */
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.OS;
using Android.Util;
using Android.Views;
using Android.Widget;
using Bralalia.Comunicaciones;
using Bralalia.Linkers.Calibration;
using Bralalia.Linkers.Window;
using Core.Environment;
using Core.Errors;
using Java.Security;
using Modelo.Control_Configuration;
using Modelo.DeviceWifi;
using Modelo.Schema;
using Modelo.Servicios;
using Modelo.Views;
using Modelo.Ventanas;
using System;
using System.Threading;
using AndroidX.AppCompat.Widget;
using AndroidX.Fragment.App;
using System.Timers;
using Newtonsoft.Json;

namespace Bralalia.Services.Window.Essential.Persiana
{
    public class ServicesFragmentPersiana : AndroidX.Fragment.App.Fragment
    {
        /// <summary>
        /// The two image buttons and the three control buttons are found in init and released in
        /// Dispose.
        /// </summary>
        public AppCompatImageButton ImgClosed, ImgOpened, ControlUp, ControlStop, ControlDown;
        /// <summary>
        /// Drawable resource id, set in init, used to highlight whichever image button sent the
        /// last successful command.
        /// </summary>
        public int BgPersianaColor;
        /// <summary>
        /// Window this screen commands; its Id_Window selects the DeviceWifi record whose Ssid
        /// decides the local flag passed to the linkers.
        /// </summary>
        public VentanaTable ventana;
        /// <summary>
        /// Holds the inflated layout, also passed to init; Dispose releases it and sets it to null.
        /// </summary>
        public View view;
        /// <summary>
        /// Captured from the host Activity in init; every Toast and string lookup here goes through
        /// it.
        /// </summary>
        public Activity activity;
        int ui;
        LayoutInflater Inflater;
        ViewGroup Container;
        Bundle SavedInstanceState;
        /// <summary>
        /// Active layout code: "S3_AA" selects PersianaHomePageCyanFragment and anything else
        /// selects PersianaHomePageCyanFragment2, stored as "S3_AB".
        /// </summary>
        public string Code_View;
        public System.Timers.Timer timer;
        /// <summary>
        /// Successful sends in a row for each control since one of the other two last succeeded.
        /// </summary>
        int Ind_Upping, Ind_Downing, Ind_Stopping;
        /// <summary>
        /// Gates for the Up, Down and Stop handlers; a false gate makes that handler ignore presses
        /// until another control succeeds.
        /// </summary>
        bool Upping = true, Downing = true, Stopping = true;
        public ServicesFragmentPersiana()
        {
            ventana = null;
        }
        public ServicesFragmentPersiana(VentanaTable ventana)
        {
            this.ventana = ventana;
            // Also kept in Arguments, so a fragment that the system recreates finds its window again.
            Arguments = new Bundle();
            Arguments.PutString("ventana", JsonConvert.SerializeObject(ventana));
        }
        public override void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater)
        {
            try
            {
                inflater.Inflate(Resource.Menu.menuBefore, menu);
            }
            catch
            {
                // Falls back to the base menu handling on failure.
                base.OnCreateOptionsMenu(menu, inflater);
            }
        }
        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            try
            {
                if (item.ItemId == Resource.Id.itemBlick)
                {
                    return changeView();
                }
                else
                {
                    return base.OnOptionsItemSelected(item);
                }
            }
            catch
            {
                return false;
            }
        }
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            try
            {
                // ??= only reads Arguments when the field is null, as it is after the
                // parameterless constructor; the JSON written by the other constructor is turned
                // back into a VentanaTable here.
                ventana ??= JsonConvert.DeserializeObject<VentanaTable>(Arguments.GetString("ventana"));
                Inflater = inflater;
                Container = container;
                SavedInstanceState = savedInstanceState;
                // Needed so the menuBefore menu is shown and OnOptionsItemSelected is called for
                // it.
                HasOptionsMenu = true;
                // The layout choice is read from ViewsDatabase on every creation, so after
                // changeView saves a new code the rebuilt view picks up the other layout.
                Code_View = ViewsDatabase.GetDatabase().GetActive();
                // A null code makes the ?. result null, which is not equal to "S3_AA", so the else
                // branch runs and the code becomes "S3_AB".
                if (Code_View?.Trim() == "S3_AA")
                {
                    Code_View = "S3_AA";
                    view = Inflater.Inflate(Resource.Layout.PersianaHomePageCyanFragment, Container, false); ;
                }
                else
                {
                    Code_View = "S3_AB";
                    view = Inflater.Inflate(Resource.Layout.PersianaHomePageCyanFragment2, Container, false); ;
                }
                // init's bool result is not checked, so the view is returned even when wiring
                // failed partway.
                init(view);
                return view;
            }
            catch
            {
                // Falls back to the base view creation on failure.
                return base.OnCreateView(inflater, container, savedInstanceState);
            }

        }
        public override void OnDestroy()
        {
            try
            {
                // The base is called first and Dispose second, so the view and buttons are
                // released only after the base teardown.
                base.OnDestroy();
                Dispose();
            }
            catch
            {
            }
        }
        public override void OnResume()
        {
            base.OnResume();
        }
        public override void OnPause()
        {
            base.OnPause();
        }

        /// <summary>
        /// Flips the active code between "S3_AA" and "S3_AB" and saves it before rebuilding,
        /// because OnCreateView reads the code from ViewsDatabase, not from this field.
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

                // Detaching and then attaching the same fragment in one transaction destroys its
                // view and runs OnCreateView again, which inflates the other layout.
                AndroidX.Fragment.App.FragmentTransaction f = FragmentManager.BeginTransaction();
                f.Detach(this);
                f.Attach(this);
                f.Commit();
                return true;
            }
            catch
            {
                Toast.MakeText(activity, clsErrorCode.getErrorMessage(791), ToastLength.Long).Show();
                return false;
            }
        }
        /// <summary>
        /// A long press on Stop starts calibration through LinkerCalibration; unlike a normal click
        /// it is not gated by Stopping and does not touch the counters.
        /// </summary>
        private void ControlStop_LongClick(object sender, View.LongClickEventArgs e)
        {
            try
            {
                ComunicacionesClase.ComprobarComunicaciones();
                if (ComunicacionesClase.isConexion())
                {
                    // On failure the linker's Error_Message is shown; on success the
                    // CALIBRATION_MODE string is shown.
                    if (!LinkerCalibration.ControlStop_LongClick(ventana))
                    {
                        Toast.MakeText(activity, LinkerCalibration.Error_Message, ToastLength.Long).Show();
                    }
                    else
                    {
                        Toast.MakeText(activity, activity.GetString(Resource.String.CALIBRATION_MODE), ToastLength.Long).Show();
                    }
                }
                else
                {
                    Toast.MakeText(activity, clsErrorCode.getErrorMessage(755), ToastLength.Long).Show();
                }
            }
            catch
            {
                Toast.MakeText(activity, clsErrorCode.getErrorMessage(751), ToastLength.Long).Show();
            }
        }

        /// <summary>
        /// Sends the down command for the window (the same call as ControlDown_Click) and, on
        /// success, clears both image backgrounds before highlighting ImgClosed. These image
        /// handlers are not gated by the counters.
        /// </summary>
        private void ImgClosed_Click(object sender, EventArgs e)
        {
            try
            {
                ComunicacionesClase.ComprobarComunicaciones();
                if (ComunicacionesClase.isConexion())
                {
                    // The second argument is true or false depending on whether isLocal accepts
                    // the window's stored Ssid.
                    if (!LinkerPersianaWindow.ControlDown_Click(ventana, ComunicacionesClase.isLocal(DeviceWifiDatabase.GetDatabase().Get(ventana.Id_Window).Ssid)))
                    {
                        Toast.MakeText(activity, LinkerPersianaWindow.Error_Message, ToastLength.Long).Show();
                    }
                    else
                    {
                        desactiveAllBackground();
                        ImgClosed.SetBackgroundResource(BgPersianaColor);
                    }
                }
                else
                {
                    Toast.MakeText(activity, clsErrorCode.getErrorMessage(755), ToastLength.Long).Show();
                }
            }
            catch
            {
            }
        }
        /// <summary>
        /// Sends the up command, the same linker call as ControlUp_Click, and on success highlights
        /// ImgOpened after clearing both images.
        /// </summary>
        private void ImgOpened_Click(object sender, EventArgs e)
        {
            try
            {
                ComunicacionesClase.ComprobarComunicaciones();
                if (ComunicacionesClase.isConexion())
                {
                    if (!LinkerPersianaWindow.ControlUp_Click(ventana, ComunicacionesClase.isLocal(DeviceWifiDatabase.GetDatabase().Get(ventana.Id_Window).Ssid)))
                    {
                        Toast.MakeText(activity, LinkerPersianaWindow.Error_Message, ToastLength.Long).Show();
                    }
                    else
                    {
                        desactiveAllBackground();
                        ImgOpened.SetBackgroundResource(BgPersianaColor);
                    }
                }
                else
                {
                    Toast.MakeText(activity, clsErrorCode.getErrorMessage(755), ToastLength.Long).Show();
                }
            }
            catch
            {

            }
        }

        /// <summary>
        /// Counter example: Ind_Upping starts at 0, and the test runs before the increment. Presses
        /// 1 to 6 see 0 to 5 and pass. Press 7 sees 6, clears Upping, still sends, and leaves the
        /// counter at 7. Press 8 is ignored.
        /// </summary>
        private void ControlUp_Click(object sender, EventArgs e)
        {
            try
            {
                if (Upping)
                {
                    ComunicacionesClase.ComprobarComunicaciones();
                    if (ComunicacionesClase.isConexion())
                    {
                        if (!LinkerPersianaWindow.ControlUp_Click(ventana, ComunicacionesClase.isLocal(DeviceWifiDatabase.GetDatabase().Get(ventana.Id_Window).Ssid)))
                        {
                            Toast.MakeText(activity, LinkerPersianaWindow.Error_Message, ToastLength.Long).Show();
                        }
                        else
                        {
                            // Only successful sends reach here, so a failed command or a lost
                            // connection neither counts toward the cap nor resets the other
                            // controls.
                            if(Ind_Upping > 5)
                            {
                                Upping = false;
                            }
                            Ind_Upping = Ind_Upping + 1;
                            // Any successful Up reopens Stop and Down and zeroes their counters,
                            // so the cap applies only to consecutive presses of one control.
                            Stopping = true;
                            Ind_Stopping = 0;
                            Downing = true;
                            Ind_Downing = 0;
                        }
                    }
                    else
                    {
                        Toast.MakeText(activity, clsErrorCode.getErrorMessage(755), ToastLength.Long).Show();
                    }
                }
            }
            catch
            {
                Toast.MakeText(activity, clsErrorCode.getErrorMessage(751), ToastLength.Long).Show();
            }
        }
        /// <summary>
        /// Stop follows the same capped scheme as Up: up to seven successful sends in a row, and
        /// success reopens Up and Down.
        /// </summary>
        private void ControlStop_Click(object sender, EventArgs e)
        {
            try
            {
                if(Stopping)
                {
                    ComunicacionesClase.ComprobarComunicaciones();
                    if (ComunicacionesClase.isConexion())
                    {
                        if (!LinkerPersianaWindow.ControlStop_Click(ventana, ComunicacionesClase.isLocal(DeviceWifiDatabase.GetDatabase().Get(ventana.Id_Window).Ssid)))
                        {
                            Toast.MakeText(activity, LinkerPersianaWindow.Error_Message, ToastLength.Long).Show();
                        }
                        else
                        {
                            if (Ind_Stopping > 5)
                            {
                                Stopping = false;
                            }
                            Ind_Stopping = Ind_Stopping + 1;
                            Upping = true;
                            Ind_Upping = 0;
                            Downing = true;
                            Ind_Downing = 0;
                        }
                    }
                    else
                    {
                        Toast.MakeText(activity, clsErrorCode.getErrorMessage(755), ToastLength.Long).Show();
                    }
                }
                
            }
            catch
            {
                Toast.MakeText(activity, clsErrorCode.getErrorMessage(751), ToastLength.Long).Show();
            }
        }
        /// <summary>
        /// Down mirrors Up and Stop: up to seven successful sends in a row, and success resets the
        /// other two gates and counters.
        /// </summary>
        private void ControlDown_Click(object sender, EventArgs e)
        {
            try
            {
                if (Downing)
                {
                    ComunicacionesClase.ComprobarComunicaciones();
                    if (ComunicacionesClase.isConexion())
                    {
                        if (!LinkerPersianaWindow.ControlDown_Click(ventana, ComunicacionesClase.isLocal(DeviceWifiDatabase.GetDatabase().Get(ventana.Id_Window).Ssid)))
                        {
                            Toast.MakeText(activity, LinkerPersianaWindow.Error_Message, ToastLength.Long).Show();
                        }
                        else
                        {
                            if (Ind_Downing > 5)
                            {
                                Downing = false;
                            }
                            Ind_Downing = Ind_Downing + 1;
                            Upping = true;
                            Ind_Upping = 0;
                            Stopping = true;
                            Ind_Stopping = 0;

                        }
                    }
                    else
                    {
                        Toast.MakeText(activity, clsErrorCode.getErrorMessage(755), ToastLength.Long).Show();
                    }
                }
            }
            catch
            {
                Toast.MakeText(activity, clsErrorCode.getErrorMessage(751), ToastLength.Long).Show();
            }
        }

        /// <summary>
        /// Calibration commands run only when isLocal accepts the window's Ssid; otherwise error
        /// 792 is shown. With no connection, error 755 is shown instead.
        /// </summary>
        private void CalibrationStart_Click(object sender, EventArgs e)
        {
            try
            {
                ComunicacionesClase.ComprobarComunicaciones();
                if (ComunicacionesClase.isConexion())
                {
                    if (ComunicacionesClase.isLocal(DeviceWifiDatabase.GetDatabase().Get(ventana.Id_Window).Ssid))
                    {
                        // The mode message is shown before the linker call, so it appears even if
                        // the call then fails and its Error_Message follows.
                        Toast.MakeText(activity, activity.GetString(Resource.String.START_CALIBRATION_MODE), ToastLength.Long).Show();
                        // The literal true is passed where the movement handlers pass the isLocal
                        // result, since this branch runs only when isLocal was true.
                        if (!LinkerCalibrationEssential.CalibrationStart_Click(ventana, true))
                        {
                            Toast.MakeText(activity, LinkerCalibrationEssential.Error_Message, ToastLength.Long).Show();
                        }
                    }
                    else
                    {
                        Toast.MakeText(activity, clsErrorCode.getErrorMessage(792), ToastLength.Long).Show();
                    }
                }
                else
                {
                    Toast.MakeText(activity, clsErrorCode.getErrorMessage(755), ToastLength.Long).Show();
                }
            }
            catch
            {
                Toast.MakeText(activity, "Error Inesperado", ToastLength.Long).Show();
            }
        }
        /// <summary>
        /// Same flow as CalibrationStart_Click, calling CalibrationEnd_Click with the
        /// END_CALIBRATION_MODE message.
        /// </summary>
        private void CalibrationEnd_Click(object sender, EventArgs e)
        {
            try
            {
                ComunicacionesClase.ComprobarComunicaciones();
                if (ComunicacionesClase.isConexion())
                {
                    if (ComunicacionesClase.isLocal(DeviceWifiDatabase.GetDatabase().Get(ventana.Id_Window).Ssid))
                    {
                        Toast.MakeText(activity, activity.GetString(Resource.String.END_CALIBRATION_MODE), ToastLength.Long).Show();
                        if (!LinkerCalibrationEssential.CalibrationEnd_Click(ventana, true))
                        {
                            Toast.MakeText(activity, LinkerCalibrationEssential.Error_Message, ToastLength.Long).Show();
                        }
                    }
                    else
                    {
                        Toast.MakeText(activity, clsErrorCode.getErrorMessage(792), ToastLength.Long).Show();
                    }
                }
                else
                {
                    Toast.MakeText(activity, clsErrorCode.getErrorMessage(755), ToastLength.Long).Show();
                }
            }
            catch
            {
                Toast.MakeText(activity, "Error Inesperado", ToastLength.Long).Show();
            }
        }
        /// <summary>
        /// Same flow as CalibrationStart_Click, calling CalibrationReset_Click with the
        /// RESET_CALIBRATION_MODE message.
        /// </summary>
        private void CalibrationReset_Click(object sender, EventArgs e)
        {
            try
            {
                ComunicacionesClase.ComprobarComunicaciones();
                if (ComunicacionesClase.isConexion())
                {
                    if (ComunicacionesClase.isLocal(DeviceWifiDatabase.GetDatabase().Get(ventana.Id_Window).Ssid))
                    {
                        Toast.MakeText(activity, activity.GetString(Resource.String.RESET_CALIBRATION_MODE), ToastLength.Long).Show();
                        if (!LinkerCalibrationEssential.CalibrationReset_Click(ventana, true))
                        {
                            Toast.MakeText(activity, LinkerCalibrationEssential.Error_Message, ToastLength.Long).Show();
                        }
                    }
                    else
                    {
                        Toast.MakeText(activity, clsErrorCode.getErrorMessage(792), ToastLength.Long).Show();
                    }
                }
                else
                {
                    Toast.MakeText(activity, clsErrorCode.getErrorMessage(755), ToastLength.Long).Show();
                }

            }
            catch
            {
                Toast.MakeText(activity, "Error Inesperado", ToastLength.Long).Show();
            }
        }

        /// <summary>
        /// Wires every button of the inflated layout. It returns false if a lookup or subscription
        /// throws, and the subscriptions made before the throw stay in place.
        /// </summary>
        private bool init(View view)
        {
            try
            {
                this.view = view;
                // Kept in a field so the handlers can show Toasts and read strings through it.
                activity = Activity;

                BgPersianaColor = Resource.Drawable.round_window_options_button_seven;

                ImgClosed = view.FindViewById<AppCompatImageButton>(Resource.Id.imgbtn_persiana_closed);
                ImgOpened = view.FindViewById<AppCompatImageButton>(Resource.Id.imgbtn_persiana_opened);
                ControlUp = view.FindViewById<AppCompatImageButton>(Resource.Id.controlUp);
                ControlStop = view.FindViewById<AppCompatImageButton>(Resource.Id.controlStop);
                ControlDown = view.FindViewById<AppCompatImageButton>(Resource.Id.controlDown);

                // When this check passes, handlers are crossed: ImgClosed and Down send the up
                // command, ImgOpened and Up send the down command. Otherwise each button sends its
                // own direction. Stop and the calibration buttons are wired the same way in both
                // cases.
                if (ControlDatabase.GetDatabase().Existe(clsEnvironment.Id, clsEnvironment.Home))
                {
                    // In this branch a successful press on ImgClosed runs ImgOpened_Click, so
                    // ImgOpened is the image that gets highlighted.
                    ImgClosed.Click += ImgOpened_Click;
                    ImgOpened.Click += ImgClosed_Click;
                    ControlUp.Click += ControlDown_Click;
                    ControlDown.Click += ControlUp_Click;
                }
                else
                {
                    ImgClosed.Click += ImgClosed_Click;
                    ImgOpened.Click += ImgOpened_Click;
                    ControlUp.Click += ControlUp_Click;
                    ControlDown.Click += ControlDown_Click;
                }
                // Stop carries two handlers: a short click sends Stop and a long click enters
                // calibration.
                ControlStop.Click += ControlStop_Click;
                ControlStop.LongClick += ControlStop_LongClick;
                view.FindViewById<Button>(Resource.Id.calibrationStart).Click += CalibrationStart_Click;
                view.FindViewById<Button>(Resource.Id.calibrationEnd).Click += CalibrationEnd_Click;
                view.FindViewById<Button>(Resource.Id.calibrationReset).Click += CalibrationReset_Click;
                return true;
            }
            catch
            {
                return false;
            }
        }
        /// <summary>
        /// Resets both image buttons to a transparent color so that only the one the caller
        /// highlights next shows BgPersianaColor.
        /// </summary>
        private void desactiveAllBackground()
        {
            try
            {
                ImgClosed.SetBackgroundColor(Color.Transparent);
                ImgOpened.SetBackgroundColor(Color.Transparent);
            }
            catch
            {

            }
        }
        public void selectImg(int Position)
        {

        }
        /// <summary>
        /// Called from OnDestroy. It unsubscribes handlers, disposes the views, and clears the
        /// fields, each stage in its own try so a failure in one stage does not skip the stages
        /// after it.
        /// </summary>
        public void Dispose()
        {
            try
            {
                try
                {
                    // Must give the same answer as in init, because removing a handler that was
                    // never attached leaves the attached one in place.
                    if (ControlDatabase.GetDatabase().Existe(clsEnvironment.Id, clsEnvironment.Home))
                    {
                        ImgClosed.Click -= ImgOpened_Click;
                        ImgOpened.Click -= ImgClosed_Click;
                        ControlUp.Click -= ControlDown_Click;
                        ControlDown.Click -= ControlUp_Click;
                    }
                    else
                    {
                        ImgClosed.Click -= ImgClosed_Click;
                        ImgOpened.Click -= ImgOpened_Click;
                        ControlUp.Click -= ControlUp_Click;
                        ControlDown.Click -= ControlDown_Click;
                    }

                    ControlStop.Click -= ControlStop_Click;
                    ControlStop.LongClick -= ControlStop_LongClick;
                }
                catch
                {

                }
                try
                {
                    // The Java-backed views, inflater and container are disposed before their
                    // fields are set to null, which drops the managed references.
                    view.Dispose();
                    Inflater.Dispose();
                    Container.Dispose();
                    ImgClosed.Dispose();
                    ImgOpened.Dispose();
                    ControlUp.Dispose();
                    ControlStop.Dispose();
                    ControlDown.Dispose();

                }
                catch
                {

                }
                try
                {
                    view = null;
                    Inflater = null;
                    Container = null;
                    ImgClosed = null;
                    ImgOpened = null;
                    ControlUp = null;
                    ControlStop = null;
                    ControlDown = null;

                }
                catch
                {

                }
                // After the references are cleared, a collection is requested on the .NET side and
                // then on the Java runtime.
                GC.Collect();
                Java.Lang.Runtime.GetRuntime().Gc();

            }
            catch
            {
            }
        }
    }
}
