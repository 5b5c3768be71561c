/*
 * Displays temperature and humidity for one window, using the static LinkerTemperaturaWindow. Init
 * finds the two text views, prepares the linker through initSensor and shows its current values
 * through setValues. It then starts runUpdate on a background Task, unless Is_Update says a loop
 * is already running. runUpdate polls while Semaphore is set, waiting about 30 s after each
 * successful read, and hands the results to setValues on the UI thread. OnPause clears Semaphore
 * and OnResume sets it. OnDestroy also sets Stop to end the loop, and both OnPause and OnDestroy
 * write 777 into the linker's static temperature and humidity fields.
 */
using System;
using System.Threading.Tasks;
using AndroidX.Fragment.App;
using Bralalia.Linkers.Window;
using Modelo.Ventanas;
using Modelo.WindowConnection;
using Android.OS;
using Android.Views;
using Android.Widget;
using Newtonsoft.Json;

namespace Bralalia.Services.Window.Temperatura
{
    public class ServicesFragmentTemperatura
        : Fragment
    {

        #region [ SECCION COMPONENTES ]

        #region [COMPONENTES VISUALES]

        public TextView Temperatura;
        public TextView Humedad;
        public RelativeLayout ControlTemperatura;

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

        public ServicesFragmentTemperatura()
        {
            this.ventana = null;
        }

        /// <summary>
        /// Used when the caller creates the fragment for a known window. The parameterless
        /// constructor relies on Arguments instead.
        /// </summary>
        public ServicesFragmentTemperatura(VentanaTable ventana)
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
                this.view = inflater.Inflate(Resource.Layout.servicesfragment_temperatura, container, false);

                init(view);

                return view;
            }
            catch (Exception)
            {
                // Without a layout the fragment shows no view.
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
                // Stop after its 5 s sleep.
                this.Stop = true;
                this.Semaphore = false;
                LinkerTemperaturaWindow.Static_Humedity = 777;
                LinkerTemperaturaWindow.Static_Temperature = 777;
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
            LinkerTemperaturaWindow.Static_Humedity = 777;
            LinkerTemperaturaWindow.Static_Temperature = 777;
        }
        #endregion

        #region [SECCION METODOS]

        /// <summary>
        /// Metodo que actualiza periodicamente el valor de los sensores
        /// </summary>
        private bool runUpdate()
        {
            try
            {
                this.Is_Update = true;
                System.Threading.Thread.Sleep(4000);
                while (!Stop)
                {
                    while (Semaphore == true)
                    {
                        // Polls only while the fragment is visible and the window's
                        // WindowConnectionDatabase record is Active. A successful read waits 30 s,
                        // a failed read waits 5 s, and not being visible waits 2 s.
                        if (UserVisibleHint)
                        {
                            if (WindowConnectionDatabase.GetDatabase().Get(ventana.Id_Window).Active)
                            {
                                if (LinkerTemperaturaWindow.ControlTemperatura_Click(ventana, true))
                                {
                                    // setValues changes views, so it is posted to the UI thread.
                                    Activity.RunOnUiThread(() => { setValues(); });
                                    System.Threading.Thread.Sleep(30000);
                                }
                                else
                                {
                                    System.Threading.Thread.Sleep(5000);
                                }
                            }
                        }
                        else
                        {
                            System.Threading.Thread.Sleep(2000);
                        }
                    }
                    // Reached only while paused: each outer pass waits 5 s before testing Stop and
                    // Semaphore again.
                    System.Threading.Thread.Sleep(5000);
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
                // Both branches call init and, when it fails, return the result of defaultValue.
                // Only the first success sets clsEnvironment.CurrentTemp.
                if (!Core.Environment.clsEnvironment.CurrentTemp)
                {

                    if (!LinkerTemperaturaWindow.init(ventana))
                    {
                        return LinkerTemperaturaWindow.defaultValue();
                    }
                    else
                    {
                        Core.Environment.clsEnvironment.CurrentTemp = true;
                        return true;
                    }

                }
                else
                {
                    if (!LinkerTemperaturaWindow.init(ventana))
                    {
                        return LinkerTemperaturaWindow.defaultValue();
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
        /// Metodo que establece el valor de los sensores
        /// </summary>
        public void setValues()
        {
            try
            {
                // A reading of 777 or 0 is not shown, and the text view keeps its previous
                // content. Temperature and humidity are checked separately, so one can update
                // without the other.
                if (LinkerTemperaturaWindow.Temperature != 777 && LinkerTemperaturaWindow.Temperature != 0)
                {
                    this.Temperatura.Text = System.Convert.ToString(LinkerTemperaturaWindow.Temperature);
                }

                if (LinkerTemperaturaWindow.Humedity != 777 && LinkerTemperaturaWindow.Humedity != 0)
                {
                    this.Humedad.Text = System.Convert.ToString(LinkerTemperaturaWindow.Humedity);
                }
            }
            catch (Exception)
            {

                //nothing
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


                this.Temperatura = view.FindViewById<TextView>(Resource.Id.txtServicesTemp);

                this.Humedad = view.FindViewById<TextView>(Resource.Id.txtServicesHumidity); ;
                
                // Opens the gate again in case an earlier pause or destroy left it false.
                Semaphore = true;
                initSensor();
                // Shows the current values at once, before the first poll.
                setValues();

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
                    // These four Dispose calls share one try, so the first one that throws skips
                    // the rest.
                    this.Temperatura.Dispose();
                    this.Humedad.Dispose();
                    this.ControlTemperatura.Dispose();
                    this.view.Dispose();
                }
                catch (System.Exception)
                {
                }

                try
                {
                    this.Temperatura = null;
                    this.Humedad = null;
                    this.ControlTemperatura = null;
                    this.view = null;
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
