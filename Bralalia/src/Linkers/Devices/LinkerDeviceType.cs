/*
 * Looks up the device type number for a window id through Types.get, mapping any exception to 0.
 */
using System;
using Blick_Core.Core.Devices;

namespace Bralalia.Linkers.Devices
{
    public static class LinkerDeviceType
    {
        public static Int32 get(String Id_Window)
        {
            try
            {
                return Types.get(Id_Window);
            }
            catch (Exception)
            {
                return 0;
            }
        }
    }
}
