/*
 * Holds numeric operation codes as public static integer fields, grouped by value into single
 * digits, the fifties, six hundreds, nine hundreds and one thousands.
 */
namespace Core.Operations
{
    public static class clsOperations
    {
        /// <summary>
        /// These fields are static but neither const nor readonly, so any code can reassign one at
        /// runtime and every later reader sees the new value.
        /// </summary>
        public static int OP_APERTURA = 2;
        public static int OP_TEMP = 4;
        public static int OP_HUMEDAD = 5;
        public static int OP_POSITION_BLIND = 6;
        public static int OP_UP = 7;
        public static int OP_DOWN = 8;
        public static int OP_STOP = 9;
        public static int OP_BLIND_DEFAULT = 52;
 
        public static int OP_WINDOW_OPEN = 53;
        public static int OP_WINDOW_CLOSE = 54;
        public static int OP_OSCILO_STATE = 55;
        public static int OP_LIGHT = 57;
        public static int OP_CO2 = 58;
        public static int OP_VOC = 59;

        public static int OP_RESET = 602;

        public static int OP_CALIBRATION = 603;
        public static int OP_CALIBRATION_START = 605;
        public static int OP_CALIBRATION_END = 606;
        public static int OP_CALIBRATION_RESET = 607;
        public static int OP_ALARM_ON = 901;
        public static int OP_ALARM_OFF = 902;
        public static int OP_IS_RECEIVED = 1001;
        public static int OP_IS_COMPLETED = 1002;

    }
}
