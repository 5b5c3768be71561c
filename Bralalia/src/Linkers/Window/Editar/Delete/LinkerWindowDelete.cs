/*
 * Deletes a window on the remote service and, only after it acknowledges, removes the window's
 * services, schema row and window row from the local databases. The result is a bool, and the
 * reason for any failure is left in the static Error_Message for the caller to read.
 */
using CyviZa.Delete_Window;
using Core.Errors;
using Modelo.Schema;
using Modelo.Servicios;
using Modelo.Ventanas;
using System.Linq;

namespace Bralalia.Linkers.Window.Editar.Delete
{
    public static class LinkerWindowDelete
    {
        /// <summary>
        /// Shared by every call and written only on failure, so a successful call leaves the
        /// previous message in place.
        /// </summary>
        public static string Error_Message;

        public static bool deleteDo(VentanaTable Window)
        {
            try
            {
                using (clsDeleteWindow Del = new clsDeleteWindow())
                {
                    // The room id comes from the first schema row for the window. If there is
                    // none, ElementAt throws and the catch reports error 751.
                    Remote_Data Result = Del.deleteDo(Core.Environment.clsEnvironment.Id, Core.Environment.clsEnvironment.Pin, Core.Environment.clsEnvironment.Home, SchemaDatabase.GetDatabase().Get(Window.Id_Window).ElementAt(0).Id_Room, Window.Id_Window);
                    if (Result != null)
                    {
                        if (Result.Ack)
                        {
                            // Builds a schema row that holds only the keys copied from the stored
                            // row, so that Eliminar can find it.
                            SchemaTable Schema = new SchemaTable();
                            Schema.Id_Home = Window.Id_Home;
                            Schema.Id_Window = Window.Id_Window;
                            Schema.Id_Room = SchemaDatabase.GetDatabase().Get(Window.Id_Window).ElementAt(0).Id_Room;
                            Schema.Id_Schema = SchemaDatabase.GetDatabase().Get(Window.Id_Window).ElementAt(0).Id_Schema;

                            // Local rows are removed only after the remote acknowledgement, so a
                            // rejected delete leaves local data untouched.
                            ServicioDatabase.GetDatabase().deleteWindow(Window.Id_Window);
                            SchemaDatabase.GetDatabase().Eliminar(Schema);
                            VentanaDatabase.GetDatabase().Eliminar(Window);
                            return true;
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
