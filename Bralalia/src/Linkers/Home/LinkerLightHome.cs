using System;
using System.Collections.Generic;
using Android.Content;
using Android.Graphics;
using Android.Media;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Bralalia.Services.Home.Utils;
using Core.Operations;
using Core.Services;
using Core.Environment;
using Modelo.BlickState;
using Modelo.Servicios;
using Modelo.Ventanas;
using Modelo.WindowConnection;
using Xamarin.Essentials;

namespace Bralalia.Linkers.Home
{
    /// <summary>
    /// Reads home-wide light sensors, caches them per window, and returns lists of lux values.
    /// </summary>
    public static class LinkerLightHome
    {
        static Object Lock = new Object();
        #region LIGHT FUNCTIONS
        //!  Método de clase LinkerLigthHome
        /*!
           * Recibimos el listado de luz
           * ejecutamos una consulta al WebService con el `id_Home`
           * desglosamos la respuesta y lo empezamos a recorrer
           * Dentro del recorrido se ejecuta el siguiente algoritmo
           * Guarda en la Base de Datos la Ventana, la Operación, el valor y la fecha del sensor
           * Adjunta la luz al listado
           * En caso de algun error retornamos falso
           * 
       */
        //! Método getDataLight
        /*!
          \param ListLight 
          \return Retorna el estado de la operación
        */
        public static bool getDataLight(ref List<double> ListLight)
        {
            try
            {
                lock (Lock)
                {
                    using (clsLight request = new clsLight(clsEnvironment.Home))
                    {
                        // Unlike CO2 and temperature, light readings are cached and listed for
                        // every window, with no active check.
                        foreach (CyviZa.Remote_Sensor_Home.Sensor_Data Data in request.runHome().Sensor_Data)
                        {
                            foreach (CyviZa.Remote_Sensor_Home.Sensors Sensors in Data.Sensors)
                            {
                                BlickStateTable blickTable = new BlickStateTable();
                                blickTable.Id_Window = Data.Id_Window;
                                blickTable.Op = clsOperations.OP_LIGHT;
                                blickTable.Value = Sensors.Value;
                                blickTable.Date = Sensors.Date;
                                BlickStateDatabase.GetDatabase().setBlickState(blickTable);

                                ListLight.Add(Sensors.Value);
                            }
                        }
                    }
                }

                // Any values appended before an exception stay in ListLight even though false is
                // returned.
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Builds the light list from cache for active windows that have service S6.
        /// </summary>
        public static List<double> getDataLightInit()
        {
            double luz = 0;

            try
            {
                List<double> ListLigth = new List<double>();

                foreach (VentanaTable ventanaTable in ServicesTabsPagerAdapterHome.windows)
                {
                    try
                    {
                        if (ServicioDatabase.GetDatabase().Existe("S6", ventanaTable.Id_Window))
                        {
                            if (WindowConnectionDatabase.GetDatabase().Get(ventanaTable.Id_Window).Active)
                            {
                                luz = BlickStateDatabase.GetDatabase().GetValue(ventanaTable.Id_Window, clsOperations.OP_LIGHT);

                                // Compares after rounding to an integer, so any cached value
                                // between 776.5 and 777.5 is excluded, not just exactly 777.
                                if (Convert.ToInt32(luz) != 777) ListLigth.Add(luz);
                            }
                        }
                    }
                    catch
                    {
                        // A per-window failure skips that window only.
                        luz = 0;
                    }
                }

                return ListLigth;
            }
            catch
            {
                return null;
            }
        }

        #endregion
        #region BUTTON ACTIONS
        //!  Método de clase LinkerLigthHome
        /*!
           * Llamamos al método `getDataLight`
           * Retornamos según si el listado contiene datos o no
           * En caso de algun error retornamos nulo
           * 
       */
        //! Método ControlCo2_Click
        /*!
          \param ListLight 
          \return Retorna el valor de Lux
        */
        public static List<double> ControlCo2_Click(ref List<double> ListLight)
        {
            try
            {
                // The boolean result of getDataLight is not checked. Only the resulting list size
                // decides what is returned.
                getDataLight(ref ListLight);

                if (ListLight.Count > 0) return ListLight;
                else return null;
            }
            catch
            {
                return null;
            }
        }
        #endregion
    }
}
