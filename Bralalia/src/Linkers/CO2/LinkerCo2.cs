using Core.Errors;
using Core.Operations;
using Modelo.Ventanas;
using System;

namespace Bralalia.Linkers.CO2
{
    /// <summary>
    /// Shared state for the CO2 and VOC screen of a window. 777 from either service means no
    /// reading, and that value is neither shown nor stored.
    /// </summary>
    public static class LinkerCo2
    {
        /// <summary>
        /// Last values stored locally; 777 means nothing stored since the screen left, so the next
        /// reading is always saved.
        /// </summary>
        public static int Static_Co2 = 777;
        public static int Static_Voc = 777;
        private static double Aux1 = 0;
        private static double Aux2 = 0;
        private static object Lock = new object();
        public static String Date_Co2 = null;
        public static String Date_Voc = null;
        public static double Value = 0;
        public static double Voc_Value = 0;
        public static string Error_Message = null;

        public static bool Co2_Click(VentanaTable Window, bool inBackGround)
        {
            try
            {
                lock (Lock)
                {
                    if (!inBackGround)
                    {
                        using (Core.Services.Co2 Co2 = new Core.Services.Co2(Window))
                        {
                            Aux1 = Co2.run();
                            if (Aux1 != 777)
                            {
                                Value = Aux1;
                                Date_Co2 = Co2.Date;
                            }
                        }

                        using (Core.Services.Voc Voc = new Core.Services.Voc(Window))
                        {
                            Aux2 = Voc.run();
                            if (Aux2 != 777)
                            {
                                Voc_Value = Aux2;
                                Date_Voc = Voc.Date;
                            }
                        }
                    }
                    else
                    {
                        Aux1 = Core.Services.Co2.GetCo2(Window).run();
                        if (Aux1 != 777)
                        {
                            Value = Aux1;
                            Date_Co2 = Core.Services.Co2.GetCo2().Date;
                        }

                        Aux2 = Core.Services.Voc.GetVoc(Window).run();
                        if (Aux2 != 777)
                        {
                            Voc_Value = Aux2;
                            Date_Voc = Core.Services.Voc.GetVoc().Date;
                        }
                    }

                    // The Aux check keeps a 777 reading from being stored; Value kept its old value.
                    Modelo.BlickState.BlickStateTable BlickStateTable = new Modelo.BlickState.BlickStateTable();
                    BlickStateTable.Id_Window = Window.Id_Window;

                    if (Static_Co2 != Convert.ToInt32(Value) && Aux1 != 777)
                    {
                        Static_Co2 = Convert.ToInt32(Value);
                        BlickStateTable.Op = clsOperations.OP_CO2;
                        BlickStateTable.Value = Value;
                        BlickStateTable.Date = Date_Co2;
                        Modelo.BlickState.BlickStateDatabase.GetDatabase().setBlickState(BlickStateTable);
                    }

                    if (Static_Voc != Convert.ToInt32(Voc_Value) && Aux2 != 777)
                    {
                        Static_Voc = Convert.ToInt32(Voc_Value);
                        BlickStateTable.Op = clsOperations.OP_VOC;
                        BlickStateTable.Value = Voc_Value;
                        BlickStateTable.Date = Date_Voc;
                        Modelo.BlickState.BlickStateDatabase.GetDatabase().setBlickState(BlickStateTable);
                    }

                    return true;
                }
            }
            catch
            {
                Error_Message = clsErrorCode.getErrorMessage(750);
                Value = 0;
                Voc_Value = 0;
                return false;
            }
        }

        /// <summary>
        /// Loads the stored values so the screen shows something before the first live reading.
        /// </summary>
        public static bool init(VentanaTable Window)
        {
            try
            {
                Static_Co2 = 777;
                Static_Voc = 777;
                Value = Modelo.BlickState.BlickStateDatabase.GetDatabase().GetValue(Window.Id_Window, clsOperations.OP_CO2);
                Voc_Value = Modelo.BlickState.BlickStateDatabase.GetDatabase().GetValue(Window.Id_Window, clsOperations.OP_VOC);
                return true;
            }
            catch
            {
                Value = 0;
                Voc_Value = 0;
                return false;
            }
        }

        public static bool defaultValue()
        {
            Static_Co2 = 777;
            Static_Voc = 777;
            Value = 0;
            Voc_Value = 0;
            return true;
        }
    }
}
