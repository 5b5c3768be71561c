/*
 * Shows a light reading for the home as a number and a coloured state bar. OnCreateView inflates
 * the layout and calls init, which finds the text views, shows the initial values from
 * LinkerLightHome and starts a background task running runUpdate. That loop polls LinkerLightHome
 * while the fragment is resumed and visible. It averages the returned values to a whole number and
 * hands the result to setData on the UI thread, which writes the number and picks a band in
 * selectColor. OnResume and OnPause toggle Semaphore to pause polling, and OnDestroy sets Stop so
 * the loop ends.
 */
using Android.App;
using Android.Content.Res;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using AndroidX.Fragment.App;
using Bralalia.Comunicaciones;
using Bralalia.Linkers.Home;
using Modelo.Viviendas;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Bralalia.Services.Home.Light
{
    public class ServicesFragmentLightHome : Fragment
    {
        public TextView txtLight;
        public ViviendaTable home;
        public TextView tvLightStateBar;
        public RelativeLayout lyLight;

        public ArrayList ListLight = new ArrayList();

        public double LightAverage;
        public View view;
        public Activity activity;
        /// <summary>
        /// Is_Update is true while runUpdate is running, and init checks it so that a recreated
        /// view does not start a second loop. Stop ends the loop for good, while Semaphore only
        /// pauses it.
        /// </summary>
        private bool Is_Update;
        private bool Stop;

        public bool Semaphore = true;

        public ServicesFragmentLightHome()
        {
            home = null;
        }

        public ServicesFragmentLightHome(ViviendaTable home)
        {
            this.home = home;
        }
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            try
            {
                view = inflater.Inflate(Resource.Layout.servicios_fragment_light_home, container, false);
                init(view);
                return view;
            }
            catch
            {
                // view here is whatever was assigned before the failure: the inflated view if init
                // threw, otherwise the value from an earlier creation or null.
                return view;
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
        /// Runs on a worker thread and waits 4 s before starting. While Semaphore is set and the
        /// fragment is visible, it fetches values and then waits 30 s after a non-empty result, or
        /// 5 s after an empty one or when there is no connection. When the fragment is not visible
        /// it rechecks every 2 s, and while paused it rechecks every 5 s. It returns true once Stop
        /// is set; any exception ends the loop with false, and Is_Update is cleared on both paths.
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
                                // A fresh local list is made for each poll, shadowing the
                                // ArrayList field, so the UI-thread lambda works only on the
                                // values from this poll.
                                List<double> ListLight = new List<double>();
                                LinkerLightHome.ControlCo2_Click(ref ListLight);
                                if (ListLight.Count > 0)
                                {
                                    // View updates must run on the UI thread; the average is
                                    // computed there as well, so LightAverage is written on the UI
                                    // thread.
                                    Activity.RunOnUiThread(() =>
                                    {
                                        this.calculateAverageTotal(ListLight);
                                        this.setData(LightAverage);

                                    });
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

        private void init(View view)
        {
            this.view = view;
            this.activity = Activity;
            tvLightStateBar = view.FindViewById<TextView>(Resource.Id.tvLightStateBar);
            txtLight = view.FindViewById<TextView>(Resource.Id.txtLight);
            this.setValuesLight(LinkerLightHome.getDataLightInit());
            if (!this.Is_Update)
            {
                Task task = new Task(() =>
                {
                    this.runUpdate();
                });
                task.Start();
            }
        }
        /// <summary>
        /// Maps a whole-number reading to a background and a label: 2 or less is red with
        /// airQuality3, 3–5 orange with airQuality2, 6–7 yellow with airQuality1, 8–10 the
        /// airquality shape with airQualityGood, and 11 or more green with airQualityExcellent. The
        /// bands cover whole values only, so a value such as 2.5 matches none and leaves the bar
        /// unchanged; setData passes whole numbers.
        /// </summary>
        public bool selectColor(double Value)
        {
            try
            {
                if (Value <= 2)
                {
                    tvLightStateBar.SetBackgroundResource(Resource.Drawable.shape_loadingview_red);
                    tvLightStateBar.Text = base.Resources.GetString(Resource.String.airQuality3);
                }

                if (Value >= 3 && Value <= 5)
                {
                    tvLightStateBar.SetBackgroundResource(Resource.Drawable.shape_loadingview_orange);
                    tvLightStateBar.Text = base.Resources.GetString(Resource.String.airQuality2);
                }

                if (Value >= 6 && Value <= 7)
                {
                    tvLightStateBar.SetBackgroundResource(Resource.Drawable.shape_loadingview_yellow);
                    tvLightStateBar.Text = base.Resources.GetString(Resource.String.airQuality1);
                }

                if (Value >= 8 && Value <= 10)
                {
                    tvLightStateBar.SetBackgroundResource(Resource.Drawable.shape_loadingview_airquality);
                    tvLightStateBar.Text = base.Resources.GetString(Resource.String.airQualityGood);
                }

                if (Value >= 11)
                {
                    tvLightStateBar.SetBackgroundResource(Resource.Drawable.shape_loadingview_green);
                    tvLightStateBar.Text = base.Resources.GetString(Resource.String.airQualityExcellent);
                }

                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Used for the initial data; a null or empty list leaves the text and bar as the layout
        /// defines them.
        /// </summary>
        public void setValuesLight(List<double> ListLight)
        {
            try
            {
                if (ListLight != null && ListLight.Count > 0)
                {
                    this.calculateAverageTotal(ListLight);
                    this.setData(LightAverage);
                }
            }
            catch
            {
            }
        }
        /// <summary>
        /// Shows the value as text and passes the same text, parsed as an integer, to selectColor.
        /// The parse works because LightAverage is rounded to 0 decimals, so the text has no
        /// fraction; a fractional text would make the parse throw after the text was set, and the
        /// catch would leave the bar unchanged.
        /// </summary>
        public void setData(double Light)
        {
            try
            {
                String texto = Convert.ToString(Light);
                txtLight.Text = texto;
                selectColor(Convert.ToInt32(texto));
            }
            catch
            {
            }
        }

        /// <summary>
        /// Returns the mean rounded to a whole number with Math.Round's default round-half-to-even
        /// rule. For example, 6.4 and 8.1 give 14.5 / 2 = 7.25, shown as 7, while a mean of exactly
        /// 6.5 becomes 6. An empty list returns 0.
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
                    return Math.Round((Sum / Count), 0);
                }


            }
            catch
            {
                return 0.0;
            }
        }

        /// <summary>
        /// For a null or empty list, LightAverage keeps its previous value.
        /// </summary>
        public void calculateAverageTotal(List<double> ListLight)
        {
            try
            {
                if (ListLight != null && ListLight.Count > 0)
                {
                    LightAverage = this.calculateAverage(ListLight);
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// The disposals share one try, so a throw from any of them, for example on a field that
        /// was never assigned, skips the ones after it; the next block still clears the references
        /// before GC.Collect.
        /// </summary>
        public void Dispose()
        {
            try
            {
                try
                {
                    lyLight.Dispose();
                    view.Dispose();
                    tvLightStateBar.Dispose();
                    txtLight.Dispose();
                }
                catch
                {
                }
                try
                {
                    tvLightStateBar = null;
                    txtLight = null;
                    lyLight = null;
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
