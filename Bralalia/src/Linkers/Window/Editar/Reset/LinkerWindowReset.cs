/*
 * Resets a window through the remote service, sending the reset operation and the current time.
 * Once the service acknowledges, it wipes the window's local schema row, its services, any WiFi
 * device record and finally the window row. Failures return false and put a message in
 * Error_Message.
 */
using CyviZa.Administration.Reset;
using Core.Errors;
using Modelo.DeviceWifi;
using Modelo.Schema;
using Modelo.Servicios;
using Modelo.Ventanas;
using System;
using System.Linq;

namespace Bralalia.Linkers.Window.Editar.Reset
{
    public static class LinkerWindowReset
    {
        public static string Error_Message;

        public static bool reset_Do(VentanaTable Window)
        {
            try
            {
                using (Reset_Window Reset = new Reset_Window())
                {
                    // As in the delete, the room id is taken from the first schema row, and an
                    // empty lookup throws and is reported as 751.
                    CyviZa.Administration.Reset.Remote_Data Result = Reset.setDo(Core.Environment.clsEnvironment.Id, Core.Environment.clsEnvironment.Pin, Core.Environment.clsEnvironment.Home, SchemaDatabase.GetDatabase().Get(Window.Id_Window).ElementAt(0).Id_Room, Window.Id_Window, Core.Operations.clsOperations.OP_RESET, DateTime.Now.ToString());

                    if (Result != null)
                    {
                        if (Result.Ack)
                        {
                            // The stored schema row itself is passed to Eliminar, rather than a
                            // copy holding only its keys.
                            SchemaTable Schema = SchemaDatabase.GetDatabase().Get(Window.Id_Window).ElementAt(0);
                            SchemaDatabase.GetDatabase().Eliminar(Schema);
                            ServicioDatabase.GetDatabase().deleteWindow(Window.Id_Window);

                            // A WiFi device record may not exist, so it is looked up and deleted
                            // only when exist reports one.
                            if (DeviceWifiDatabase.GetDatabase().exist(Window.Id_Window))
                            {
                                DeviceWifiDatabase.GetDatabase().delete(DeviceWifiDatabase.GetDatabase().Get(Window.Id_Window));
                            }
                            // The overall result depends only on removing the window row, so the
                            // earlier local deletions stay done even if this returns false.
                            return VentanaDatabase.GetDatabase().Eliminar(Window);
                        }
                        else
                        {
                            Error_Message = clsErrorCode.getMessage(Result.Error.Code);
                            return false;
                        }
                    }
                    else
                    {
                        Error_Message = clsErrorCode.getErrorMessage(752);
                        return false;
                    }
                }
            }
            catch
            {
                Error_Message = clsErrorCode.getErrorMessage(751);
                return false;
            }
        }
    }
}
