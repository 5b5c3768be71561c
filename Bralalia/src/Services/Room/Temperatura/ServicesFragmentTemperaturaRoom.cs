/*
 * Shows a room's temperature and humidity, each as the average of a list of readings rounded to
 * one decimal. init clears the Temperatures and Humedities fields, lets
 * LinkerTemperaturaRoom.getDataTemperatureInit fill them by ref, and shows their averages before
 * starting runUpdate on a task. While resumed, visible and connected, the loop fetches fresh lists
 * through LinkerTemperaturaRoom.ControlTemperatura_Click and posts them to setValues on the UI
 * thread. Each average has its own field, reset to 0 before every calculation, and a value of 0 or
 * below is never written to its text view.
 */
using System;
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

namespace Bralalia.Services.Room.Temperatura
{
    public class ServicesFragmentTemperaturaRoom : AndroidX.Fragment.App.Fragment
    {

        public TextView Temperatura, Humedad;
        public RelativeLayout ControlTemperatura;
        public HabitacionTable habitacion = null;
        /// <summary>
        /// Average from the last calculateAverageTotalTemp call; it is 0 when that call had no
        /// readings.
        /// </summary>
        public double TemperatureAverage;
        /// <summary>
        /// Average from the last calculateAverageTotalHumed call; it is 0 when that call had no
        /// readings.
        /// </summary>
        public double HumedityAverage;
        /// <summary>
        /// Initial readings filled by init; the polling loop uses its own local lists instead.
        /// </summary>
        public List<double> Temperatures = new List<double>();
        public List<double> Humedities = new List<double>();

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

        public ServicesFragmentTemperaturaRoom()
        {
            this.habitacion = null;
        }

        public ServicesFragmentTemperaturaRoom(HabitacionTable habitacion)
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
                view = inflater.Inflate(Resource.Layout.temperatura_room, container, false);
                init(view);
                return view;
            }
            catch
            {
                // On failure the fragment is left without a view.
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
        /// Waits 4 s, then polls. It waits 30 s after a successful fetch, 5 s after a failed one or
        /// with no connection, 2 s while not visible, and 5 s between checks while paused. Any
        /// exception ends the loop, clears Is_Update and returns false.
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
                                List<double> Temperatures = new List<double>();
                                List<double> Humedities = new List<double>();

                                // On success, both lists are posted together even if one is empty;
                                // setValues skips empty ones.
                                if (LinkerTemperaturaRoom.ControlTemperatura_Click(this.habitacion, ref Temperatures, ref Humedities))
                                {
                                    Activity.RunOnUiThread(() =>
                                    {
                                        setValues(Temperatures, Humedities);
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
        /// Each list is handled on its own. An empty temperature list leaves the temperature text
        /// as it was, while humidity is still updated.
        /// </summary>
        public void setValues(List<double> Temperatures, List<double> Humedities)
        {
            if (Temperatures.Count > 0)
            {
                calculateAverageTotalTemp(Temperatures);
                this.setDataTemp(TemperatureAverage);
            }

            if (Humedities.Count > 0)
            {
                calculateAverageTotalHumed(Humedities);
                this.setDataHumed(HumedityAverage);
            }

        }

        bool init(View view)
        {
            try
            {
                this.view = view;

                activity = this.Activity;

                // Clears readings left from an earlier init on this instance, so they are not
                // averaged with the new ones.
                if (Temperatures.Count > 0)
                {
                    Temperatures.Clear();
                }

                if (Humedities.Count > 0)
                {
                    Humedities.Clear();
                }


                this.Temperatura = view.FindViewById<TextView>(Resource.Id.txtTemperatura);
                this.Humedad = view.FindViewById<TextView>(Resource.Id.txtHumedad);


                // The fields are passed by ref, so the linker may fill them or replace them with
                // new lists.
                LinkerTemperaturaRoom.getDataTemperatureInit(this.habitacion, ref this.Temperatures, ref this.Humedities);

                setValuesTemp();
                setValuesHumed();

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
        /// Shows the average of the Temperatures field as filled by init.
        /// </summary>
        public void setValuesTemp()
        {
            try
            {
                if (Temperatures != null)
                {
                    if (Temperatures.Count > 0)
                    {
                        calculateAverageTotalTemp(Temperatures);

                        double TemperatureAverage = this.TemperatureAverage;

                        this.setDataTemp(TemperatureAverage);

                    }
                }
            }
            catch
            {
            }

        }

        /// <summary>
        /// Only positive values are written, so an average of 0, which is also what an empty list
        /// yields, leaves the previous text.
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

        /// <summary>
        /// Shows the average of the Humedities field as filled by init.
        /// </summary>
        public void setValuesHumed()
        {
            try
            {
                if (Humedities != null)
                {
                    if (Humedities.Count > 0)
                    {
                        calculateAverageTotalHumed(Humedities);

                        double HumedityAverage = this.HumedityAverage;

                        this.setDataHumed(HumedityAverage);

                    }
                }
            }
            catch
            {
            }

        }

        /// <summary>
        /// Same rule as setDataTemp: 0 or below leaves the humidity text unchanged.
        /// </summary>
        public void setDataHumed(double humedad)
        {
            try
            {
                if (humedad > 0)
                {
                    Humedad.Text = Convert.ToString(humedad);

                }
            }
            catch
            {
            }

        }

        /// <summary>
        /// Mean rounded to one decimal, half to even. For example, [21.3, 21.8, 22.0] sums to 65.1
        /// and gives 21.7.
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

                return Math.Round((suma / elements), 1);
            }
            catch
            {
                return 0;
            }

        }

        /// <summary>
        /// Resets to 0 first, so null or empty input yields 0, which setDataTemp then declines to
        /// show.
        /// </summary>
        public void calculateAverageTotalTemp(List<double> Temperatures)
        {
            try
            {
                TemperatureAverage = 0;

                if (Temperatures != null)
                {
                    if (Temperatures.Count > 0)
                    {
                        TemperatureAverage = calculateAverage(Temperatures);
                    }
                }

            }
            catch
            {
            }
        }

        /// <summary>
        /// Same reset-then-average steps for humidity; null or empty input leaves HumedityAverage
        /// at 0.
        /// </summary>
        public void calculateAverageTotalHumed(List<double> Humedities)
        {
            try
            {
                HumedityAverage = 0;

                if (Humedities != null)
                {
                    if (Humedities.Count > 0)
                    {
                        HumedityAverage = calculateAverage(Humedities);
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
                    this.view.Dispose();
                    this.Temperatura.Dispose();
                    this.Humedad.Dispose();
                    this.ControlTemperatura.Dispose();

                    this.view.Dispose();
                }
                catch { }

                try
                {
                    this.view = null;

                    this.Temperatura = null;
                    this.Humedad = null;
                    this.ControlTemperatura = null;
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
