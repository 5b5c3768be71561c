/*
 * Enables a service on a window. A local service row is built from the service's catalogue entry,
 * the window's room and the current home. The remote service is then asked to enable it, and only
 * after the server acknowledges is the row inserted and the caller's ServiceAvailableTable marked
 * active.
 */
using CyviZa.Set_Services;
using Core.Servicios.Globals;
using Modelo.ServicesAvailable;
using Modelo.Servicios;
using System;
using System.Linq;
using Core.Errors;
using Modelo.Schema;
using Core.Environment;

namespace Bralalia.Linkers.Services {
    static public class LinkerAddServices {
        static public string Error_Message = null;
        /// <summary>
        /// Service is passed by ref. Its Active flag becomes true only when both the remote call
        /// and the local insert succeed, and otherwise stays unchanged.
        /// </summary>
        static public bool add_Do(ref ServiceAvailableTable Service, string Id_Window) {
            try {
                Core.Servicios.Globals.ServiceTable Temp = new clsServicios().getServiceElements(Service.Id_Service);
                ServicioTable Servicio = new ServicioTable();
                // The room is the first schema entry for the window. A window with no schema entry
                // throws and returns 751.
                int Room_Id = SchemaDatabase.GetDatabase().Get(Id_Window).ElementAt(0).Id_Room;
                Servicio.Id_Window = Id_Window;
                Servicio.Id_Service = Service.Id_Service;
                Servicio.Room_Code = Room_Id;
                Servicio.Id_Home = Core.Environment.clsEnvironment.Home;
                Servicio.Img_Servicio = Temp.Img_Service;
                Servicio.Img2_Servicio = Temp.Img_Service2;
                Servicio.Nombre_Servicio = Temp.Name;
                Servicio.Activo =Convert.ToInt32(Temp.Active);
                Servicio.Visible = Convert.ToInt32(Temp.Visible);
                Servicio.Grupo = Temp.Group;
                Servicio.Element = Temp.Element;
                Servicio.Id = Temp.Id;
                Servicio.Title = Temp.Title;
                Servicio.Orden = Temp.Order;
                Servicio.GroupFragment = Temp.GroupFragment;
                // The row is fully built before the remote call, but nothing is written locally
                // unless the server acknowledges. If the insert then fails, the result is 778 even
                // though the server has already accepted the change.
                Remote_Data Data = new clsSetServices().setDo(clsEnvironment.Id, clsEnvironment.Pin, clsEnvironment.Home, Room_Id, Id_Window, Service.Id_Service);
                if (Data != null) {
                    if (Data.Ack == true) {
                        if (ServicioDatabase.GetDatabase().Insertar(Servicio)) {
                            Service.Active = true;
                            return true;
                        } else {
                            Error_Message = clsErrorCode.getErrorMessage(778);
                            return false;
                        }
                    } else {
                        Error_Message = clsErrorCode.getMessage(Data.Error.Code);
                        return false;
                    }
                } else {
                    // A null reply and any exception share code 751.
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
