using System;
using System.Collections.Generic;
using Android.App;
using Android.Views;
using Bralalia.Services.Home.Utils;
using Core.Environment;
using Core.Operations;
using Core.Services;
using Modelo.BlickState;
using Modelo.Ventanas;
using Modelo.WindowConnection;
using static Android.Widget.CompoundButton;
using Humedad = Core.Services.Humedad;
using Temperatura = Core.Services.Temperatura;

namespace Bralalia.Linkers.Home
{
    /// <summary>
    /// Reads home-wide temperature and humidity, caches them per window, and exposes value lists
    /// for display.
    /// </summary>
    public static class LinkerTemperaturaHome
    {
        static Object Lock = new Object();
        #region COMPORTAMIENTO DE TEMPERATURA

        //!  Método de clase LinkerTemperaturaHome
        /*!
           * Recibimos el listado de temeraturas
           * ejecutamos una consulta al WebService con el `id_Home`
           * desglosamos la respuesta y lo empezamos a recorrer
           * Dentro del recorrido se ejecuta el siguiente algoritmo
           * Solo se procesan las ventanas activas
           * Guarda en la Base de Datos la Ventana, la Operación, el valor y la fecha del sensor
           * Adjunta la Temperatura al listado
           * En caso de algun error retornamos falso
           * 
       */
        //! Método getDataTemperature
        /*!
          \param Temperatures
          \return Retorna el estado de la operación
        */
        public static bool getDataTemperature(ref List<double> Temperatures)
        {
            try
            {
                using (Temperatura request = new Temperatura(clsEnvironment.Home))
                {
                    // A single home request is made. Only active windows are cached and listed,
                    // and an unknown window id throws and ends the call with false.
                    foreach (CyviZa.Remote_Sensor_Home.Sensor_Data Data in request.runHome().Sensor_Data)
                    {
                        foreach (CyviZa.Remote_Sensor_Home.Sensors Sensors in Data.Sensors)
                        {
                            if (WindowConnectionDatabase.GetDatabase().Get(Data.Id_Window).Active)
                            {
                                BlickStateTable blickTable = new BlickStateTable();
                                blickTable.Id_Window = Data.Id_Window;
                                blickTable.Op = clsOperations.OP_TEMP;
                                blickTable.Value = Sensors.Value;
                                blickTable.Date = Sensors.Date;
                                BlickStateDatabase.GetDatabase().setBlickState(blickTable);

                                // Values added before an exception stay in the list even when
                                // false is returned.
                                Temperatures.Add(Sensors.Value);
                            }
                        }
                    }
                }

                return true;
            }
            catch
            {
                return false;
            }
        }
        //! Método de clase LinkerTemperaturaHome
        /*!
           * Recibimos el listado de humedad
           * ejecutamos una consulta al WebService con el `id_Home`
           * desglosamos la respuesta y lo empezamos a recorrer
           * Dentro del recorrido se ejecuta el siguiente algoritmo
           * Solo se procesan las ventanas activas
           * Guarda en la Base de Datos la Ventana, la Operación, el valor y la fecha del sensor
           * Adjunta la Humedad al listado
           * En caso de algun error retornamos falso
           * 
       */
        //! Método getDataHumedad
        /*!
          \param Humedities 
          \return Retorna el estado de la operación
        */
        public static bool getDataHumedad(ref List<double> Humedities)
        {
            try
            {
                // The same flow as temperature, but stored under OP_HUMEDAD.
                using (Humedad request = new Humedad(clsEnvironment.Home))
                {
                    foreach (CyviZa.Remote_Sensor_Home.Sensor_Data Data in request.runHome().Sensor_Data)
                    {
                        foreach (CyviZa.Remote_Sensor_Home.Sensors Sensors in Data.Sensors)
                        {
                            if (WindowConnectionDatabase.GetDatabase().Get(Data.Id_Window).Active)
                            {
                                BlickStateTable blickTable = new BlickStateTable();
                                blickTable.Id_Window = Data.Id_Window;
                                blickTable.Op = clsOperations.OP_HUMEDAD;
                                blickTable.Value = Sensors.Value;
                                blickTable.Date = Sensors.Date;
                                BlickStateDatabase.GetDatabase().setBlickState(blickTable);

                                Humedities.Add(Sensors.Value);
                            }
                        }
                    }
                }

                return true;
            }
            catch
            {
                return false;
            }
        }
        #endregion

        /// <summary>
        /// Fills both lists from cached values for active windows that have service S2. It makes no
        /// remote call.
        /// </summary>
        public static bool getDataTemperatureInit(ref List<double> Temperatures, ref List<double> Humedities)
        {
            // These starting values are overwritten before any use, so they never reach the lists.
            double temp = 25;
            double hume = 25;
            try
            {
                foreach (VentanaTable ventanaTable in ServicesTabsPagerAdapterHome.windows)
                {
                    try
                    {
                        if (Modelo.Servicios.ServicioDatabase.GetDatabase().Existe("S2", ventanaTable.Id_Window))
                        {
                            if (WindowConnectionDatabase.GetDatabase().Get(ventanaTable.Id_Window).Active)
                            {
                                temp = BlickStateDatabase.GetDatabase().GetValue(ventanaTable.Id_Window, clsOperations.OP_TEMP);
                                hume = BlickStateDatabase.GetDatabase().GetValue(ventanaTable.Id_Window, clsOperations.OP_HUMEDAD);

                                // Only positive readings are listed, so a cached temperature of 0
                                // or below is dropped. 777 is not filtered here.
                                if (temp > 0) Temperatures.Add(temp);
                                if (hume > 0) Humedities.Add(hume);
                            }
                        }
                    }
                    catch
                    {
                        // A failure on one window skips it. Either of its values may already have
                        // been added before the exception.
                        temp = 0;
                        hume = 0;
                    }
                }

                return true;
            }
            catch
            {
                return false;
            }
        }
        #region BUTTON ACTIONS
        //!  Método de clase LinkerTemperaturaHome
        /*!
           * se obtienen los valores de temeratura y humedad, guardamos en base de datos para recuperarlos en caso de perder conexion
           * retornamos el método con el estado de la operación
           * En caso de algun error retornamos falso
           * 
       */
        //! Método ControlTemperatura_Click
        /*!
          \param Temperatures
          \param Humedities
          \return Retorna el valor booleano según sea el estado
        */
        public static bool ControlTemperatura_Click(ref List<double> Temperatures, ref List<double> Humedities)
        {
            try
            {
                lock (Lock)
                {
                    // The two reads run in sequence. A humidity failure does not undo the
                    // temperature values already added.
                    getDataTemperature(ref Temperatures);
                    getDataHumedad(ref Humedities);

                    if (Temperatures.Count > 0 || Humedities.Count > 0) return true;
                    else return false;
                }
            }
            catch
            {
                return false;
            }
        }
        #endregion
    }
}
