using Core.Errors;
using Modelo.Ventanas;
using System;
using System.Linq;

namespace Bralalia.Linkers.Window
{
    /// <summary>
    /// Moves a blind to one of its preset positions, 1 (opened) to 5 (closed), through the cloud.
    /// </summary>
    public static class LinkerPersianaDefaultWindow
    {
        public static string Error_Message = null;

        /// <summary>
        /// The room is taken from the first schema row for the window; if there is none, ElementAt
        /// throws and the catch reports error 750.
        /// </summary>
        public static bool Position_Click(VentanaTable Window, int Position)
        {
            try
            {
                Error_Message = null;

                using (Core.Services.BlindDefault Default = new Core.Services.BlindDefault(Core.Environment.clsEnvironment.Home, Modelo.Schema.SchemaDatabase.GetDatabase().Get(Window.Id_Window).ElementAt(0).Id_Room, Window, Position, false))
                {
                    if (Default.run())
                    {
                        return true;
                    }
                    else
                    {
                        Error_Message = clsErrorCode.getMessage(Default.Error_Code);
                        return false;
                    }
                }
            }
            catch
            {
                Error_Message = clsErrorCode.getErrorMessage(750);
                return false;
            }
        }
    }
}
