/*
 * Mutable static category codes: sensor 1, actuator 2, information 3.
 */
namespace Core.Services.Types
{
    public static class clsTypes
    {
        public static int TYPE_SENSOR = 1;
        public static int TYPE_ACTUATOR = 2;
        public static int TYPE_INFORMATION = 3;
    }
}
