/*
 * Shows a room's CO2 and VOC levels, each as the rounded average of a list of readings, with a
 * coloured bar and label for its level band. init finds the text views, shows the first readings
 * from LinkerCo2Room.getDataCo2Init and getDataVocInit, and starts runUpdate on a task. While
 * resumed, visible and connected, the loop fetches both lists through
 * LinkerCo2Room.ControlCo2_Click and posts them to the UI thread. Both kinds of reading go through
 * calculateAverageTotal, which writes the shared Co2Average field that setValuesCo2 and
 * setValuesVoc read straight after, so those calls rely on running one at a time on the UI thread.
 * Semaphore, Stop and Is_Update control the loop across OnResume, OnPause and OnDestroy.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.Bluetooth;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.Fragment.App;
using Bralalia.Comunicaciones;
using Bralalia.Linkers.Room;
using Modelo.Habitaciones;
using Newtonsoft.Json;

namespace Bralalia.Services.Room.Co2
{
    public class ServicesFragmentCo2Room : AndroidX.Fragment.App.Fragment
    {
        public TextView txtCo2, txtCo2Voc, tvCo2StateBar, tvVocStateBar;
        public RelativeLayout lyCo2;

        public ArrayList ListCo2 = new ArrayList();
        public HabitacionTable habitacion = null;
        /// <summary>
        /// Result of the last calculateAverageTotal call, for CO2 or VOC, whichever ran last. It is
        /// not reset, so an empty or null list leaves the previous value.
        /// </summary>
        public double Co2Average;

        //Declaracions

        public View view = null;
        public Activity activity;

        /// <summary>
        /// True while runUpdate's loop runs; init checks it to avoid starting a second loop.
        /// </summary>
        bool Is_Update;
        /// <summary>
        /// Set by OnDestroy to end the outer polling loop.
        /// </summary>
        bool Stop;
        /// <summary>
        /// True while resumed; the inner polling loop runs only while it is set.
        /// </summary>
        public bool Semaphore = true;

        public ServicesFragmentCo2Room()
        {
            this.habitacion = null;
        }

        public ServicesFragmentCo2Room(HabitacionTable habitacion)
        {
            this.habitacion = habitacion;
            // Also kept in Arguments, so a fragment that the system recreates finds its room again.
            Arguments = new Bundle();
            Arguments.PutString("habitacion", JsonConvert.SerializeObject(habitacion));
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            try
            {
                // Deserializes only when no room was passed in, as after the system recreates the
                // fragment.
                habitacion ??= JsonConvert.DeserializeObject<HabitacionTable>(Arguments.GetString("habitacion"));
                view = inflater.Inflate(Resource.Layout.co2_room, container, false);
                init(view);
                return view;
            }
            catch
            {
                // Returns no view when inflation fails.
                return null;
            }
        }

        public override void OnDestroy()
        {
            try
            {
                base.OnDestroy();
                // Clearing Semaphore ends the inner loop and Stop then ends the outer one, each
                // after the sleep in progress.
                Stop = true;
                Semaphore = false;
                Dispose();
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
        /// Waits 4 s, then polls. It waits 30 s after a successful fetch, 5 s after a failed fetch
        /// or with no connection, 2 s while not visible, and 5 s between checks while paused. There
        /// is no per-poll catch, so any exception ends the loop, clears Is_Update and returns
        /// false.
        /// </summary>
        bool runUpdate()
        {
            try
            {
                Is_Update = true;

                Thread.Sleep(4000);
                while (!Stop)
                {
                    while (Semaphore)
                    {
                        if (this.UserVisibleHint)
                        {
                            ComunicacionesClase.ComprobarComunicaciones();
                            if (ComunicacionesClase.isConexion())
                            {
                                // Fresh lists each round, hiding the ListCo2 field, so each posted
                                // lambda keeps its own data.
                                List<double> ListCo2 = new List<double>();
                                List<double> ListVoc = new List<double>();

                                // Fills both lists by ref; the return value alone decides between
                                // the 30 s and 5 s wait.
                                if (LinkerCo2Room.ControlCo2_Click(this.habitacion, ref ListCo2, ref ListVoc))
                                {
                                    // Each list is posted only when non-empty, so a missing CO2 or
                                    // VOC reading leaves that display as it was.
                                    if (ListCo2.Count > 0)
                                    {
                                        Activity.RunOnUiThread(() =>
                                        {
                                            setValuesCo2(ListCo2);
                                        });
                                    }

                                    if (ListVoc.Count > 0)
                                    {
                                        Activity.RunOnUiThread(() =>
                                        {
                                            setValuesVoc(ListVoc);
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
        /// Picks one of six bands: up to 350, 350 to 450, 450 to 700, 700 to 1000, 1000 to 2500,
        /// and above 2500, each lower bound exclusive. For example, 820 falls in the 700 to 1000
        /// band and gets Co2_Height. The bands do not overlap, so at most one branch runs; a value
        /// of 0 or below leaves the bar unchanged.
        /// </summary>
        public bool selectColor(double Value)
        {
            try
            {
                if (Value > 0 && Value <= 350)
                {
                    tvCo2StateBar.SetBackgroundResource(Resource.Drawable.Co2_Low);
                    tvCo2StateBar.Text = this.Resources.GetString(Resource.String.co2_room_muy_bajo);
                }

                if (Value > 350 && Value <= 450)
                {
                    tvCo2StateBar.SetBackgroundResource(Resource.Drawable.Co2_Very_Low);
                    tvCo2StateBar.Text = this.Resources.GetString(Resource.String.co2_room_very_bajo);
                }
                if (Value > 450 && Value <= 700)
                {
                    tvCo2StateBar.SetBackgroundResource(Resource.Drawable.Co2_Normal);
                    tvCo2StateBar.Text = this.Resources.GetString(Resource.String.co2_room_normal);
                }
                if (Value > 700 && Value <= 1000)
                {
                    tvCo2StateBar.SetBackgroundResource(Resource.Drawable.Co2_Height);
                    tvCo2StateBar.Text = this.Resources.GetString(Resource.String.co2_room_height);
                }
                if (Value > 1000 && Value <= 2500)
                {
                    tvCo2StateBar.SetBackgroundResource(Resource.Drawable.Co2_Very_Height);
                    tvCo2StateBar.Text = this.Resources.GetString(Resource.String.co2_room_very_height);
                }

                if (Value > 2500)
                {
                    tvCo2StateBar.SetBackgroundResource(Resource.Drawable.Co2_Super_Height);
                    tvCo2StateBar.Text = this.Resources.GetString(Resource.String.co2_room_super_height);
                }

                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Same pattern with four VOC bands: up to 150, 150 to 300, 300 to 450, and above 450,
        /// lower bounds exclusive; 0 or below changes nothing. The VOC bar reuses the Co2
        /// drawables.
        /// </summary>
        public bool selectVocColor(double Value)
        {
            try
            {
                if (Value > 0 && Value <= 150)
                {
                    tvVocStateBar.SetBackgroundResource(Resource.Drawable.Co2_Low);
                    tvVocStateBar.Text = this.Resources.GetString(Resource.String.voc_room_muy_bajo);
                }

                if (Value > 150 && Value <= 300)
                {
                    tvVocStateBar.SetBackgroundResource(Resource.Drawable.Co2_Normal);
                    tvVocStateBar.Text = this.Resources.GetString(Resource.String.voc_room_normal);
                }
                if (Value > 300 && Value <= 450)
                {
                    tvVocStateBar.SetBackgroundResource(Resource.Drawable.Co2_Height);
                    tvVocStateBar.Text = this.Resources.GetString(Resource.String.voc_room_height);
                }
                if (Value > 450)
                {
                    tvVocStateBar.SetBackgroundResource(Resource.Drawable.Co2_Super_Height);
                    tvVocStateBar.Text = this.Resources.GetString(Resource.String.voc_room_super_height);
                }
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Looks up the views before showing the first readings, since setData and setDataVoc write
        /// to them. A failure anywhere, including in the linker calls, returns false and starts no
        /// polling task.
        /// </summary>
        bool init(View view)
        {
            try
            {
                this.view = view;

                activity = this.Activity;

                tvCo2StateBar = view.FindViewById<TextView>(Resource.Id.tvCo2StateBar);
                tvVocStateBar = view.FindViewById<TextView>(Resource.Id.tvVocStateBar);


                txtCo2 = view.FindViewById<TextView>(Resource.Id.txtCo2);
                txtCo2Voc = view.FindViewById<TextView>(Resource.Id.tvVoc);

                setValuesCo2(LinkerCo2Room.getDataCo2Init(this.habitacion));
                setValuesVoc(LinkerCo2Room.getDataVocInit(this.habitacion));

                // Is_Update is set inside runUpdate, so this only blocks a new loop once one has
                // actually begun.
                if (!Is_Update)
                {
                    Task task = new Task(delegate
                    {
                        runUpdate();
                    });

                    task.Start();
                }

                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Averages the list into Co2Average and shows it; null or empty lists are ignored.
        /// </summary>
        public void setValuesCo2(List<double> ListCo2)
        {
            try
            {
                if (ListCo2 != null)
                {
                    if (ListCo2.Count > 0)
                    {
                        calculateAverageTotal(ListCo2);

                        double Co2 = Co2Average;

                        setData(Co2);
                    }
                }
            }
            catch
            {
            }

        }

        /// <summary>
        /// Only positive values are shown. Convert.ToString of the rounded average gives a whole
        /// number; for example, 415 becomes "415".
        /// </summary>
        public void setData(double Co2)
        {
            try
            {
                if (Co2 > 0)
                {
                    string Co2num = Convert.ToString(Co2);

                    txtCo2.Text = Co2num;
                    selectColor(Co2);
                }

            }
            catch
            {
            }

        }

        /// <summary>
        /// Shares Co2Average with the CO2 path, so the VOC average overwrites it; the local named
        /// Co2 holds the VOC value.
        /// </summary>
        public void setValuesVoc(List<double> ListVoc)
        {
            try
            {
                if (ListVoc != null)
                {
                    if (ListVoc.Count > 0)
                    {
                        calculateAverageTotal(ListVoc);

                        double Co2 = Co2Average;

                        setDataVoc(Co2);
                    }
                }
            }
            catch
            {
            }

        }

        /// <summary>
        /// Unlike setData, there is no positive check: any value, including 0, is written and
        /// passed to selectVocColor.
        /// </summary>
        public void setDataVoc(double Voc)
        {
            try
            {
                string Vocnum = Convert.ToString(Voc);

                txtCo2Voc.Text = Vocnum;
                selectVocColor(Voc);

            }
            catch
            {
            }

        }

        /// <summary>
        /// Plain mean rounded to a whole number. Math.Round with a digit count rounds half to even,
        /// so [400, 415, 430] gives 1245 / 3 = 415, and a mean of 412.5 gives 412. An empty list
        /// would make 0 / 0 give NaN rather than throw, but the callers only pass non-empty lists.
        /// </summary>
        double calculateAverage(List<double> list)
        {
            try
            {
                int elements = 0;
                double suma = 0.0;

                foreach (double element in list)
                {
                    suma += element;
                    elements++;
                }

                return Math.Round((suma / elements), 0);
            }
            catch
            {
                return 0;
            }

        }

        /// <summary>
        /// Leaves Co2Average untouched for null or empty input.
        /// </summary>
        public void calculateAverageTotal(List<double> ListCo2)
        {
            try
            {
                if (ListCo2 != null)
                {
                    if (ListCo2.Count > 0)
                    {
                        Co2Average = calculateAverage(ListCo2);
                    }
                }

            }
            catch
            {
            }
        }

        /// <summary>
        /// Realizo la limpieza de los elementos de la actividad una vez abandonada la misma.
        /// </summary>
        public void Dispose()
        {
            // Disposes the view and text views, then clears the references. The two blocks have
            // separate catches, so a disposal failure still lets the nulling run; GC.Collect then
            // forces a collection.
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
                }
                catch { }

                try
                {
                    this.txtCo2 = null;
                    this.lyCo2 = null;
                    this.txtCo2Voc = null;

                    this.tvCo2StateBar = null;
                    this.tvVocStateBar = null;
                }
                catch { }

                System.GC.Collect();
            }
            catch
            {
            }
        }
    }
}
