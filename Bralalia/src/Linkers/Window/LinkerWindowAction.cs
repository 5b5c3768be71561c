/*
 * Opens and closes a window and records the result. Each click sends its command through a Core
 * service for the window's room, and on success stores the new state in the local state table and
 * in Static_State. init loads the stored state and defaultValue resets it.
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
using Modelo.Servicios;
using Modelo.Ventanas;
using System;
using System.Linq;

namespace Bralalia.Linkers.Window
{
    public static class LinkerWindowAction
    {
        public static String Date;
        /// <summary>
        /// Set to 1 after a successful open and 0 after a close. init sets 777 before loading, and
        /// a failed load leaves 0.
        /// </summary>
        public static int Static_State;
        public static string Error_Message;
        /// <summary>
        /// If the stored value is read and converted, Static_State holds it; otherwise the catch
        /// sets 0 and returns false.
        /// </summary>
        public static bool init(VentanaTable Window)
        {
            try
            {
                Static_State = 777;
                Static_State = Convert.ToInt32(BlickStateDatabase.GetDatabase().GetValue(Window.Id_Window, clsOperations.OP_OSCILO_STATE));
                return true;
            }
            catch
            {
                Static_State = 0;
                return false;
            }

        }

        public static bool defaultValue()
        {
            try
            {
                Static_State = 777;
                return true;
            }
            catch
            {
                return false;
            }
        }

        public static bool Open_Click(VentanaTable window)
        {
            try
            {
                // The command is sent with the remote flag set to false and the room id from the
                // first schema row. An empty lookup throws and gives error 750.
                using (Core.Services.Open Open = new Core.Services.Open(Core.Environment.clsEnvironment.Home, Modelo.Schema.SchemaDatabase.GetDatabase().Get(window.Id_Window).ElementAt(0).Id_Room, window, false))
                {

                    if (Open.run())
                    {
                        // The state is stored with the current time as its date, so init later
                        // restores 1 for this window.
                        BlickStateTable BlickStateTable = new BlickStateTable();
                        BlickStateTable.Id_Window = window.Id_Window;
                        BlickStateTable.Op = clsOperations.OP_OSCILO_STATE;
                        BlickStateTable.Value = 1;
                        BlickStateTable.Date = DateTime.Now.ToString();
                        BlickStateDatabase.GetDatabase().setBlickState(BlickStateTable);
                        Static_State = 1;
                        return true;
                    }
                    else
                    {
                        // A failed run leaves Static_State and the table unchanged, and turns the
                        // service's Error_Code into the message.
                        Error_Message = clsErrorCode.getMessage(Open.Error_Code);
                        return false;
                    }
                }
            }
            catch
            {
                Error_Message = clsErrorCode.getErrorMessage(750);
                return false;
            }
        }

        /// <summary>
        /// Mirrors Open_Click, but stores 0 on success.
        /// </summary>
        public static bool Close_Click(VentanaTable window)
        {
            try
            {
                using (Core.Services.Close Close = new Core.Services.Close(Core.Environment.clsEnvironment.Home, Modelo.Schema.SchemaDatabase.GetDatabase().Get(window.Id_Window).ElementAt(0).Id_Room, window, false))
                {

                    if (Close.run())
                    {
                        BlickStateTable BlickStateTable = new BlickStateTable();
                        BlickStateTable.Id_Window = window.Id_Window;
                        BlickStateTable.Op = clsOperations.OP_OSCILO_STATE;
                        BlickStateTable.Value = 0;
                        BlickStateTable.Date = DateTime.Now.ToString();
                        BlickStateDatabase.GetDatabase().setBlickState(BlickStateTable);
                        Static_State = 0;
                        return true;
                    }
                    else
                    {
                        Error_Message = clsErrorCode.getMessage(Close.Error_Code);
                        return false;
                    }
                }
            }
            catch
            {
                Error_Message = clsErrorCode.getErrorMessage(750);
                return false;
            }
        }
    }
}
