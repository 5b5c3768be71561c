/*
 * Shows the home's CO2 and VOC readings as rounded averages, each with a colored state bar whose
 * text and background depend on the value's band. OnCreateView inflates the layout.
 * InicializarComponentes binds the views, paints the initial lists from LinkerCo2Home and starts
 * runUpdate on a background task. That loop polls the linker for fresh lists and posts each
 * average back to the UI thread through setData or setDataVoc. OnResume and OnPause gate polling
 * through Semaphore, and OnDestroy sets Stop and clears Semaphore so both loops end before the
 * views are released.
 */
using Android.App;
using Android.OS;
using Android.Views;
using Android.Widget;
using Bralalia.Comunicaciones;
using Bralalia.Linkers.Home;
using Modelo.Viviendas;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Bralalia.Services.Home.Co2
{
    /// <summary>
    /// Both constructors only set home, and nothing else in this class reads it.
    /// </summary>
    public class ServicesFragmentCo2Home : AndroidX.Fragment.App.Fragment
    {
        public TextView
            txtCo2
            , txtCo2Voc
            , tvCo2StateBar
            , tvVocStateBar;

        public RelativeLayout lyCo2;


        // Modelo
        public ViviendaTable home;


        //Logica de Negocio



        public double Co2Average;
        //Android

        public View view;
        public Activity activity;

        /// <summary>
        /// Set by runUpdate as soon as it starts and cleared when it ends, so
        /// InicializarComponentes won't start a second polling task if the view is recreated while
        /// one is running.
        /// </summary>
        private bool Is_Update;
        private bool Stop;
        /// <summary>
        /// While true, the inner polling loop keeps running. OnPause clears it and OnResume sets
        /// it. While it is false, the outer loop sleeps 5 s and checks again, so a paused fragment
        /// resumes polling within about 5 s of OnResume.
        /// </summary>
        public bool Semaphore = true;

        public ServicesFragmentCo2Home()
        {
            home = null;
        }

        public ServicesFragmentCo2Home(ViviendaTable home)
        {
            this.home = home;
        }

        public override View OnCreateView(LayoutInflater inflater
            , ViewGroup container
            , Bundle savedInstanceState)
        {
            // Any exception while inflating or binding falls back to the base implementation's
            // view, which has none of the labels this class updates.
            try
            {

                view = inflater.Inflate(Resource.Layout
                                            .S17_TemperaturaHumedadCo2
                                            , container
                                            , false);



                this.InicializarComponentes(view);

                return view;

            }
            catch { return base.OnCreateView(inflater, container, savedInstanceState); }
        }

        public override void OnDestroy()
        {
            try
            {
                base.OnDestroy();
                // Setting Stop alone would not end polling, because the inner loop only checks
                // Semaphore. Clearing Semaphore lets the inner loop exit, so the outer loop can
                // see Stop.
                this.Stop = true;
                this.Semaphore = false;
                this.Dispose();
            }
            catch { }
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
        }



        /// <summary>
        /// Runs on the task started in InicializarComponentes and blocks that thread with
        /// Thread.Sleep between rounds. After a 4 s start delay, each round checks connectivity and
        /// asks LinkerCo2Home.ControlCo2_Click to fill both lists. It then waits 30 s after a
        /// successful read, 5 s after a failed read or no connection, and 2 s while the page isn't
        /// visible. Any exception ends the loop, clears Is_Update and returns false.
        /// </summary>
        private bool runUpdate()
        {
            try
            {
                this.Is_Update = true;

                Thread.Sleep(4000);

                while ( !this.Stop )
                {
                    

                    while ( this.Semaphore )
                    {
                        // Reads only while this fragment is marked as the visible page; otherwise
                        // it waits 2 s and checks again.
                        if ( this.UserVisibleHint )
                        {
                            // Verificar Si el Dispositivo esta conectado a un WIFI
                            // Verifica si hay wifi y vpn
                            ComunicacionesClase.ComprobarComunicaciones();

                            // Si esta conectado a un WIFI permitir Grabar
                            if (ComunicacionesClase.isConexion())
                            {
                                List<double> ListCo2 = new List<double>();

                                List<double> ListVoc = new List<double>();

                                // The linker fills the lists through ref. A false return counts as
                                // a failed read and leads to the 5 s wait, even if a list received
                                // entries.
                                if ( LinkerCo2Home.ControlCo2_Click( ref ListCo2, ref ListVoc ) )
                                {
                                    if ( ListCo2.Count > 0 )
                                    {
                                        // Views must be touched on the main thread. Each posted
                                        // lambda computes its average and shows it in one step, so
                                        // the shared Co2Average field holds the right list's value
                                        // at the moment it is read.
                                        this.Activity.RunOnUiThread( () =>
                                        {
                                            this.calculateAverageTotal( ListCo2 );
                                            this.setData(
                                             this.Co2Average );
                                        } );
                                    }

                                    if ( ListVoc.Count > 0 )
                                    {
                                        this.Activity.RunOnUiThread( () =>
                                        {
                                            // Co2Average is reused for VOC. The posted lambdas run
                                            // one after another on the UI thread, so the CO2 value
                                            // has already been shown before this overwrites it.
                                            this.calculateAverageTotal( ListVoc );
                                            this.setDataVoc(
                                                        this.Co2Average );
                                        } );
                                    }


                                    Thread.Sleep( 30000 );

                                }
                                else
                                {
                                    Thread.Sleep( 5000 );
                                }
                            }
                            else
                            {
                                Thread.Sleep( 5000 );
                            }
                        }
                        else
                        {
                            Thread.Sleep( 2000 );
                        }
                    }


                    // Reached only once Semaphore is false; waits 5 s before checking Stop and
                    // Semaphore again.
                    Thread.Sleep( 5000 );
                }

                this.Is_Update = false;
                return true;
            }
            catch
            {
                this.Is_Update = false;
                return false;
            }
        }

        /// <summary>
        /// Maps a CO2 value to one of six bands, each with its own drawable and text: up to 350,
        /// 350–450, 450–700, 700–1000, 1000–2500 and above 2500, with upper bounds inclusive. For
        /// 800, only the 700–1000 branch matches, giving Back_CO2_Medios and Co2LevelMedium. Zero
        /// or negative values match no branch and leave the bar as it was. Returns false only if a
        /// view or resource call throws.
        /// </summary>
        public bool selectColor(double Value)
        {
            try
            {
                if (Value > 0 && Value <= 350)
                {
                    this.tvCo2StateBar.SetBackgroundResource(
                        Resource.Drawable.Back_CO2_Buenos);

                    this.tvCo2StateBar.Text = this.Resources.GetString(
                        Resource.String.Co2LevelOptimal
                        );
                }

                if (Value > 350 && Value <= 450)
                {
                    this.tvCo2StateBar.SetBackgroundResource(
                        Resource.Drawable.Back_CO2_Excelente);

                    this.tvCo2StateBar.Text = this.Resources.GetString(
                        Resource.String.Co2LevelExcelent
                        );
                }

                if (Value > 450 && Value <= 700)
                {
                    this.tvCo2StateBar.SetBackgroundResource(
                        Resource.Drawable.Back_CO2_Muy_Buenos);

                    this.tvCo2StateBar.Text = this.Resources.GetString(
                        Resource.String.Co2LevelVeryGood
                        );
                }


                if (Value > 700 && Value <= 1000)
                {
                    this.tvCo2StateBar.SetBackgroundResource(
                        Resource.Drawable.Back_CO2_Medios);

                    this.tvCo2StateBar.Text = this.Resources.GetString(
                        Resource.String.Co2LevelMedium
                        );
                }

                if (Value > 1000 && Value <= 2500)
                {
                    this.tvCo2StateBar.SetBackgroundResource(
                        Resource.Drawable.Back_CO2_Malos);

                    this.tvCo2StateBar.Text = this.Resources.GetString(
                        Resource.String.Co2LevelLow
                        );
                }

                if (Value > 2500)
                {
                    this.tvCo2StateBar.SetBackgroundResource(
                        Resource.Drawable.Back_CO2_Muy_Malos);

                    this.tvCo2StateBar.Text = this.Resources.GetString(
                        Resource.String.Co2LevelVeryLow
                        );
                }

                return true;
            }
            catch { return false; }
        }

        /// <summary>
        /// Uses the same scheme for VOC with four bands: up to 150, 150–300, 300–450 and above 450.
        /// The drawables are shared with the CO2 bar, and the 150–300 band uses
        /// Back_CO2_Muy_Buenos. Values of zero or less leave the bar unchanged.
        /// </summary>
        public bool selectVocColor(double Value)
        {
            try
            {
                if (Value > 0 && Value <= 150)
                {
                    this.tvVocStateBar.SetBackgroundResource(
                        Resource.Drawable.Back_CO2_Buenos);

                    this.tvVocStateBar.Text = this.Resources.GetString(
                        Resource.String.VocLevelOptimal
                        );
                }



                if (Value > 150 && Value <= 300)
                {
                    this.tvVocStateBar.SetBackgroundResource(
                        Resource.Drawable.Back_CO2_Muy_Buenos);

                    this.tvVocStateBar.Text = this.Resources.GetString(
                        Resource.String.VocLevelVeryGood
                        );
                }


                if (Value > 300 && Value <= 450)
                {
                    this.tvVocStateBar.SetBackgroundResource(
                        Resource.Drawable.Back_CO2_Medios);

                    this.tvVocStateBar.Text = this.Resources.GetString(
                        Resource.String.VocLevelMedium
                        );
                }


                if (Value > 450)
                {
                    this.tvVocStateBar.SetBackgroundResource(
                        Resource.Drawable.Back_CO2_Muy_Malos);

                    this.tvVocStateBar.Text = this.Resources.GetString(
                        Resource.String.VocLevelBad
                        );
                }

                return true;
            }
            catch { return false; }
        }


        /// <summary>
        /// Must run after the layout is inflated, since every lookup reads from view.
        /// </summary>
        private void InicializarComponentes(View view)
        {
            // View
            this.view = view;

            // Activity
            activity = this.Activity;

            // Level Stateb Bar
            // CO2
            this.tvCo2StateBar = this.view.FindViewById<TextView>
                                    (Resource.Id.Co2LevelStateBar);

            // VOC
            this.tvVocStateBar = this.view.FindViewById<TextView>
                                    (Resource.Id.CO2LevelStateBarVoc);


            // Label Status
            this.txtCo2 = this.view.FindViewById<TextView>(Resource.Id.txtMostrarCo2);

            this.txtCo2Voc = this.view.FindViewById<TextView>(Resource.Id.txtMostrarCo2Voc);

            // The initial lists come straight from the linker, so the labels show values before
            // the first poll, which waits at least 4 s.
            this.setValuesCo2(LinkerCo2Home.getDataCo2Init());

            this.setValuesVoc( LinkerCo2Home.getDataVocInit() );


            if (!this.Is_Update)
            {
                // The task is created and then started, so runUpdate runs off the UI thread.
                Task a = new Task(() => { this.runUpdate(); });
                a.Start();
            }



        }

        /// <summary>
        /// A null or empty list is ignored and the label keeps its previous value; otherwise the
        /// list is averaged into Co2Average and shown.
        /// </summary>
        public void setValuesCo2(List<double> ListCo2)
        {
            try
            {
                if ( ListCo2 != null && ListCo2.Count > 0 )
                {
                    this.calculateAverageTotal( ListCo2 );
                    this.setData( this.Co2Average );
                }

            }
            catch { }
        }

        /// <summary>
        /// Shows the value and colors the bar only when it is positive. A zero average, which
        /// calculateAverage also returns on error, leaves the label untouched.
        /// </summary>
        public void setData(double Co2)
        {
            try
            {

                if ( Co2 > 0)
                {
                    String valueS = Convert.ToString(Co2);

                    this.txtCo2.Text = valueS;

                    this.selectColor( Co2 );
                }

            }
            catch { }
        }


        public void setValuesVoc(List<double> ListVoc)
        {
            try
            {
                if ( ListVoc != null && ListVoc.Count > 0 )
                {
                    this.calculateAverageTotal( ListVoc );
                    this.setDataVoc( this.Co2Average );

                }

            }
            catch { }
        }

        /// <summary>
        /// Unlike setData, this writes the value even when it is zero or negative; only the bar
        /// coloring ignores such values.
        /// </summary>
        public void setDataVoc( double Voc )
        {
            try
            {
                

                String valueS = Convert.ToString( Voc );

                this.txtCo2Voc.Text = valueS;

                this.selectVocColor( Voc );

            }
            catch { }
        }

        /// <summary>
        /// Averages and rounds to a whole number using Math.Round's default round-half-to-even
        /// rule. For example, 412, 415 and 420 sum to 1247, and 1247 / 3 = 415.67 rounds to 416,
        /// while 412.5 would round to 412. An empty list or any exception gives 0.
        /// </summary>
        private double calculateAverage(List<double> list)
        {
            try
            {
                int num = 0; double sum = 0;
                foreach ( double temp in list )
                {
                    sum += temp;
                    num++;
                }

                if ( num == 0 )
                {
                    return 0;
                }

                return Math.Round( sum / num, 0 );

            }
            catch
            {
                return 0;
            }
        }

        public void calculateAverageTotal(List<double> ListCo2)
        {
            try
            {
                if ( ListCo2 != null && ListCo2.Count > 0 )
                {
                    Co2Average = this.calculateAverage( ListCo2 );
                }
            }
            catch { }
        }

        /// <summary>
        /// Disposes the bound views, then nulls the fields and forces a collection. Each stage has
        /// its own try block, so the fields are nulled even if a Dispose call throws.
        /// </summary>
        public void Dispose()
        {
            try
            {
                try
                {
                    this.view.Dispose();
                    this.txtCo2.Dispose();
                    this.txtCo2Voc.Dispose();
                    this.tvCo2StateBar.Dispose();
                    this.tvVocStateBar.Dispose();
                    this.lyCo2.Dispose();
                    this.view.Dispose();

                }
                catch { }

                try
                {
                    this.txtCo2 = null;
                    this.txtCo2Voc = null;
                    this.tvCo2StateBar = null;
                    this.tvVocStateBar = null;
                    this.lyCo2 = null;
                    this.view = null;
                }
                catch { }

                GC.Collect();
            }
            catch { }
        }
    }
}
