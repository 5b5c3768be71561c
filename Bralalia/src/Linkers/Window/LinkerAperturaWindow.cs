using Core.Errors;
using Core.Operations;
using Modelo.Ventanas;
using System;

namespace Bralalia.Linkers.Window
{
    /// <summary>
    /// Shared state for the opening screen of a window: State is 1 open, 0 closed. 777 from the
    /// service means no reading, and that value is neither shown nor stored.
    /// </summary>
    public static class LinkerAperturaWindow
    {
        /// <summary>
        /// Last state stored locally; 777 means nothing stored since the screen left, so the next
        /// reading is always saved.
        /// </summary>
        public static int Static_Value = 777;
        private static int Aux = 0;
        private static object Lock = new object();
        public static String Date = null;
        public static int State = 0;
        public static string Error_Message = null;

        public static bool Window_Click(VentanaTable Window, bool inBackGround)
        {
            try
            {
                lock (Lock)
                {
                    if (!inBackGround)
                    {
                        using (Core.Services.Apertura Apertura = new Core.Services.Apertura(Window))
                        {
                            Aux = Apertura.run();
                            Date = Apertura.Date;
                        }
                    }
                    else
                    {
                        Aux = Core.Services.Apertura.GetApertura(Window).run();
                        Date = Core.Services.Apertura.GetApertura().Date;
                    }

                    if (Aux == 777)
                    {
                        Error_Message = clsErrorCode.getErrorMessage(750);
                        return false;
                    }

                    State = Aux;

                    if (Static_Value != State)
                    {
                        Static_Value = State;

                        Modelo.BlickState.BlickStateTable BlickStateTable = new Modelo.BlickState.BlickStateTable();
                        BlickStateTable.Id_Window = Window.Id_Window;
                        BlickStateTable.Op = clsOperations.OP_APERTURA;
                        BlickStateTable.Value = State;
                        BlickStateTable.Date = Date;
                        Modelo.BlickState.BlickStateDatabase.GetDatabase().setBlickState(BlickStateTable);
                    }

                    return true;
                }
            }
            catch
            {
                Error_Message = clsErrorCode.getErrorMessage(750);
                return false;
            }
        }

        /// <summary>
        /// Loads the stored state, which sensor pushes keep up to date (LinkerSensorUpdate).
        /// </summary>
        public static bool init(VentanaTable Window)
        {
            try
            {
                Static_Value = 777;
                State = Convert.ToInt32(Modelo.BlickState.BlickStateDatabase.GetDatabase().GetValue(Window.Id_Window, clsOperations.OP_APERTURA));
                return true;
            }
            catch
            {
                State = 0;
                return false;
            }
        }

        public static bool defaultValue()
        {
            Static_Value = 777;
            State = 0;
            return true;
        }
    }
}
