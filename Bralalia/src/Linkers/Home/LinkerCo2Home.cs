using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Media;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Bralalia.Services.Home.Utils;
using Core.Operations;
using Modelo.BlickState;
using Modelo.Servicios;
using Modelo.Ventanas;
using Core.Services;
using Core.Environment;
using Modelo.WindowConnection;
using Xamarin.Essentials;

namespace Bralalia.Linkers.Home
{
    /// <summary>
    /// Reads home-wide CO2 and VOC sensors, caches each reading per window, and exposes lists of
    /// values for display.
    /// </summary>
    public static class LinkerCo2Home
    {
        /// <summary>
        /// Shared by the CO2 and VOC readers and by ControlCo2_Click. Lock in C# is reentrant, so
        /// the nested acquisitions from ControlCo2_Click do not deadlock.
        /// </summary>
        static Object Lock = new Object();
        #region COMPORTAMIENTO DE CO2 HOME

        //!  Método de clase LinkerCO2Home
        /*!
           * Recibimos el listado de CO2
           * Recorremos todas las ventanas que existen en la casa
           * En caso de estar activas obtenemos los datos
           * Guardamos los datos en Base de Datos
           * adjuntamos los datos al listado
           * retornamos verdadero
           * En caso de algun error retornamos falso
           * 
       */
        //! Método getDataCo2
        /*!
          \param ListCo2 
          \return Retorna el estado de la operación
        */
        public static bool getDataCo2(ref List<double> ListCo2)
        {
            try
            {
                lock (Lock)
                {
                    using (Co2 request = new Co2(clsEnvironment.Home))
                    {
                        // One remote request covers the whole home. Every sensor entry of every
                        // window is walked, so a window can add several values.
                        foreach (CyviZa.Remote_Sensor_Home.Sensor_Data Data in request.runHome().Sensor_Data)
                        {
                            foreach (CyviZa.Remote_Sensor_Home.Sensors Sensors in Data.Sensors)
                            {
                                // The active flag is read per sensor entry. An unknown window id
                                // or a null record throws and ends the whole call with false.
                                if (WindowConnectionDatabase.GetDatabase().Get(Data.Id_Window).Active)
                                {
                                    BlickStateTable blickTable = new BlickStateTable();
                                    blickTable.Id_Window = Data.Id_Window;
                                    blickTable.Op = clsOperations.OP_CO2;
                                    blickTable.Value = Sensors.Value;
                                    blickTable.Date = Sensors.Date;
                                    // The cache row is written before the value is listed, so
                                    // values already cached stay stored even if a later entry
                                    // fails.
                                    BlickStateDatabase.GetDatabase().setBlickState(blickTable);

                                    ListCo2.Add(Sensors.Value);
                                }
                            }
                        }
                    }

                    return true;
                }
            }
            catch
            {
                // Values added before the failure stay in ListCo2, so the caller may receive a
                // partial list together with false.
                return false;
            }
        }
        //!  Método de clase LinkerCO2Home
        /*!
           * Recibimos el listado de VOCs
           * ejecutamos una consulta al WebService con el `id_Home`
           * desglosamos la respuesta y lo empezamos a recorrer
           * Dentro del recorrido se ejecuta el siguiente algoritmo
           * Solo se procesan las ventanas activas
           * Guarda en la Base de Datos la Ventana, la Operación, el valor y la fecha del sensor
           * Adjunta el VOC al listado
           * En caso de algun error retornamos falso
           * 
       */
        //! Método getDataVoc
        /*!
          \param ListVoc 
          \return Retorna el estado de la operación
        */
        public static bool getDataVoc(ref List<double> ListVoc)
        {
            try
            {
                lock (Lock)
                {
                    using (Voc request = new Voc(clsEnvironment.Home))
                    {
                        foreach (CyviZa.Remote_Sensor_Home.Sensor_Data Data in request.runHome().Sensor_Data)
                        {
                            foreach (CyviZa.Remote_Sensor_Home.Sensors Sensors in Data.Sensors)
                            {
                                if (WindowConnectionDatabase.GetDatabase().Get(Data.Id_Window).Active)
                                {
                                    BlickStateTable blickTable = new BlickStateTable();
                                    blickTable.Id_Window = Data.Id_Window;
                                    blickTable.Op = clsOperations.OP_VOC;
                                    blickTable.Value = Sensors.Value;
                                    blickTable.Date = Sensors.Date;
                                    BlickStateDatabase.GetDatabase().setBlickState(blickTable);

                                    ListVoc.Add(Sensors.Value);
                                }
                            }
                        }
                    }
                }

                // Values added before an exception remain in ListVoc even when false is returned.
                return true;
            }
            catch
            {
                return false;
            }
        }
        #endregion
        /// <summary>
        /// Builds the CO2 list from cached values only, for use before any remote call. It covers
        /// windows in ServicesTabsPagerAdapterHome.windows that have service S7 and are active.
        /// </summary>
        public static List<double> getDataCo2Init()
        {
            double voc = 0;

            try
            {
                List<double> ListCo2 = new List<double>();

                foreach (VentanaTable ventanaTable in ServicesTabsPagerAdapterHome.windows)
                {
                    try
                    {
                        // CO2 reuses the S7 check, the same service flag as VOC.
                        if (ServicioDatabase.GetDatabase().Existe("S7", ventanaTable.Id_Window))
                        {
                            if (WindowConnectionDatabase.GetDatabase().Get(ventanaTable.Id_Window).Active)
                            {
                                voc = BlickStateDatabase.GetDatabase().GetValue(ventanaTable.Id_Window, clsOperations.OP_CO2);

                                // Zero and negative cached values are left out. Unlike the VOC
                                // list, 777 is not filtered here.
                                if (voc > 0) ListCo2.Add(voc);
                            }
                        }
                    }
                    catch
                    {
                        // A failure on one window skips only that window and the loop continues.
                        voc = 0;
                    }
                }

                return ListCo2;
            }
            catch
            {
                // Returns null rather than an empty list if the window collection itself cannot be
                // iterated.
                return null;
            }
        }

