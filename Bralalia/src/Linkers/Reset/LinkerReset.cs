/*
 * Sends a reset command for each window of the current home. For each window the service
 * acknowledges, its local window, schema, service and wifi device records are deleted. runAction
 * counts the windows attempted and the resets that succeeded, and ControlReset_Click compares the
 * two counts.
 */
using System;
using System.Linq;
using System.Threading;
using Android.Content.PM;
using Bralalia.Services.Home.Utils;
using CyviZa.Administration.Reset;
using Core.Operations;
using Core.Services;
using Core.Environment;
using Modelo.BlickState;
using Modelo.DeviceWifi;
using Modelo.Schema;
using Modelo.Servicios;
using Modelo.Ventanas;

namespace Bralalia.Linkers.Reset
{
    public static class LinkerReset
    {
        #region VARIABLES GLOBALES
        /// <summary>
        /// Both counters are reset at the start of each runAction, so they describe the last run
        /// only.
        /// </summary>
        public static int Exito = 0;
        public static int WindowsDo = 0;
        static int MyMutex = 0;
        static Object Locked = new Object();
        #endregion

        /// <summary>
        /// Windows are reset one after another on the calling thread. An exception from any window
        /// stops the loop and propagates to the caller.
        /// </summary>
        public static void runAction()
        {
            WindowsDo = 0;
            Exito = 0;
            foreach (SchemaTable item in SchemaDatabase.GetDatabase().GetAllByHome(clsEnvironment.Home))
            {
                WindowsDo++;
                runReset(VentanaDatabase.GetDatabase().Get(item.Id_Window).Id_Window);
            }
        }

        public static bool ControlReset_Click()
        {
            try
            {
                runAction();

                // True only if every window was acknowledged. With 3 windows and 2 successes,
                // Exito is 2 and WindowsDo is 3, so the result is false.
                return Exito == WindowsDo;
            }
            catch
            {
                return false;
            }
        }

        #region VENTANAS DEL SISTEMA
        private static void runReset(string Id_Window)
        {
            using (Reset_Window reset = new Reset_Window())
            {
                // The room id is read from the schema before any record is deleted, because the
                // schema entry is removed further down.
                Remote_Data Data
                    = reset.setDo(clsEnvironment.Id, clsEnvironment.Pin, clsEnvironment.Home, SchemaDatabase.GetDatabase().Get(Id_Window).ElementAt(0).Id_Room, Id_Window, clsOperations.OP_RESET, DateTime.Now.ToString());

                if (Data != null && Data.Ack)
                {
                    Exito++;
                    VentanaTable windowTable = VentanaDatabase.GetDatabase().Get(Id_Window);
                    // The schema, service and wifi records are removed only if deleting the window
                    // row succeeds.
                    if (VentanaDatabase.GetDatabase().Eliminar(windowTable))
                    {
                        SchemaTable schemaTable = SchemaDatabase.GetDatabase().Get(Id_Window).ElementAt(0);
                        SchemaDatabase.GetDatabase().Eliminar(schemaTable);

                        ServicioDatabase.GetDatabase().deleteWindow(Id_Window);

                        if (DeviceWifiDatabase.GetDatabase().exist(Id_Window))
                        {
                            DeviceWifiDatabase.GetDatabase().delete(DeviceWifiDatabase.GetDatabase().Get(Id_Window));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Waits while MyMutex is above zero, for up to 9 seconds per window, and always returns
        /// true.
        /// </summary>
        public static bool Semaphore(int Windows)
        {
            int Code = (Windows * 9);
            // For 3 windows, Code is 27, so the loop sleeps at most 27 times for one second each,
            // checking MyMutex before each sleep.
            for (int i = 0; MyMutex > 0 && i < Code; i++) Thread.Sleep(1000);

            return true;
        }
        #endregion

    }
}
