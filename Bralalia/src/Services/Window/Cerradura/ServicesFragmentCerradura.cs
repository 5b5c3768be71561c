/*
 * A fragment that lets the user arm a switch and then press an image button to send a lock command
 * for one window. The window's record is handed in at construction and is also kept as JSON in
 * Arguments. OnCreateView restores that record if needed, inflates the layout and calls init,
 * which wires the two handlers. The switch handler sets SwitchChecked and swaps the button image.
 * The click handler acts only while SwitchChecked is true: it checks communications, then calls
 * LinkerLock.Lock_Click with a local-or-remote flag derived from the window's stored Ssid.
 * OnDestroy then calls Dispose, which unhooks the handlers, disposes the views and forces garbage
 * collection.
 */
using System;

using Android.Runtime;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Views.Animations;
using Android.Widget;
using AndroidX.Fragment.App;
using AndroidX.AppCompat.Widget;

using Modelo.Ventanas;
using Bralalia.Comunicaciones;
using Bralalia.Linkers.Lock;
using Core.Errors;
using Modelo.DeviceWifi;
using Newtonsoft.Json;

namespace Bralalia.Services.Window.Cerradura {
    class ServicesFragmentCerradura : AndroidX.Fragment.App.Fragment {
        public Switch SwitchControl;
        public AppCompatImageButton ControlOpenLock;

        public View view;
        public VentanaTable ventana;
        public Activity activity;

        /// <summary>
        /// The gate read by the click handler. Only the switch handler sets it, and it starts
        /// false, so the button sends nothing until the user turns the switch on.
        /// </summary>
        public bool SwitchChecked;

        public ServicesFragmentCerradura() {
            // The window is left null so that OnCreateView reads it from Arguments; if no
            // Arguments were set, that read throws and OnCreateView takes its catch path.
            ventana = null;
        }

        public ServicesFragmentCerradura(VentanaTable ventana) {
            this.ventana = ventana;
            // Also kept in Arguments, so a fragment that the system recreates finds its window again.
            Arguments = new Bundle();
            Arguments.PutString("ventana", JsonConvert.SerializeObject(ventana));
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState) {
            try {
                // The ??= keeps an instance that came from the constructor and deserializes only
                // when the field is still null.
                ventana ??= JsonConvert.DeserializeObject<VentanaTable>(Arguments.GetString("ventana"));
                view = inflater.Inflate(Resource.Layout.fragment_control_open_lock, container, false);
                init(view);
                return view;
            } catch {
                // Any failure in restoring, inflating or init falls back to the base
                // implementation's view.
                return base.OnCreateView(inflater, container, savedInstanceState);
            }
        }

        public override void OnDestroy() {
            try {
                base.OnDestroy();
                // Dispose runs after base.OnDestroy and clears the views, so this instance cannot
                // serve its old view again.
                Dispose();
            } catch { }
        }
        public override void OnResume() {
            base.OnResume();
        }

        public override void OnPause() {
            base.OnPause();
        }

        void SwitchControl_CheckedChange(object sender, CompoundButton.CheckedChangeEventArgs e) {
            string StrToastOff = GetString(Resource.String.fragment_control_open_lock_info_wnd_off);
            string StrToastOn = GetString(Resource.String.fragment_control_open_lock_info_wnd_on);

            // The switch's checked state drives both the image and SwitchChecked, so the two stay
            // in step.
            if (e.IsChecked) {
                ChangeImgActivated(Resource.Drawable.control_open_window_lock_open_null);
                SwitchChecked = true;
            } else {
                ChangeImgActivated(Resource.Drawable.control_open_window_lock_close_null);
                SwitchChecked = false;
            }

            using (Toast toast = Toast.MakeText(activity, (e.IsChecked) ? StrToastOn : StrToastOff, ToastLength.Short)) {
                toast.Show();
            }
        }

