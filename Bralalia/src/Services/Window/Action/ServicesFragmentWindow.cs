/*
 * Shows three image buttons that send open, close and stop commands for one window through the
 * static LinkerWindowAction, and reports each outcome in a Toast. OnCreateView gets the
 * VentanaTable back from Arguments when needed, inflates the layout and calls Init. Init looks up
 * the buttons, prepares LinkerWindowAction for the window and attaches one shared click handler to
 * all three buttons. The handler keeps a success counter and an enabled flag for each command, and
 * a success of any one command re-enables the other two and zeroes their counters. OnDestroy
 * detaches the handler and releases the views through Dispose.
 */
using AndroidX.AppCompat.Widget;
using AndroidX.Fragment.App;
using Bralalia.Linkers.Window;
using Bralalia.Comunicaciones;
using Modelo.Ventanas;
using Modelo.WindowConnection;
using Core.Errors;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using System;
using Newtonsoft.Json;

namespace Bralalia.Services.Window.Action
{
    public class ServicesFragmentWindow
        : Fragment
    {

        #region [ SECCION COMPONENTES ]

        #region [COMPONENTES VISUALES]

        public AppCompatImageButton BtnOpenOscilo;
        public AppCompatImageButton BtnCloseOscilo;
        public AppCompatImageButton BtnStopOscilo;

        #endregion

        #region [COMPONENTES NO VISUALES]

        public VentanaTable ventana;
        public View view;
        public Android.App.Activity activity;

        #endregion

        #region [COMPONENTES LOGICOS]

        /// <summary>
        /// Counts the successful sends of each command since one of the other two commands last
        /// succeeded. HandlerOscilo_Click compares each counter with 5 before incrementing it.
        /// </summary>
        private int Ind_Closing = 0;

        private int Ind_Opening = 0;

        private int Ind_Stopping = 0;

        /// <summary>
        /// Tells whether the matching button still sends its command. It is cleared once its
        /// counter passes 5 and set again when a different command succeeds. While it is false,
        /// clicks on that button send nothing and show no message.
        /// </summary>
        private bool Closing = true;

        private bool Opening = true;

        private bool Stopping = true;

        #endregion

        #endregion

        #region [ SECCION CONSTRUCTORES ]

        public ServicesFragmentWindow()
        {
            this.ventana = null;
        }

        /// <summary>
        /// Used when the caller creates the fragment for a known window. The parameterless
        /// constructor leaves ventana null, so OnCreateView must then find it in Arguments.
        /// </summary>
        public ServicesFragmentWindow(VentanaTable ventana)
        {
            this.ventana = ventana;
            // Also kept in Arguments, so a fragment that the system recreates finds its window again.
            Arguments = new Bundle();
            Arguments.PutString("ventana", JsonConvert.SerializeObject(ventana));
        }

        #endregion


        #region [SECCION MANEJO DE EVENTOS]

        /// <summary>
        /// Manejador de eventos despues de haber sido creada la vista
        /// </summary>
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            try
            {
                // Fills ventana only when it is null, which is the case for instances built by the
                // parameterless constructor. If Arguments is also null, the exception drops to the
                // catch.
                ventana ??= JsonConvert.DeserializeObject<VentanaTable>(Arguments.GetString("ventana"));
                this.view = inflater.Inflate(Resource.Layout.servicesfragment_window, container, false);

                // The false that Init returns on failure is ignored here, so the view is returned
                // even if a button lookup or the handler wiring failed.
                Init(view);

                return view;
            }
            catch (Exception)
            {
                // On failure the fragment is left without a view.
                return null;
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
        /// Manejador de eventos despues de haber sido destruida la vista
        /// </summary>
        public override void OnDestroy()
        {
            try
            {
                base.OnDestroy();
                // Runs after base.OnDestroy. An exception from either call is swallowed, so this
                // lifecycle method never throws.
                Dispose();
            }
            catch(System.Exception)
            {

            }
        }

        /// <summary>
        /// Manejador de eventos para el control de la ventana
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void HandlerOscilo_Click(object sender, EventArgs e)
        {
            try
            {
                AppCompatImageButton btn = (AppCompatImageButton)sender;
                // Refreshes the connection state before isConexion reads it. Without a connection
                // no command is sent, and the message for code 755 is shown instead.
                ComunicacionesClase.ComprobarComunicaciones();
                if (ComunicacionesClase.isConexion())
                {
                    // The sender is matched by reference against the stored buttons, so any sender
                    // that is neither the open button nor the close button takes the stop branch.
                    if (btn == this.BtnOpenOscilo)
                    {
                        if (Opening == true)
                        {
                            if (!LinkerWindowAction.Open_Click(ventana))
                            {
                                Toast.MakeText(this.activity, LinkerWindowAction.Error_Message, ToastLength.Long).Show();
                            }
                            else
                            {
                                Toast.MakeText(this.activity, GetString(Resource.String.windows_opening), ToastLength.Long).Show();

                                // The check runs before the increment, so starting from 0 the
                                // first six successes pass. On the seventh success in a row,
                                // windows_disabled is shown and Opening is cleared, so the eighth
                                // click does nothing until a close or a stop succeeds.
                                if (Ind_Opening > 5)
                                {
                                    Opening = false;
                                    Toast.MakeText(this.activity, GetString(Resource.String.windows_disabled), ToastLength.Long).Show();
                                }
                                Ind_Opening++;

                                // A successful open re-arms the other two commands and restarts
                                // their counts.
                                Closing = true;
                                Ind_Closing = 0;

                                Stopping = true;
                                Ind_Stopping = 0;
                            }
                        }

                    }
                    else if (btn == this.BtnCloseOscilo)
                    {
                        if (Closing == true)
                        {
                            if (!LinkerWindowAction.Close_Click(ventana))
                            {
                                Toast.MakeText(this.activity, LinkerWindowAction.Error_Message, ToastLength.Long).Show();
                            }
                            else
                            {
                                Toast.MakeText(this.activity, GetString(Resource.String.windows_closing), ToastLength.Long).Show();
                                // Follows the same rule as opening: the seventh successful close
                                // in a row disables the close button.
                                if (Ind_Closing > 5)
                                {
                                    Closing = false;
                                    Toast.MakeText(this.activity, GetString(Resource.String.windows_disabled), ToastLength.Long).Show();
                                }
                                Ind_Closing++;

                                Opening = true;
                                Ind_Opening = 0;

                                Stopping = true;
                                Ind_Stopping = 0;
                            }
                        }
                    }
                    else
                    {
                        // Records whether the command chosen below succeeded; the counters change
                        // only when it did.
                        bool state = false;
                        if (Stopping == true)
                        {
                            // The stop button has no command of its own: it sends a close when
                            // Static_State is 1 and an open otherwise.
                            if (LinkerWindowAction.Static_State == 1)
                            {
                                if (!LinkerWindowAction.Close_Click(ventana))
                                {
                                    Toast.MakeText(this.activity, LinkerWindowAction.Error_Message, ToastLength.Long).Show();
                                }
                                else
                                {
                                    state = true;
                                }
                            }
                            else
                            {
                                if (!LinkerWindowAction.Open_Click(ventana))
                                {
                                    Toast.MakeText(this.activity, LinkerWindowAction.Error_Message, ToastLength.Long).Show();
                                }
                                else
                                {
                                    state = true;
                                }
                            }

                            if (state == true)
                            {
                                Toast.MakeText(this.activity, GetString(Resource.String.windows_stop), ToastLength.Long).Show();

                                // Counts successful stops the same way and disables stop on the
                                // seventh success in a row.
                                if (Ind_Stopping > 5)
                                {
                                    Stopping = false;
                                    Toast.MakeText(this.activity, GetString(Resource.String.windows_disabled), ToastLength.Long).Show();
                                }
                                Ind_Stopping++;

                                Opening = true;
                                Ind_Opening = 0;

                                Closing = true;
                                Ind_Closing = 0;
                            }
                        }

                    }

                }
                else
                {
                    Toast.MakeText(this.activity, clsErrorCode.getErrorMessage(755), ToastLength.Long).Show();
                }
            }
            catch (Exception)
            {
                // Any exception, including a sender that is not an AppCompatImageButton, ends in
                // the message for code 751.
                Toast.MakeText(this.activity, clsErrorCode.getErrorMessage(751), ToastLength.Long).Show();
            }
        }
        #endregion

        #region [SECCION METODOS]

        /// <summary>
        /// Prepares LinkerWindowAction for this window and falls back to its defaultValue when init
        /// returns false. The result is true unless one of these calls throws.
        /// </summary>
        private bool InitSensor()
        {
            try
            {
                //LLAMA A LA CLASE ENCARGADA DE HACER LA COMPROBACION DE LA VENTANA
                if (!LinkerWindowAction.init(ventana))
                {
                    LinkerWindowAction.defaultValue();
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }


        }

        /// <summary>
        /// Metodo que inicializa los componentes de la clase
        /// </summary>
        /// <param name="view"></param>
        /// <returns></returns>
        private bool Init(View view)
        {
            try
            {
                this.view = view;
                // Caches the host Activity, which later serves as the Toast context.
                this.activity = this.Activity;

                this.BtnOpenOscilo = view.FindViewById<AppCompatImageButton>(Resource.Id.openOscilo);
                this.BtnCloseOscilo = view.FindViewById<AppCompatImageButton>(Resource.Id.closeOscilo);
                this.BtnStopOscilo = view.FindViewById<AppCompatImageButton>(Resource.Id.stopOscilo);

                // The sensor is prepared before the handlers are attached, so no click can reach
                // LinkerWindowAction before init or defaultValue has run.
                InitSensor();

                this.BtnOpenOscilo.Click += HandlerOscilo_Click;
                this.BtnCloseOscilo.Click += HandlerOscilo_Click;
                this.BtnStopOscilo.Click += HandlerOscilo_Click;

                return true;

            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Metodo para resetear objetos
        /// </summary>
        public void Dispose()
        {
            try
            {
                try
                {
                    // Each stage has its own try, so a null or already disposed button in one
                    // stage does not skip the stages after it.
                    this.BtnOpenOscilo.Click -= HandlerOscilo_Click;
                    this.BtnCloseOscilo.Click -= HandlerOscilo_Click;
                    this.BtnStopOscilo.Click -= HandlerOscilo_Click;
                }
                catch (System.Exception)
                {
                }
                try
                {
                    this.view.Dispose();
                    this.BtnOpenOscilo.Dispose();
                    this.BtnCloseOscilo.Dispose();
                    this.BtnStopOscilo.Dispose();
                }
                catch (System.Exception)
                {
                }
                try
                {
                    this.view = null;
                    this.BtnOpenOscilo = null;
                    this.BtnCloseOscilo = null;
                    this.BtnStopOscilo = null;
                }
                catch (System.Exception)
                {
                }

                // Requests both a managed and a Java garbage collection after the references are
                // dropped.
                GC.Collect();
                Java.Lang.Runtime.GetRuntime().Gc();
            }
            catch (System.Exception)
            {
            }

        }

        #endregion
    }
}
