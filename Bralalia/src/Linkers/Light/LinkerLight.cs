using Core.Errors;
using Core.Operations;
using Modelo.Ventanas;
using System;

namespace Bralalia.Linkers.Light
{
    /// <summary>
    /// Shared state for the light screen of a window. 777 from the service means no reading, and
    /// that value is neither shown nor stored.
    /// </summary>
    public static class LinkerLight
    {
        /// <summary>
        /// Last value stored locally; 777 means nothing stored since the screen left, so the next
        /// reading is always saved.
        /// </summary>
        public static int Static_Value = 777;
        private static double Aux = 0;
        private static object Lock = new object();
        public static String Date = null;
        public static double Value = 0;
        public static string Error_Message = null;

        public static bool Light_Click(VentanaTable Window, bool inBackGround)
        {
            try
            {
                lock (Lock)
                {
                    if (!inBackGround)
                    {
                        using (Core.Services.clsLight Light = new Core.Services.clsLight(Window))
                        {
                            Aux = Light.run();
                            Date = Light.Date;
                        }
                    }
                    else
                    {
                        Aux = Core.Services.clsLight.GetLight(Window).run();
                        Date = Core.Services.clsLight.GetLight().Date;
                    }

                    if (Aux == 777)
                    {
                        Error_Message = clsErrorCode.getErrorMessage(750);
                        return false;
                    }

                    Value = Aux;

                    if (Static_Value != Convert.ToInt32(Value))
                    {
                        Static_Value = Convert.ToInt32(Value);

                        Modelo.BlickState.BlickStateTable BlickStateTable = new Modelo.BlickState.BlickStateTable();
                        BlickStateTable.Id_Window = Window.Id_Window;
                        BlickStateTable.Op = clsOperations.OP_LIGHT;
                        BlickStateTable.Value = Value;
                        BlickStateTable.Date = Date;
                        Modelo.BlickState.BlickStateDatabase.GetDatabase().setBlickState(BlickStateTable);
                    }

                    return true;
                }
            }
            catch
            {
                Error_Message = clsErrorCode.getErrorMessage(750);
                Value = 0;
                return false;
            }
        }

        /// <summary>
        /// Loads the stored value so the screen shows something before the first live reading.
        /// </summary>
        public static bool init(VentanaTable Window)
        {
            try
            {
                Static_Value = 777;
                Value = Modelo.BlickState.BlickStateDatabase.GetDatabase().GetValue(Window.Id_Window, clsOperations.OP_LIGHT);
                return true;
            }
            catch
            {
                Value = 0;
                return false;
            }
        }

        public static bool defaultValue()
        {
            Static_Value = 777;
            Value = 0;
            return true;
        }
    }
}
