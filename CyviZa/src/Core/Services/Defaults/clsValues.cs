/*
 * Default operation values. They are static ints, not consts, so any code can change them at
 * runtime.
 */
namespace Core.Services.Defaults
{
    public static class clsValues
    {
        // Values
        public static int OP_APERTURA = 1;
        public static int OP_TEMP = 25;
        public static int OP_HUMEDAD = 25;
        public static int OP_POSITION_BLIND = 0;

        // Defines
        public static int OP_LIGHT = 0;
        public static int OP_CO2 = 400;
    }
}
