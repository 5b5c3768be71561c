/*
 * Displays the light reading for one window as a number with a coloured state bar, using the
 * static LinkerLight. Init finds the two text views, prepares LinkerLight through initSensor and
 * shows its current value. It then starts runUpdate on a background Task, unless Is_Update says a
 * loop is already running. runUpdate polls every 7 s while Semaphore is set and posts new values
 * to the UI thread. OnPause clears Semaphore, OnResume sets it, and OnDestroy sets Stop so the
 * loop ends. OnPause and OnDestroy also write 777 into LinkerLight.Static_Value.
 */
using System;
using System.Threading.Tasks;
using AndroidX.Fragment.App;
using Bralalia.Linkers.Light;
using Modelo.Ventanas;
using Modelo.WindowConnection;
using Core.Environment;
using Android.OS;
using Android.Views;
using Android.Widget;
using Newtonsoft.Json;


namespace Bralalia.Services.Window.Light
{
    public class ServicesFragmentLight
        : Fragment
    {

        #region [ SECCION COMPONENTES ]

        #region [COMPONENTES VISUALES]

        public TextView txtLight;
        public RelativeLayout lyLight;
        public TextView tvLightStateBar;

        #endregion

        #region [COMPONENTES NO VISUALES]

        public VentanaTable ventana;
        public View view;
        public Android.App.Activity activity;

        #endregion

        #region [COMPONENTES LOGICOS]

        /// <summary>
        /// Ends the outer loop of runUpdate; OnDestroy is the only shown code that sets it.
        /// </summary>
        public bool Stop = false;

        /// <summary>
        /// Bandera para comprobar que ya esta corriendo el servicio de Window
        /// </summary>
        private bool Is_Update;

        /// <summary>
        /// Gate for the inner loop of runUpdate. It is true after init and OnResume, and false
        /// after OnPause and OnDestroy.
        /// </summary>
        public bool Semaphore = true;
        #endregion

        #endregion

        #region [ SECCION CONSTRUCTORES ]

        public ServicesFragmentLight()
        {
            this.ventana = null;
        }

        /// <summary>
        /// Used when the caller creates the fragment for a known window. The parameterless
        /// constructor relies on Arguments instead.
        /// </summary>
        public ServicesFragmentLight(VentanaTable ventana)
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
                // throws, and the catch returns no view.
                ventana ??= JsonConvert.DeserializeObject<VentanaTable>(Arguments.GetString("ventana"));
                this.view = inflater.Inflate(Resource.Layout.servicesfragment_light, container, false);
                init(view);
                return view;
            }
            catch (Exception)
            {
                // On failure the fragment has no view.
                return null;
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
                // Setting Semaphore to false breaks the inner loop. The outer loop then exits on
                // Stop after its 7 s sleep.
                this.Stop = true;
                this.Semaphore = false;
                LinkerLight.Static_Value = 777;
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
            this.Semaphore = false;
            LinkerLight.Static_Value = 777;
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
                // Marked before the 4 s start delay, and cleared on exit or on an exception.
                this.Is_Update = true;
                System.Threading.Thread.Sleep(4000);
                while (!Stop)
                {
                    while (Semaphore)
                    {
                        // Every inner pass sleeps 7 s, whether or not the fragment was visible,
                        // the window was Active or the read succeeded. So a visible, active window
                        // is polled about every 7 s.
                        if (UserVisibleHint)
                        {
                            if (WindowConnectionDatabase.GetDatabase().Get(ventana.Id_Window).Active)
                            {
                                if (LinkerLight.Light_Click(ventana, true))
                                {
                                    // UI changes go through RunOnUiThread because this loop runs
                                    // on a pool thread. Here the raw value is passed to
                                    // selectColor, not rounded as it is in init.
                                    Activity.RunOnUiThread(() => { txtLight.Text = System.Convert.ToString(LinkerLight.Value); selectColor(LinkerLight.Value); });
                                }
                            }
                            System.Threading.Thread.Sleep(7000);
                        }
                        else
                        {
                            System.Threading.Thread.Sleep(7000);
                        }
                    }
                    System.Threading.Thread.Sleep(7000);
                }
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
                // Both branches call LinkerLight.init and, when it fails, return the result of
                // defaultValue. The first success sets clsEnvironment.CurrentLight.
                if (!clsEnvironment.CurrentLight)
                {

                    if (!LinkerLight.init(ventana))
                    {
                        return LinkerLight.defaultValue();
                    }
                    else
                    {
                        clsEnvironment.CurrentLight = true;
                        return true;
                    }

                }
                else
                {
                    if (!LinkerLight.init(ventana))
                    {
                        return LinkerLight.defaultValue();
                    }
                    else
                    {
                        return true;
                    }
                }

            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Maps a light value to a colour and a label on tvLightStateBar: 2 or less gives green,
        /// 3–5 green_light, 6–7 yellow_light, 8–10 orange, and 11 or more red. For example, 7 gives
        /// yellow_light. A value strictly between two ranges, such as 2.5, matches none and leaves
        /// the bar unchanged.
        /// </summary>
        public bool selectColor(double Value)
        {
            try
            {
                if (Value <= 2)
                {
                    tvLightStateBar.SetBackgroundResource(Resource.Color.green);
                    tvLightStateBar.Text = Resources.GetString(Resource.String.servicesLight_oscuro);
                }
                if (Value >= 3 && Value <= 5)
                {
                    tvLightStateBar.SetBackgroundResource(Resource.Color.green_light);
                    tvLightStateBar.Text = Resources.GetString(Resource.String.servicesLight_deficiente);
                }
                if (Value >= 6 && Value <= 7)
                {
                    tvLightStateBar.SetBackgroundResource(Resource.Color.yellow_light);
                    tvLightStateBar.Text = Resources.GetString(Resource.String.servicesLight_aceptable);
                }
                if (Value >= 8 && Value <= 10)
                {
                    tvLightStateBar.SetBackgroundResource(Resource.Color.orange);
                    tvLightStateBar.Text = Resources.GetString(Resource.String.servicesLight_bueno);
                }
                if (Value >= 11)
                {
                    tvLightStateBar.SetBackgroundResource(Resource.Color.red);
                    tvLightStateBar.Text = Resources.GetString(Resource.String.servicesLight_excelente);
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


                this.txtLight = view.FindViewById<TextView>(Resource.Id.txtServicesLight);

                this.tvLightStateBar = view.FindViewById<TextView>(Resource.Id.servicesLight_marker);

                // Opens the gate again in case an earlier pause or destroy left it closed.
                Semaphore = true;
                initSensor();
                txtLight.Text = System.Convert.ToString(LinkerLight.Value);
                // The value passes through Convert.ToInt32 before selectColor, so it lands on a
                // whole number.
                selectColor(System.Convert.ToInt32(LinkerLight.Value));

                // Prevents a second polling Task for this instance if the view is created again.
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
                    // These calls share one try, so the first Dispose that throws skips the calls
                    // after it.
                    this.view.Dispose();
                    this.txtLight.Dispose();
                    this.tvLightStateBar.Dispose();
                    this.lyLight.Dispose();
                }
                catch (System.Exception)
                {
                }
                try
                {
                    this.view = null;
                    this.tvLightStateBar = null;
                    this.txtLight = null;
                    this.lyLight = null;
                }
                catch (System.Exception)
                {
                }

                // Requests a managed garbage collection after the references have been cleared.
                GC.Collect();
            }
            catch (System.Exception)
            {
            }

        }

        #endregion
    }
}
