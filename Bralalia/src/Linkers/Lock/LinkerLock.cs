/*
 * Sends a close command for a single window, using the room it is mapped to in the local schema.
 * The Local flag is passed through to the command. Failures set Error_Message.
 */
using System.Linq;
using Core.Environment;
using Core.Errors;
using Core.Services;
using Modelo.Schema;
using Modelo.Ventanas;

namespace Bralalia.Linkers.Lock
{
    public static class LinkerLock
    {
        public static string Date;
        public static int Static_State;

        public static string Error_Message;
        public static bool Lock_Click(VentanaTable window, bool Local)
        {
            try
            {
                // The room id comes from the window's first schema entry. A window with no schema
                // entry throws at ElementAt(0) and ends in the catch with code 750.
                using (Close Close = new Close(clsEnvironment.Home, SchemaDatabase.GetDatabase().Get(window.Id_Window).ElementAt(0).Id_Room, window, Local))
                {
                    if (Close.run())
                    {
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
                // Code 750 covers exceptions. Service failures use the command's own Error_Code
                // instead.
                Error_Message = clsErrorCode.getErrorMessage(750);
                return false;
            }
        }
    }
}
