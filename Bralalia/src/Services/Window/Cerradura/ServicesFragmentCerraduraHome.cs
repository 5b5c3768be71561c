/*
 * Shows a lock control page with an enable switch and an open button; the button sends a lock
 * command to every window of the current home that offers service "S8". OnCreateView inflates the
 * layout, and init looks up the switch and button and attaches their handlers. The switch handler
 * keeps SwitchChecked and the button image in step with the switch. The click handler reads
 * SwitchChecked before doing anything. OnDestroy calls Dispose, which detaches the handlers,
 * disposes the views and clears the references.
 */
using Android.App;
using Android.Graphics;
using Android.Views.Animations;
using AndroidX.AppCompat.App;
using Android.Content;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.Widget;
using Bralalia.Comunicaciones;
using Bralalia.Linkers.Lock;
using Bralalia.Linkers.Window;
using Core.Environment;
using Core.Errors;
using Modelo.Control_Configuration;
using Modelo.DeviceWifi;
using Modelo.Schema;
using Modelo.Servicios;
using Modelo.Viviendas;
using Modelo.Habitaciones;
using Modelo.Views;
using Modelo.Ventanas;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Bralalia.Services.Window.Cerradura
{
    class ServicesFragmentCerraduraHome : AndroidX.Fragment.App.Fragment
    {
        public Switch SwitchControl;
        public AppCompatImageButton ControlOpenLock;
        public ViviendaTable home;
        public HabitacionTable habitacion;
        public VentanaTable ventana;
        public View view;
        public Activity activity;
        /// <summary>
        /// Set only by SwitchControl_CheckedChange. It starts false, so open clicks only show the
        /// "switch off" message until the user turns the switch on in this view.
        /// </summary>
        public bool SwitchChecked;
        public ServicesFragmentCerraduraHome()
        {
            ventana = null;
        }
        /// <summary>
        /// Stores the home passed in. The click handler does not read this field; it takes the home
        /// from clsEnvironment.Home.
        /// </summary>
        public ServicesFragmentCerraduraHome(ViviendaTable home)
        {
            this.home = home;
            
        }
        /// <summary>
        /// Returns the inflated layout after init has wired it. If anything throws, the base view
        /// is returned instead and no handlers are attached.
        /// </summary>
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            try
            {
                view = inflater.Inflate(Resource.Layout.CerraduraHomePageFragment, container, false);
                init(view);
                return view;
            }
            catch
            {
                // Falls back to the default view when inflating fails.
                return base.OnCreateView(inflater, container, savedInstanceState);
            }
            
        }
        /// <summary>
        /// The fragment is torn down first and Dispose runs after it. Any exception from either
        /// step is swallowed so destruction always completes.
        /// </summary>
        public override void OnDestroy()
        {
            try
            {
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
        /// Swaps the button image to the activated or plain lock drawable and records the new state
        /// in SwitchChecked. It then shows a short toast with the on or off text to match.
        /// </summary>
        private void SwitchControl_CheckedChange(object sender, CompoundButton.CheckedChangeEventArgs e)
        {
            string Message_Inactivity = GetString(Resource.String.SERVICES_LOCK_SWITCH_OFF);
            string Message_Activated = GetString(Resource.String.SERVICES_LOCK_SWITCH_ON);

            if (e.IsChecked)
            {
                ChangeImgActivated(Resource.Drawable.open_lock_activated);
                SwitchChecked = true;
            }
            else
            {
                ChangeImgActivated(Resource.Drawable.open_lock);
                SwitchChecked = false;
            }
            using (Toast toast = Toast.MakeText(activity, e.IsChecked ? Message_Activated : Message_Inactivity, ToastLength.Short))
            {
                toast.Show();
            }
        }
        /// <summary>
        /// When the switch is on and a connection is available, this walks every schema entry of
        /// the current home and sends a lock command to each window that has service "S8". Error
        /// 755 is shown when there is no connection, and error 751 is shown for any exception.
        /// </summary>
        private void ControlOpenLock_Click(object sender, EventArgs e)
        {
            try
            {
                if (SwitchChecked)
                {
                    ComunicacionesClase.ComprobarComunicaciones();
                    if (ComunicacionesClase.isConexion())
                    {                         
                        // The schema list is taken from clsEnvironment.Home, so each matching
                        // window in the active home is commanded, not only one window.
                        List<SchemaTable> allSchema = SchemaDatabase.GetDatabase().GetAllByHome(clsEnvironment.Home).ToList();

                        foreach (var item in allSchema)
                        {
                            VentanaTable ventana = VentanaDatabase.GetDatabase().Get(item.Id_Window);
                            // Windows without an "S8" service are skipped silently. The animation
                            // plays once for each matching window, just before its command is
                            // sent.
                            if (IsS8Service(ventana))
                            {
                                InitAnimation();
                                // The second argument is true when ComunicacionesClase.isLocal
                                // accepts the SSID stored for this window's device. A failure for
                                // one window shows LinkerLock.Error_Message and the loop goes on
                                // to the next window.
                                if (!LinkerLock.Lock_Click(ventana, ComunicacionesClase.isLocal(DeviceWifiDatabase.GetDatabase().Get(ventana.Id_Window).Ssid)))
                                {
                                    Toast.MakeText(activity, LinkerLock.Error_Message, ToastLength.Long).Show();
                                }
                            }
                        }
                    }
                    else
                    {
                        Toast.MakeText(activity, clsErrorCode.getErrorMessage(755), ToastLength.Long).Show();
                    }
                    
                }
                else
                {
                    string Message_Inactivity = GetString(Resource.String.SERVICES_LOCK_SWITCH_OFF);
                    using (Toast toast = Toast.MakeText(activity, Message_Inactivity, ToastLength.Short))
                    {
                        toast.Show();
                    }
                }
                
            }
            catch
            {
                Toast.MakeText(activity, clsErrorCode.getErrorMessage(751), ToastLength.Long).Show();
            }
        }
        /// <summary>
        /// Caches the view and the host activity, which the toasts and animations use later, then
        /// finds the two controls. Returns false if any step throws, for example when an id is
        /// missing from the layout, and in that case the handlers may not be attached.
        /// </summary>
        private bool init(View view)
        {
            try
            {
                this.view = view;
                activity = Activity;
                SwitchControl = view.FindViewById<Switch>(Resource.Id.switchcontrol);
                ControlOpenLock = view.FindViewById<AppCompatImageButton>(Resource.Id.ControlOpenLock);
                // The first image follows the switch's Activated state rather than its Checked
                // state. SwitchChecked is not touched here.
                if (SwitchControl.Activated)
                {
                    ChangeImgActivated(Resource.Drawable.open_lock_activated);
                }
                else
                {
                    ChangeImgActivated(Resource.Drawable.open_lock);
                }
                SwitchControl.CheckedChange += SwitchControl_CheckedChange;
                ControlOpenLock.Click += ControlOpenLock_Click;
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Puts the given drawable resource on the open button. Returns false instead of throwing
        /// if the button is not yet set.
        /// </summary>
        public bool ChangeImgActivated(int Id_Activated)
        {
            try
            {
                int Chain_Id = Id_Activated;
                ControlOpenLock.SetImageResource(Chain_Id);
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Reloads the open animation each time it is called and clears any animation still
        /// running, so a repeated click restarts it from the beginning.
        /// </summary>
        private void InitAnimation()
        {
            Animation animacion1;
            animacion1 = AnimationUtils.LoadAnimation(activity, Resource.Animation.animationcerraduraopen);
            animacion1.Reset();
            ControlOpenLock.ClearAnimation();
            ControlOpenLock.StartAnimation(animacion1);
        }

        /// <summary>
        /// Builds a clsService for the window and scans its service list for the id "S8", stopping
        /// at the first match. Returns false when the list is empty.
        /// </summary>
        public bool IsS8Service(VentanaTable ventana)
        {
            bool Is_S8_Service = false;

            clsService clsService = new clsService(ventana);
            List<ServicioTable> Services = clsService.Services.getServices(ventana.Id_Window).ToList();

            foreach (var item in Services)
            {
                if (item.Id_Service == "S8")
                {
                    Is_S8_Service = true;
                    break;
                }
            }
            return Is_S8_Service;
        }

        /// <summary>
        /// The handlers are detached before the views are disposed, because they could not be
        /// reached afterwards. The fields are cleared after that and garbage collection is
        /// requested on both the .NET side and the Java side.
        /// </summary>
        public void Dispose()
        {
            try
            {
                // Each step has its own try so one failure does not skip the rest.
                try
                {
                    SwitchControl.CheckedChange -= SwitchControl_CheckedChange;
                    ControlOpenLock.Click -= ControlOpenLock_Click;
                }
                catch
                {

                }
                try
                {
                    view.Dispose();
                    SwitchControl.Dispose();
                    ControlOpenLock.Dispose();

                }
                catch
                {

                }
                try
                {
                    view = null;
                    SwitchControl = null;
                    ControlOpenLock = null;
                }
                catch
                {

                }
                GC.Collect();
                Java.Lang.Runtime.GetRuntime().Gc();
            }
            catch
            {
            }
        }
    }
}
