/*
 * The same switch-and-button lock control as the single-window fragment, but it is built for a
 * room and sends the lock command to several windows. The room record is passed to the constructor
 * and kept as JSON in Arguments, and OnCreateView restores it if needed. While the switch is on, a
 * click reads the room's schema rows, filtered by room id and by clsEnvironment Home and Id. For
 * each window whose services include "S8", it restarts the animation and calls
 * LinkerLock.Lock_Click with a local flag taken from that window's Ssid. A false result produces a
 * toast and the loop goes on, but an exception ends the loop. Cleanup through Dispose matches the
 * single-window fragment.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Android.Runtime;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Views.Animations;
using Android.Widget;
using AndroidX.Fragment.App;
using AndroidX.AppCompat.Widget;

using Bralalia.Comunicaciones;
using Bralalia.Linkers.Lock;
using Core.Errors;
using Modelo.DeviceWifi;
using Modelo.Ventanas;
using Modelo.Habitaciones;
using Modelo.Schema;
using Modelo.Servicios;
using Newtonsoft.Json;

namespace Bralalia.Services.Window.Cerradura {
    class ServicesFragmentCerraduraRoom : AndroidX.Fragment.App.Fragment {
        public Switch SwitchControl;
        public AppCompatImageButton ControlOpenLock;

        public HabitacionTable habitacion;
        /// <summary>
        /// The click handler never reads this field. It declares a local variable with the same
        /// name for each window, and the field is assigned only null, in the parameterless
        /// constructor.
        /// </summary>
        public VentanaTable ventana;

        public View view;
        public Activity activity;

        public bool SwitchChecked;

        /// <summary>
        /// The room is left null so that OnCreateView deserializes it from Arguments.
        /// </summary>
        public ServicesFragmentCerraduraRoom() {
            ventana = null;
        }

        public ServicesFragmentCerraduraRoom(HabitacionTable habitacion) {
            this.habitacion = habitacion;
            // Also kept in Arguments, so a fragment that the system recreates finds its room again.
            Arguments = new Bundle();
            Arguments.PutString("habitacion", JsonConvert.SerializeObject(habitacion));
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState) {
            try {
                // The room is deserialized only when the constructor did not supply it.
                habitacion ??= JsonConvert.DeserializeObject<HabitacionTable>(Arguments.GetString("habitacion"));
                view = inflater.Inflate(Resource.Layout.fragment_control_open_lock, container, false);
                init(view);
                return view;
            } catch {
                // On failure the fragment shows no view instead of trying again.
                return null;
            }
        }

        public override void OnDestroy() {
            try {
                base.OnDestroy();
                // Dispose releases the views and handlers after the base lifecycle call.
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

            // The checked state sets both the button image and SwitchChecked, the gate for the
            // click handler.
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
                    ComunicacionesClase.ComprobarComunicaciones();

                    if (ComunicacionesClase.isConexion()) {

                        // ToList materializes the rows before the loop. If the room has no rows,
                        // no command is sent and no toast appears.
                        List<SchemaTable> schema_list = SchemaDatabase.GetDatabase().GetAllByHabitacion(this.habitacion.Id_Room, Core.Environment.clsEnvironment.Home, Core.Environment.clsEnvironment.Id).ToList();
                        foreach (SchemaTable schemaTable in schema_list) {
                            // If no window record exists, IsS8Service throws and the catch below
                            // skips every remaining window.
                            VentanaTable ventana = VentanaDatabase.GetDatabase().Get(schemaTable.Id_Window);
                            if (this.IsS8Service(ventana)) {
                                // The animation is restarted once per qualifying window. With
                                // three S8 windows it is reset three times, so the user sees one
                                // running animation.
                                InitAnimation();
                                // Each window gets its own local-or-remote flag from its own Ssid.
                                // Every false result queues its own toast, so two failures show
                                // two messages.
                                if (!LinkerLock.Lock_Click(ventana, ComunicacionesClase.isLocal(DeviceWifiDatabase.GetDatabase().Get(ventana.Id_Window).Ssid))) {
                                    Toast.MakeText(activity, LinkerLock.Error_Message, ToastLength.Long).Show();
                                }
                            }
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
                // An exception aborts the loop partway through. Commands already sent to earlier
                // windows are not undone, and the code 751 message appears once.
                Toast.MakeText(activity, clsErrorCode.getErrorMessage(751), ToastLength.Long).Show();
            }
        }

        bool init(View view) {
            try {
                this.view = view;
                this.activity = Activity;

                SwitchControl = view.FindViewById<Switch>(Resource.Id.switch_control);
                ControlOpenLock = view.FindViewById<AppCompatImageButton>(Resource.Id.img_control_open_lock);

                // The first image follows the switch's Activated state and does not depend on
                // SwitchChecked.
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
        /// Returns false rather than throwing when the button is null.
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
            ani.Reset();
            this.ControlOpenLock.ClearAnimation();
            this.ControlOpenLock.StartAnimation(ani);
        }

        /// <summary>
        /// Does a linear scan with an exact, case-sensitive comparison and stops at the first
        /// match. For services S1, S8, S3 it returns true on the second item; an empty list gives
        /// false.
        /// </summary>
        public bool IsS8Service(VentanaTable ventana) {
            bool service_s8 = false;

            var services = new clsService(ventana).Services.getServices(ventana.Id_Window);
            foreach (ServicioTable service in services) {
                if (service.Id_Service == "S8") {
                    service_s8 = true;
                    break;
                }
            }

            return service_s8;
        }

        /// <summary>
        /// Unhooks the handlers first, then disposes the views, then nulls the fields.
        /// </summary>
        public void Dispose() {
            try {
                // Every step has its own empty catch, so a null field does not stop the cleanup
                // that follows.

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

                // Forces collection in both the .NET and Java runtimes once the references are
                // gone.
                System.GC.Collect();
                Java.Lang.Runtime.GetRuntime().Gc();
            }
            catch { }
        }

    }
}
