/*
 * Displays the CO2 and VOC readings for one window, each as a number with a coloured state bar,
 * using the static LinkerCo2. Init looks up the text views, prepares LinkerCo2 through initSensor
 * and shows the current values. It then starts a background Task running runUpdate, unless one is
 * already marked as running. runUpdate polls LinkerCo2 and posts new readings to the UI thread.
 * The Semaphore flag pauses it between OnPause and OnResume, and Stop, set in OnDestroy, ends it.
 * OnPause and OnDestroy also write 777 into the static Co2 and Voc fields of LinkerCo2.
 */
using System;
using System.Threading.Tasks;
using AndroidX.Fragment.App;
using Bralalia.Linkers.CO2;
using Modelo.Ventanas;
using Modelo.WindowConnection;
using Core.Environment;
using Android.OS;
using Android.Views;
using Android.Widget;
using Newtonsoft.Json;

namespace Bralalia.Services.Window.Co2
{
    public class ServicesFragmentCo2
        : Fragment
    {

        #region [ SECCION COMPONENTES ]

        #region [COMPONENTES VISUALES]

        public TextView txtCo2;
        public TextView txtCo2Voc;
        public RelativeLayout lyCo2;
        public TextView tvCo2StateBar;
        public TextView tvVocStateBar;

        #endregion

        #region [COMPONENTES NO VISUALES]

        public VentanaTable ventana;
        public View view;
        public Android.App.Activity activity;

        #endregion

        #region [COMPONENTES LOGICOS]

        /// <summary>
        /// Bandera para detener el servicio (Realiza un stop cuando se sale de la actividad)
        /// </summary>
        private bool Stop = false;

        /// <summary>
        /// Bandera para comprobar que ya esta corriendo el servicio de Window
        /// </summary>
        private bool Is_Update;

        /// <summary>
        /// Gate for the inner polling loop of runUpdate. init and OnResume set it to true, and
        /// OnPause and OnDestroy set it to false.
        /// </summary>
        private bool Semaphore = true;
        #endregion

        #endregion

        #region [ SECCION CONSTRUCTORES ]

        public ServicesFragmentCo2()
        {
            this.ventana = null;
        }

        /// <summary>
        /// Used when the caller creates the fragment for a known window. The parameterless
        /// constructor leaves ventana null, so OnCreateView must then read it from Arguments.
        /// </summary>
        public ServicesFragmentCo2(VentanaTable ventana)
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
                // Deserializes ventana only when it is still null. A missing Arguments bundle
                // throws and leads to the catch.
                ventana ??= JsonConvert.DeserializeObject<VentanaTable>(Arguments.GetString("ventana"));
                this.view = inflater.Inflate(Resource.Layout.servicesfragment_co2, container, false);
                init(view);
                return view;
            }
            catch (Exception)
            {
                // On failure this returns whatever the base implementation gives instead of the
                // inflated layout.
                return base.OnCreateView(inflater, container, savedInstanceState);
            }
        }

        /// <summary>
        /// Manejador de eventos despues de haber sido destruida la vista
        /// </summary>
        public override void OnDestroy()
        {
            try
            {
                base.OnDestroy();
                // Setting Semaphore to false ends the inner loop. The outer loop then sees Stop
                // after its 5 s sleep, and runUpdate returns.
                this.Stop = true;
                this.Semaphore = false;
                LinkerCo2.Static_Co2 = 777;
                LinkerCo2.Static_Voc = 777;
                Dispose();
            }
            catch (Exception)
            {

            }
        }

        public override void OnResume()
        {
            base.OnResume();
            this.Semaphore = true;
        }
        public override void OnPause()
        {
            base.OnPause();
            // Pausing only suspends polling. The Task keeps running and sleeps 5 s on each outer
            // pass until OnResume opens the gate again.
            this.Semaphore = false;
            LinkerCo2.Static_Co2 = 777;
            LinkerCo2.Static_Voc = 777;
        }
        #endregion

        #region [SECCION METODOS]

        /// <summary>
        /// Metodo que actualiza periodicamente el valor del sensor
        /// </summary>
        private bool runUpdate()
        {
            try
            {
                // Marked as the loop starts, so a later init on this instance sees the flag and
                // does not start a second Task.
                this.Is_Update = true;
                Java.Lang.Thread.Sleep(4000);
                while (!Stop)
                {
                    while (Semaphore == true)
                    {
                        // Polls only while the fragment is marked visible to the user and the
                        // window's record in WindowConnectionDatabase is Active. Otherwise the
                        // loop waits 2 s (not visible) or 5 s (not active) and checks again.
                        if (UserVisibleHint)
                        {
                            if (WindowConnectionDatabase.GetDatabase().Get(ventana.Id_Window).Active)
                            {
                                if (LinkerCo2.Co2_Click(ventana, true))
                                {
                                    // Views may only be changed on the UI thread, so each reading
                                    // and its state bar are posted through RunOnUiThread. After a
                                    // successful read the loop waits 30 s.
                                    Activity.RunOnUiThread(() => { txtCo2.Text = System.Convert.ToString(LinkerCo2.Value); selectColor(LinkerCo2.Value); });
                                    Activity.RunOnUiThread(() => { txtCo2Voc.Text = System.Convert.ToString(LinkerCo2.Voc_Value); selectVocColor(LinkerCo2.Voc_Value); });
                                    Java.Lang.Thread.Sleep(30000);
                                }
                            }
                            else
                            {
                                Java.Lang.Thread.Sleep(5000);
                            }

                        }
                        else
                        {
                            Java.Lang.Thread.Sleep(2000);
                        }
                    }
                    // Reached only while paused: each outer pass waits 5 s before testing Stop and
                    // Semaphore again.
                    Java.Lang.Thread.Sleep(5000);
                }
                // Cleared both on normal exit and on any exception, so a later init can start a
                // fresh loop.
                Is_Update = false;
                return true;
            }
            catch (Exception)
            {
                Is_Update = false;
                return false;
            }
        }

        /// <summary>
        /// Metodo que inicia el sensor
        /// </summary>
        private bool initSensor()
        {
            try
            {
                // Both branches call LinkerCo2.init and, when it fails, fall back to defaultValue
                // and return its result. Only the first success, made while
                // clsEnvironment.CurrentCo2 is false, sets that flag.
                if (!clsEnvironment.CurrentCo2)
                {

                    if (!LinkerCo2.init(ventana))
                    {
                        return LinkerCo2.defaultValue();
                    }
                    else
                    {
                        clsEnvironment.CurrentCo2 = true;
                        return true;
                    }

                }
                else
                {
                    if (!LinkerCo2.init(ventana))
                    {
                        return LinkerCo2.defaultValue();
                    }
                    return true;
                }

            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Maps a CO2 reading to a colour and a label on tvCo2StateBar, using ranges whose upper
        /// bound is included. For example, 350 gives green, 351 gives green_light, and 600 falls in
        /// the 450–700 range, which is yellow_light. Zero or a negative value matches no range and
        /// leaves the bar as it was. Returns false only if a view or resource call throws.
        /// </summary>
        public bool selectColor(double Value)
        {
            try
            {
                if (Value > 0 && Value <= 350)
                {
                    tvCo2StateBar.SetBackgroundResource(Resource.Color.green);
                    tvCo2StateBar.Text = Resources.GetString(Resource.String.servicesCo2_excelente);
                }
                if (Value > 350 && Value <= 450)
                {
                    tvCo2StateBar.SetBackgroundResource(Resource.Color.green_light);
                    tvCo2StateBar.Text = Resources.GetString(Resource.String.servicesCo2_buena);
                }
                if (Value > 450 && Value <= 700)
                {
                    tvCo2StateBar.SetBackgroundResource(Resource.Color.yellow_light);
                    tvCo2StateBar.Text = Resources.GetString(Resource.String.servicesCo2_aceptable);
                }
                if (Value > 700 && Value <= 1000)
                {
                    tvCo2StateBar.SetBackgroundResource(Resource.Color.orange);
                    tvCo2StateBar.Text = Resources.GetString(Resource.String.servicesCo2_deficiente);
                }
                if (Value > 1000 && Value <= 2500)
                {
                    tvCo2StateBar.SetBackgroundResource(Resource.Color.red);
                    tvCo2StateBar.Text = Resources.GetString(Resource.String.servicesCo2_mShigh);
                }
                if (Value > 2500)
                {
                    tvCo2StateBar.SetBackgroundResource(Resource.Color.red_strong);
                    tvCo2StateBar.Text = Resources.GetString(Resource.String.servicesCo2_unsafe);
                }

                return true;
            }
            catch (Exception)
            {
                return false;
            }

        }

        /// <summary>
        /// Uses the same scheme for VOC, with bounds at 150, 300 and 450. For example, 200 gives
        /// yellow_light and 451 gives red_strong. Zero or below leaves tvVocStateBar unchanged.
        /// </summary>
        public bool selectVocColor(double Value)
        {
            try
            {
                if (Value > 0 && Value <= 150)
                {
                    tvVocStateBar.SetBackgroundResource(Resource.Color.green);
                    tvVocStateBar.Text = Resources.GetString(Resource.String.servicesVoc_excelente);
                }
                if (Value > 150 && Value <= 300)
                {
                    tvVocStateBar.SetBackgroundResource(Resource.Color.yellow_light);
                    tvVocStateBar.Text = Resources.GetString(Resource.String.servicesVoc_bueno);
                }
                if (Value > 300 && Value <= 450)
                {
                    tvVocStateBar.SetBackgroundResource(Resource.Color.orange);
                    tvVocStateBar.Text = Resources.GetString(Resource.String.servicesVoc_aceptable);
                }
                if (Value > 450)
                {
                    tvVocStateBar.SetBackgroundResource(Resource.Color.red_strong);
                    tvVocStateBar.Text = Resources.GetString(Resource.String.servicesVoc_contaminado);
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
        private bool init(View view)
        {
            try
            {
                this.view = view;
                this.activity = this.Activity;
                
                this.txtCo2 = view.FindViewById<TextView>(Resource.Id.txtServicesCo2);
                this.txtCo2Voc = view.FindViewById<TextView>(Resource.Id.txtServicesCo2Voc);
                this.tvCo2StateBar = view.FindViewById<TextView>(Resource.Id.servicesCo2_marker);
                this.tvVocStateBar = view.FindViewById<TextView>(Resource.Id.servicesCo2Voc_marker);
                
                // Opens the gate again in case an earlier pause or destroy left it false.
                Semaphore = true;
                initSensor();

                // Shows whatever LinkerCo2 holds right after initSensor, before the first poll
                // completes.
                txtCo2.Text = System.Convert.ToString(LinkerCo2.Value);
                selectColor(LinkerCo2.Value);

                txtCo2Voc.Text = System.Convert.ToString(LinkerCo2.Voc_Value);
                selectVocColor(LinkerCo2.Voc_Value);

                // Prevents a second polling loop for this instance. The new Task runs runUpdate on
                // a pool thread.
                if (!this.Is_Update)
                {
                    new Task(() => { runUpdate(); }).Start();

                }
                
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
                    // Only the root view is released here; the child view fields keep their
                    // references.
                    this.view.Dispose();
                }
                catch (System.Exception)
                {
                }

                try
                {
                    this.view = null;
                }
                catch (System.Exception)
                {
                }

                // Requests a managed garbage collection after the view reference has been dropped.
                GC.Collect();
            }
            catch (System.Exception)
            {
            }

        }

        #endregion
    }
}