        void ControlOpenLock_Click(object sender, EventArgs e) {
            try {
                if (SwitchChecked) {
                    // The communications check runs on every click, ahead of the isConexion and
                    // isLocal reads that follow.
                    ComunicacionesClase.ComprobarComunicaciones();

                    if (ComunicacionesClase.isConexion()) {

                        // The animation starts before the command is sent and is not stopped here,
                        // even when Lock_Click fails.
                        InitAnimation();
                        // The Ssid comes from the wifi record stored under this window's id, and
                        // isLocal turns it into the flag passed to Lock_Click. A false result
                        // shows LinkerLock.Error_Message; a missing record throws and ends in the
                        // code 751 toast.
                        if (!LinkerLock.Lock_Click(this.ventana, ComunicacionesClase.isLocal(DeviceWifiDatabase.GetDatabase().Get(this.ventana.Id_Window).Ssid))) {
                            Toast.MakeText(activity, LinkerLock.Error_Message, ToastLength.Long).Show();
                        }

                    } else {
                        Toast.MakeText(activity, clsErrorCode.getErrorMessage(755), ToastLength.Long).Show();
                    }
                    
                } else { // Si el switch está apagado no se pasa ningun mensaje, el listener simplemente responde y el switch no hace nada. Segurida añadida en el caso de ventanas a la intemperie sin control autonomo
                    string StrToastWindNotActive = GetString(Resource.String.fragment_control_open_lock_info_wnd_off);

                    using (Toast toast = Toast.MakeText(activity, StrToastWindNotActive, ToastLength.Short)) {
                        toast.Show();
                    }
                }

            } catch {
                // Any exception in the click path, including a null window or wifi record, shows
                // the message for code 751.
                Toast.MakeText(activity, clsErrorCode.getErrorMessage(751), ToastLength.Long).Show();
            }
        }

        /// <summary>
        /// Caches Activity for later toasts. The first image is chosen from the switch's Activated
        /// state, not from SwitchChecked. It returns false on failure, and OnCreateView does not
        /// read that result.
        /// </summary>
        bool init(View view) {
            try {
                this.view = view;
                this.activity = Activity;

                SwitchControl = view.FindViewById<Switch>(Resource.Id.switch_control);
                ControlOpenLock = view.FindViewById<AppCompatImageButton>(Resource.Id.img_control_open_lock);

                if (SwitchControl.Activated) {
                    ChangeImgActivated(Resource.Drawable.control_open_window_lock_open_activated);
                } else {
                    ChangeImgActivated(Resource.Drawable.control_open_window_lock_close_null);
                }

                SwitchControl.CheckedChange += SwitchControl_CheckedChange;
                ControlOpenLock.Click += ControlOpenLock_Click;

                return true;
            } catch {
                return false;
            }
        }
        
        /// <summary>
        /// Returns false instead of throwing when ControlOpenLock is null, for example after
        /// Dispose.
        /// </summary>
        public bool ChangeImgActivated(int Id_Activated) {
            try {
                int viewImgActivated = Id_Activated;

                ControlOpenLock.SetImageResource(viewImgActivated);
                return true;
            } catch {
                return false;
            }
        }

        void InitAnimation() {
            Animation ani = AnimationUtils.LoadAnimation(this.activity, Resource.Animation.fadeinoutrepeat);
            // Reset and ClearAnimation make a second click restart the animation from its
            // beginning.
            ani.Reset();
            this.ControlOpenLock.ClearAnimation();
            this.ControlOpenLock.StartAnimation(ani);
        }

        /// <summary>
        /// Order matters: handlers are unhooked before the views are disposed, and the fields are
        /// nulled afterward. Each group has its own catch, so a null field does not stop the steps
        /// after it.
        /// </summary>
        public void Dispose() {
            try {

                try {
                    this.SwitchControl.CheckedChange -= SwitchControl_CheckedChange;
                    this.ControlOpenLock.Click -= ControlOpenLock_Click;
                } catch { }

                try {
                    this.view.Dispose();
                    this.SwitchControl.Dispose();
                    this.ControlOpenLock.Dispose();
                }
                catch { }

                try {
                    this.view = null;
                    this.SwitchControl = null;
                    this.ControlOpenLock = null;
                } catch { }

                // Requests a collection in both the .NET and Java runtimes once the references
                // have been dropped.
                System.GC.Collect();
                Java.Lang.Runtime.GetRuntime().Gc();
            }
            catch { }
        }

    }
}