        public static List<double> getDataVocInit()
        {
            double voc = 0;

            try
            {
                List<double> ListVoc = new List<double>();

                foreach (VentanaTable ventanaTable in ServicesTabsPagerAdapterHome.windows)
                {
                    try
                    {
                        if (ServicioDatabase.GetDatabase().Existe("S7", ventanaTable.Id_Window))
                        {
                            if (WindowConnectionDatabase.GetDatabase().Get(ventanaTable.Id_Window).Active)
                            {
                                voc = BlickStateDatabase.GetDatabase().GetValue(ventanaTable.Id_Window, clsOperations.OP_VOC);
                                // Keeps only positive values other than 777. For example, cached
                                // values 0, 350 and 777 give [350].
                                if (voc > 0 && voc != 777) ListVoc.Add(voc);
                            }
                        }
                    }
                    catch
                    {
                        voc = 0;
                    }
                }

                return ListVoc;
            }
            catch
            {
                return null;
            }
        }

        //!  Método de clase LinkerCo2Home
        /*!
           * se obtienen los valores de Co2 y Voc, guardamos en base de datos para recuperarlos en caso de perder conexion
           * retornamos el método con el estado de la operación
           * En caso de algun error retornamos falso
           * 
       */
        public static bool ControlCo2_Click(ref List<double> ListCo2, ref List<double> ListVoc)
        {
            try
            {
                lock (Lock)
                {
                    bool co2Ok = getDataCo2(ref ListCo2); //Obtenemos el valor de CO2
                    bool vocOk = getDataVoc(ref ListVoc); //Obtenemos el valor de VOCs

                    return co2Ok || vocOk;
                }
            }
            catch
            {
                return false;
            }
        }
    }
}
