/*
 * Reads an oscillation state value for windows. For one window, GetStateOscilo(Window) creates or
 * rebinds a shared static instance, and run gets a table from the inherited handleRequest. run
 * returns the integer value, or 777 on any failure. For several windows, an instance built from a
 * windows string makes one clsRemoteMultisensor call and returns the per-window results with their
 * values passed through Convert.ToInt32.
 */
using System;
using CyviZa.Remote_Multisensor;
using Core.Controls;
using Core.Environment;
using Core.Operations;
using Modelo.Ventanas;
using Newtonsoft.Json;

namespace Core.Services
{
    public class StateOscilo : Informer, IDisposable
    {
        /// <summary>
        /// Instance shared by both GetStateOscilo overloads. It is null until the Window overload
        /// first runs, and again after Dispose.
        /// </summary>
        static StateOscilo instance;

        private Modelo.Request.RequestTable RTable;
        public string Date;

        private int Code = clsOperations.OP_OSCILO_STATE;

        private bool Local = false;
        

        public StateOscilo(VentanaTable Window) : base(Window) { }

        private int Type = Types.clsTypes.TYPE_SENSOR;

        string Windows = null;

        /// <summary>
        /// Builds an instance apart from the shared one. It only keeps the windows string that
        /// multiRun passes to getDo.
        /// </summary>
        public StateOscilo(string windows)
        {
            this.Windows = windows;

        }

        /// <summary>
        /// 777 means no valid reading. run writes State only when the response is acknowledged, so
        /// a failed call leaves the last good value in place.
        /// </summary>
        public int State = 777;

        /// <summary>
        /// Returns null if the Window overload has not yet created an instance.
        /// </summary>
        public static StateOscilo GetStateOscilo()
        {
            return instance;
        }

        public static StateOscilo GetStateOscilo(VentanaTable Window)
        {
            if (instance == null)
            {
                instance = new StateOscilo(Window);
                return instance;
            }
            else
            {
                // An existing instance is kept and only pointed at the new window, so every caller
                // shares the same State and Date.
                instance.Window = Window;
                return instance;
            }
        }

        public int run()
        {
            try
            {
                RTable = handleRequest(Local, Code);

                if (RTable == null)
                {
                    // No table came back, so Date takes the current local time and the sentinel is
                    // returned.
                    Date = DateTime.Now.ToString();
                    return 777;
                }
                else
                {
                    // Date and Time are joined with no separator. Date is set before the Ack
                    // check, so a response without an acknowledgement still updates it.
                    Date = RTable.Date + RTable.Time;

                    if (RTable.Ack == false)
                    {
                        return 777;
                    }
                    else
                    {
                        // If Value cannot be converted, an exception goes to the catch, which
                        // returns 777 with Date already changed.
                        State = Convert.ToInt32(RTable.Value);
                        return State;
                    }
                }
            }
            catch
            {
                return 777;
            }
        }

        public Remote_Data multiRun(bool Static)
        {
            try
            {
                Remote_Data respuesta;

                // The using block disposes the transaction once getDo has returned.
                using (clsRemoteMultisensor transaction = new clsRemoteMultisensor())
                {
                    respuesta = transaction.getDo(Core.Environment.clsEnvironment.Id,
                                                  clsEnvironment.Pin,
                                                  clsEnvironment.Home,
                                                  clsOperations.OP_OSCILO_STATE,
                                                  Windows);
                }

                if (respuesta != null)
                {
                    if (respuesta.Windows_Success_Data != null)
                    {
                        int i = 0;
                        foreach (Window_Success case_Recognized in respuesta.Windows_Success_Data)
                        {
                            // Each Value is replaced by its Convert.ToInt32 result. A value that
                            // cannot be converted throws, and the whole call then returns null.
                            respuesta.Windows_Success_Data[i].Value = Convert.ToInt32(case_Recognized.Value);
                            i++;
                        }
                    }

                    return respuesta;
                }

                // No response from getDo; a null from the catch is not told apart from this case.
                return null;
            }
            catch
            {
                return null;
            }
        }

        public void Dispose()
        {
            // Clears the shared instance whichever object is disposed, so the next
            // GetStateOscilo(Window) builds a new one. The base Dispose runs last.
            instance = null;
            GC.SuppressFinalize(this);
            base.Dispose();
        }
    }
}
