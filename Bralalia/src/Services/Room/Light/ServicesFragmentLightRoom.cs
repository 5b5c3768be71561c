/*
 * Shows a room's light level as the rounded average of a list of readings, with a coloured bar and
 * label for its band. init finds the two text views, shows the first readings from
 * LinkerLightRoom.getDataLightInit and starts runUpdate on a task. While resumed, visible and
 * connected, the loop fetches a list through LinkerLightRoom.ControlLight_Click and posts it to
 * the UI thread. setValuesLight averages the list into LightAverage, and setData shows it and
 * passes it to selectColor as an integer. Semaphore, Stop and Is_Update tie the loop to OnResume,
 * OnPause and OnDestroy.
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

namespace Bralalia.Services.Room.Light
{
    public class ServicesFragmentLightRoom : AndroidX.Fragment.App.Fragment
    {
        public TextView txtLight;
        public HabitacionTable habitacion;
        public TextView tvLightStateBar;
        public RelativeLayout lyLight;

        public ArrayList ListLight = new ArrayList();
        /// <summary>
        /// Last average from calculateAverageTotal; an empty or null list leaves it unchanged.
        /// </summary>
        public double LightAverage;

        //Declaracions

        public View view = null;
        public Activity activity;

        /// <summary>
        /// True while runUpdate's loop runs; init checks it before starting a task.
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

        public ServicesFragmentLightRoom()
        {
            this.habitacion = null;
        }

        public ServicesFragmentLightRoom(HabitacionTable habitacion)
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
                view = inflater.Inflate(Resource.Layout.light_room, container, false);
                init(view);
                return view;
            }
            catch
            {
                // On failure, the base implementation's view is returned instead of the inflated
                // layout.
                return base.OnCreateView(inflater, container, savedInstanceState);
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
        /// Waits 4 s, then polls. It waits 30 s after a fetch that returned readings, 5 s after an
        /// empty fetch or with no connection, 2 s while not visible, and 5 s between checks while
        /// paused. Any exception ends the loop, clears Is_Update and returns false.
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
                                List<double> ListLight = new List<double>();

                                // The return value is ignored; only whether the list came back
                                // non-empty decides what happens next.
                                LinkerLightRoom.ControlLight_Click(habitacion, ref ListLight);

                                if (ListLight.Count > 0)
                                {
                                    Activity.RunOnUiThread(() =>
                                    {
                                        setValuesLight(ListLight);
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

        /// <summary>
        /// Finds the views before the first setValuesLight call writes to them. A failure returns
        /// false without starting the polling task.
        /// </summary>
        bool init(View view)
        {
            try
            {
                this.view = view;

                activity = this.Activity;

                tvLightStateBar = view.FindViewById<TextView>(Resource.Id.tvLightStateBar);
                txtLight = view.FindViewById<TextView>(Resource.Id.txtLight);

                setValuesLight(LinkerLightRoom.getDataLightInit(habitacion));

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
        /// Bands on integer values: 2 or below, 3 to 5, 6 to 7, 8 to 10, and 11 and above. setData
        /// passes whole numbers, so no value falls between bands. For example, 4 gets Co2_Height
        /// and the normal label, and 0 or negative values land in the lowest band.
        /// </summary>
        public bool selectColor(double Value)
        {
            try
            {
                if (Value <= 2)
                {
                    tvLightStateBar.SetBackgroundResource(Resource.Drawable.Co2_Low);
                    tvLightStateBar.Text = this.Resources.GetString(Resource.String.light_room_muy_bajo);
                }

                if (Value >= 3 && Value <= 5)
                {
                    tvLightStateBar.SetBackgroundResource(Resource.Drawable.Co2_Height);
                    tvLightStateBar.Text = this.Resources.GetString(Resource.String.light_room_normal);
                }
                if (Value >= 6 && Value <= 7)
                {
                    tvLightStateBar.SetBackgroundResource(Resource.Drawable.Co2_Very_Height);
                    tvLightStateBar.Text = this.Resources.GetString(Resource.String.light_room_Alto);
                }
                if (Value >= 8 && Value <= 10)
                {
                    tvLightStateBar.SetBackgroundResource(Resource.Drawable.Co2_Super_Height);
                    tvLightStateBar.Text = this.Resources.GetString(Resource.String.light_room_muy_alto);
                }
                if (Value >= 11)
                {
                    tvLightStateBar.SetBackgroundResource(Resource.Drawable.Light_Super_height);
                    tvLightStateBar.Text = this.Resources.GetString(Resource.String.light_room_super_alto);
                }

                return true;
            }
            catch
            {
                return false;
            }
        }

        public void setValuesLight(List<double> ListLight)
        {
            try
            {
                if (ListLight != null)
                {
                    if (ListLight.Count > 0)
                    {
                        calculateAverageTotal(ListLight);
                        this.setData(LightAverage);
                    }
                }
            }
            catch
            {
            }
        }

        public void setData(double Light)
        {
            try
            {
                string Lightnum = Convert.ToString(Light);
                txtLight.Text = Lightnum;
                // The text is set before parsing, so it still shows if the parse fails. The string
                // comes from an average rounded to 0 decimals: [3, 4, 4] averages 3.67, rounds to
                // 4, shows "4" and selects the 3 to 5 band.
                selectColor(Convert.ToInt32(Lightnum));
            }
            catch
            {
            }

        }

        /// <summary>
        /// Mean rounded to a whole number, half to even; the callers pass only non-empty lists.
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
        /// Leaves LightAverage untouched for null or empty input.
        /// </summary>
        public void calculateAverageTotal(List<double> ListLight)
        {
            try
            {
                if (ListLight != null)
                {
                    if (ListLight.Count > 0)
                    {
                        LightAverage = calculateAverage(ListLight);
                    }
                }

            }
            catch
            {
            }
        }

        /// <summary>
        /// Realizo la limpieza de los elementos de la actividad una vez abandonado la misma.
        /// </summary>
        public void Dispose()
        {
            // Disposes the views, then clears the references in a separate block, so a disposal
            // failure still lets the nulling run. GC.Collect then forces a collection.
            try
            {

                try
                {
                    this.txtLight.Dispose();
                    this.view.Dispose();
                    this.lyLight.Dispose();

                    this.view.Dispose();
                    this.tvLightStateBar.Dispose();
                    this.txtLight.Dispose();
                }
                catch { }

                try
                {
                    this.txtLight = null;
                    this.tvLightStateBar = null;
                    this.lyLight = null;

                    this.view = null;

                    this.txtLight = null;

                    this.view = null;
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
