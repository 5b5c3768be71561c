/*
 * Reads temperature and humidity for a window and keeps the latest values and their dates in
 * static fields. A value is written to the local state table only when it differs from the last
 * one written. init loads stored values, defaultValue clears them, and ControlTemperatura_Click
 * serializes reads under a lock.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.Widget;
using Core;
using Core.Errors;
using Core.Operations;
using Modelo.BlickState;
using Modelo.Schema;
using Modelo.Servicios;
using Modelo.Ventanas;
using Modelo.WindowConnection;
using System;


namespace Bralalia.Linkers.Window
{
    public static class LinkerTemperaturaWindow
    {
        /// <summary>
        /// Hold the last values written to the state table, which new readings are compared against
        /// to avoid repeated writes.
        /// </summary>
        public static double Static_Temperature = 0;
        public static double Static_Humedity = 0;
        /// <summary>
        /// Hold the raw results of the latest reads. A value of 777 marks a reading that is
        /// ignored, leaving Temperature, Humedity and their dates unchanged.
        /// </summary>
        private static double Aux1 = 0;
        private static double Aux2 = 0;
        private static object Lock = new object();
        public static String Date_Temp = null;
        public static String Date_Humed = null;
        /// <summary>
        /// These start at 25 until init, defaultValue or a reading replaces them.
        /// </summary>
        public static double Humedity = 25;
        public static double Temperature = 25;
        public static string Error_Message = null;

        public static bool ControlTemperatura_Click(VentanaTable Window,bool inBackGround)
        {
            try
            {
                lock (Lock)
                {
                    // Foreground reads create and dispose their own services, while background
                    // reads use the instances returned by GetTemperatura and GetHumedad.
                    if (!inBackGround)
                    {
                        using (Core.Services.Temperatura Temp = new Core.Services.Temperatura(Window))
                        {
                            Aux1 = Temp.run();
                            if (Aux1 != 777)
                            {
                                Temperature = Aux1;
                                Date_Temp = Temp.Date;
                            }
                        }
                     
                        using (Core.Services.Humedad Humed = new Core.Services.Humedad(Window))
                        {
                            Aux2 = Humed.run();
                            if (Aux2 != 777)
                            {
                                Humedity = Aux2;
                                Date_Humed = Humed.Date;
                            }
                        }
                    }
                    else
                    {
                        Aux1 = Core.Services.Temperatura.GetTemperatura(Window).run();
                        if (Aux1 != 777)
                        {
                            Temperature = Aux1;
                            Date_Temp = Core.Services.Temperatura.GetTemperatura().Date;
                        }

                        Aux2 = Core.Services.Humedad.GetHumedad(Window).run();
                        if (Aux2 != 777)
                        {
                            Humedity = Aux2;
                            Date_Humed = Core.Services.Humedad.GetHumedad().Date;
                        }
                    }

                    // One row is reused for both writes. The temperature fields are set and saved,
                    // then overwritten with the humidity fields and saved again.
                    Modelo.BlickState.BlickStateTable BlickStateTable = new Modelo.BlickState.BlickStateTable();
                    BlickStateTable.Id_Window = Window.Id_Window;
            
                    // Example: with Static_Temperature at 0, a reading of 21.5 is saved, and a
                    // second reading of 21.5 saves nothing. If the read returned 777, Temperature
                    // keeps its old value and nothing is saved, even if it differs.
                    if (Static_Temperature != Temperature && Aux1 != 777)
                    {
                        Static_Temperature = Temperature;
                        BlickStateTable.Op = clsOperations.OP_TEMP;
                        BlickStateTable.Value = Temperature;
                        BlickStateTable.Date = Date_Temp;
                        Modelo.BlickState.BlickStateDatabase.GetDatabase().setBlickState(BlickStateTable);
                    }

                    if (Static_Humedity != Humedity && Aux2 != 777)
                    {
                        Static_Humedity = Humedity;
                        BlickStateTable.Op = clsOperations.OP_HUMEDAD;
                        BlickStateTable.Value = Humedity;
                        BlickStateTable.Date = Date_Humed;
                        Modelo.BlickState.BlickStateDatabase.GetDatabase().setBlickState(BlickStateTable);
                    }

                    return true;
                }

            }
            catch
            {
                // On failure both values drop to 0 while the Static values stay as they were.
                Error_Message = clsErrorCode.getErrorMessage(750);
                Temperature = 0;
                Humedity = 0;
                return false;
            }
        }

        public static bool init(VentanaTable Window)
        {
            try
            {
                // The Static values go to 0 while Temperature and Humedity are loaded from the
                // table. As a result, the first later reading is saved even if it equals the
                // stored value, unless that value is 0.
                Static_Temperature = 0;
                Static_Humedity = 0;
                Temperature = 0;
                Humedity = 0;
                Temperature = Modelo.BlickState.BlickStateDatabase.GetDatabase().GetValue(Window.Id_Window, clsOperations.OP_TEMP);
                Humedity = Modelo.BlickState.BlickStateDatabase.GetDatabase().GetValue(Window.Id_Window, clsOperations.OP_HUMEDAD);
                // Convert.ToInt32 rounds to the nearest integer, so a stored temperature of 0.4
                // counts as missing and returns false with error 782, while 0.6 passes.
                if (Convert.ToInt32(Temperature) == 0)
                {

                    Error_Message = clsErrorCode.getErrorMessage(782);
                    return false;
                }

                return true;
            }
            catch
            {
                Temperature = 0;
                Humedity = 0;
                return false;
            }

        }

        /// <summary>
        /// Clears all four values to 0 without touching stored data.
        /// </summary>
        public static bool defaultValue()
        {
            try
            {
                Static_Temperature = 0;
                Static_Humedity = 0;
                Temperature = 0;
                Humedity = 0;
                return true;
            }
            catch
            {
                return false;
            }

        }
    }
}
