/*
 * Removes a service from a window, in the same order as adding one. The server is asked first, for
 * the window's room and the current home. Only after it acknowledges is the local row for that
 * window and service deleted and the caller's entry set inactive.
 */
using System.Linq;
using CyviZa.Delete_Service;
using Modelo.Schema;
using Core.Errors;
using Modelo.Servicios;

namespace Bralalia.Linkers.Services {
    static public class LinkerDeleteServices {
        static public string Error_Message = null;
        static public bool delete_Do(ref Modelo.ServicesAvailable.ServiceAvailableTable Service, string Id_Window) {
            try {
                // ElementAt(0) throws when the window has no schema entry, and that gives 751.
                int Room_Id = SchemaDatabase.GetDatabase().Get(Id_Window).ElementAt(0).Id_Room;
                Remote_Data Data = new clsDeleteService().deleteDo(Core.Environment.clsEnvironment.Id, Core.Environment.clsEnvironment.Pin, Core.Environment.clsEnvironment.Home, Room_Id, Id_Window, Service.Id_Service);
                if (Data != null) {
                    if (Data.Ack == true) {
                        // If the server acknowledged but the local delete fails, the result is 779
                        // and Service.Active stays true even though the server has already removed
                        // the service.
                        if (ServicioDatabase.GetDatabase().delete(Id_Window, Service.Id_Service)) {
                            Service.Active = false;
                            return true;
                        } else {
                            Error_Message = clsErrorCode.getErrorMessage(779);
                            return false;
                        }
                    } else {
                        Error_Message = clsErrorCode.getMessage(Data.Error.Code);
                        return false;
                    }
                } else {
                    Error_Message = clsErrorCode.getErrorMessage(751);
                    return false;
                }
            } catch  {
                Error_Message = clsErrorCode.getErrorMessage(751);
                return false;
            }
        }
    }
}
