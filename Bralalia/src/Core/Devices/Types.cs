using System;

namespace Blick_Core.Core.Devices
{
    /// <summary>
    /// Device type of a window, read from the prefix of its id: "CPT" is a Compact (2), "E32" an
    /// Essential ESP32 (3). An unknown prefix gives 0.
    /// </summary>
    public static class Types
    {
        public static Int32 get(String Id_Window)
        {
            if (Id_Window.StartsWith("E32"))
                return 3;

            if (Id_Window.StartsWith("CPT"))
                return 2;

            return 0;
        }
    }
}
