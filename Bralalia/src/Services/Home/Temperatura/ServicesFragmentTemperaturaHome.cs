/*
 * Shows the home's temperature and humidity, each as the average of the values returned by
 * LinkerTemperaturaHome. OnCreateView inflates the layout and calls InicializarComponentes, which
 * loads the initial lists into the Temperatures and Humedities fields, displays their averages and
 * starts runUpdate on a background task. runUpdate polls while the fragment is resumed and visible
 * and posts each non-empty list to the UI thread, where it is averaged to one decimal and written
 * to its text view. OnResume and OnPause toggle Semaphore to pause polling, and OnDestroy sets
 * Stop so the loop ends before Dispose releases the views.
 */
using Android.App;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using AndroidX.Fragment.App;
using Bralalia.Comunicaciones;
using Bralalia.Linkers.Home;
using Modelo.Viviendas;
using Modelo.Ventanas;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Bralalia.Services.Home.Temperatura
{
    public class ServicesFragmentTemperaturaHome : Fragment
    {
        public TextView Temperatura;
        public TextView Humedad;
        public RelativeLayout ControlTemperatura;

        public List<double> Temperatures = new List<double>();
        public List<double> Humedities = new List<double>();

        public ViviendaTable home;
        public double TemperatureAverage;
        public double HumedityAverage;
        public View view;
        public Activity activity;
        /// <summary>
        /// Is_Update is true while runUpdate runs and keeps InicializarComponentes from starting a
        /// second loop; Stop ends the loop, while Semaphore only pauses it.
        /// </summary>
        private bool Is_Update;
        private bool Stop;

        public bool Semaphore = true;
        public ServicesFragmentTemperaturaHome()
        {
            home = null;
        }

        public ServicesFragmentTemperaturaHome(ViviendaTable home)
        {
            this.home = home;
        }
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            try
            {
                view = inflater.Inflate(Resource.Layout.servicios_fragment_temperatura_home, container, false);
                InicializarComponentes(view);
                return view;
            }
            catch
            {
                // On any failure no view is returned.
                return null;
            }
        }

        public override void OnDestroy()
        {
            try
            {
                base.OnDestroy();
                Stop = true;
                Semaphore = false;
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
            Semaphore = false;
        }

        /// <summary>
        /// Waits 4 s before starting. On each pass with Semaphore set and the fragment visible, it
        /// checks the connection and asks the linker for both lists. When the call reports success
        /// it waits 30 s, even if both lists came back empty. A failed call or no connection waits
        /// 5 s, an invisible fragment 2 s, and a paused fragment 5 s per outer pass. Any exception
        /// ends the loop with false; Is_Update is cleared either way.
        /// </summary>
        private bool runUpdate()
        {
            try
            {
                Is_Update = true;
                Thread.Sleep(4000);
                while (!Stop)
                {
                    while (Semaphore)
                    {
                        if (UserVisibleHint)
                        {

                            ComunicacionesClase.ComprobarComunicaciones();
                            if (ComunicacionesClase.isConexion())
                            {
                                // Fresh locals shadow the fields on each poll, so each UI lambda
                                // captures the lists from this poll and the initial lists in the
                                // fields stay as they were.
                                List<double> Temperatures = new List<double>();
                                List<double> Humedities = new List<double>();
                                if (LinkerTemperaturaHome.ControlTemperatura_Click(ref Temperatures, ref Humedities))
                                {
                                    if (Temperatures.Count > 0)
                                    {
                                        // Temperature and humidity are posted separately, so an
                                        // empty list for one does not block the update of the
                                        // other.
                                        Activity.RunOnUiThread(() =>
                                        {
                                            calculateAverageTotalTemp(Temperatures);
                                            this.setDataTemp(TemperatureAverage);
                                        });
                                    }
                                    if (Humedities.Count > 0)
                                    {
                                        Activity.RunOnUiThread(() =>
                                        {
                                            calculateAverageTotalHumed(Humedities);
                                            this.setDataHumed(HumedityAverage);
                                        });
                                    }

                                    Thread.Sleep(30000);
                                }
                                else
                                {
                                    Thread.Sleep(5000);
                                }
                            }
                            else
                            {
                                Thread.Sleep(5000);
                            }
                        }
                        else
                        {
                            Thread.Sleep(2000);
                        }
                    }
                    Thread.Sleep(5000);
                }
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
        /// The initial lists are filled by ref into the fields before setValuesTemp and
        /// setValuesHumed read them; the background loop starts only if Is_Update is false.
        /// </summary>
        private void InicializarComponentes(View view)
        {
            this.view = view;
            this.activity = Activity;
            Temperatura = view.FindViewById<TextView>(Resource.Id.tv_temperatura_sala);
            Humedad = view.FindViewById<TextView>(Resource.Id.tv_humedad_sala);
            LinkerTemperaturaHome.getDataTemperatureInit(ref Temperatures, ref Humedities);
            setValuesTemp();
            setValuesHumed();
            if (!this.Is_Update)
            {
                Task task = new Task(() =>
                {
                    this.runUpdate();
                });
                task.Start();
            }
        }
        public void setValuesTemp()
        {
            try
            {
                if (this.Temperatures != null && this.Temperatures.Count > 0)
                {
                    this.calculateAverageTotalTemp(this.Temperatures);
                    this.setDataTemp(this.TemperatureAverage);
                }
            }
            catch
            {
            }
        }
        /// <summary>
        /// Only a value above 0 is shown. An average of 0, which calculateAverageTotalTemp also
        /// produces for an empty list or on error, and any negative average both leave the previous
        /// text in place.
        /// </summary>
        public void setDataTemp(double temperatura)
        {
            try
            {
                if (temperatura > 0)
                {
                    this.Temperatura.Text = Convert.ToString(temperatura);

                }
            }
            catch
            {
            }
        }
        public void setValuesHumed()
        {
            try
            {
                if (this.Humedities != null && this.Humedities.Count > 0)
                {
                    this.calculateAverageTotalHumed(this.Humedities);
                    this.setDataHumed(this.HumedityAverage);
                }
            }
            catch
            {
            }

        }
        /// <summary>
        /// Humidity follows the same rule: averages of 0 or less are not written.
        /// </summary>
        public void setDataHumed(double humedad)
        {
            try
            {
                if (humedad > 0) this.Humedad.Text = Convert.ToString(humedad);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Returns the mean rounded to one decimal. For example, 20.0, 21.0 and 22.5 sum to 63.5,
        /// and 63.5 / 3 = 21.166… becomes 21.2. An empty list returns 0, which the setData methods
        /// then skip.
        /// </summary>
        private double calculateAverage(List<double> list)
        {
            try
            {
                double Sum = 0;
                int Count = 0;
                foreach (var item in list)
                {
                    Sum = Sum + item;
                    Count = Count + 1;

                }
                if (Count == 0)
                {
                    return 0.0;
                }
                else
                {
                    return Math.Round((Sum / Count), 1);
                }
            }
            catch
            {
                return 0.0;
            }
        }
        /// <summary>
        /// The average is reset to 0 first, so a null or empty list yields 0 rather than the
        /// previous average.
        /// </summary>
        public void calculateAverageTotalTemp(List<double> Temperatures)
        {
            try
            {
                TemperatureAverage = 0;
                if (Temperatures != null && Temperatures.Count > 0)
                {
                    TemperatureAverage = this.calculateAverage(Temperatures);
                }

            }
            catch
            {
                TemperatureAverage = 0;
            }
        }

        public void calculateAverageTotalHumed(List<double> Humedities)
        {
            try
            {
                HumedityAverage = 0;
                if (Humedities != null && Humedities.Count > 0)
                {
                    HumedityAverage = this.calculateAverage(Humedities);
                }

            }
            catch
            {
                HumedityAverage = 0;
            }
        }

        /// <summary>
        /// The four disposals share one try, so a throw from any of them, for example on a field
        /// that is still null, skips the ones after it; the references are still cleared in the
        /// next block.
        /// </summary>
        public void Dispose()
        {
            try
            {
                try
                {
                    Temperatura.Dispose();
                    Humedad.Dispose();
                    ControlTemperatura.Dispose();
                    view.Dispose();
                }
                catch
                {
                }
                try
                {
                    Temperatura = null;
                    Humedad = null;
                    ControlTemperatura = null;
                    view = null;
                }
                catch
                {
                }
                GC.Collect();
            }
            catch
            {
            }
        }
    }
}
