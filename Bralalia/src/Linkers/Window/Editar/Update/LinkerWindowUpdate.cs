/*
 * Edits a window's name, description and room. update_Do first checks connectivity, then runs
 * update_Data and update_Room in that order. Each of those sends a remote request only when its
 * value differs from what is stored, and changes local tables only after the remote side
 * acknowledges. Failures come back as false with a message in Error_Message, though update_Room
 * sets no message itself.
 */
using CyviZa.Associate_Room;
using CyviZa.Update_Window;
using Bralalia.Comunicaciones;
using Core.Environment;
using Core.Errors;
using Modelo.Habitaciones;
using Modelo.Schema;
using Modelo.Servicios;
using Modelo.Ventanas;
using System;
using System.Linq;

namespace Bralalia.Linkers.Window.Editar.Update
{
    public static class LinkerWindowUpdate
    {
        public static string Error_Message;

        public static bool update_Do(VentanaTable Window, string Name, string Description, string Room_Name)
        {
            try
            {
                ComunicacionesClase.ComprobarComunicaciones();
                if (ComunicacionesClase.isConexion())
                {
                    // The && short-circuits, so if the data update fails the room is left alone.
                    // If the room update fails after a successful data update, the new name and
                    // description are kept. Either way the caller sees error 750.
                    if (update_Data(Window, Name, Description, Room_Name) && update_Room(Window, Room_Name))
                    {
                        return true;
                    }
                    else
                    {
                        Error_Message = clsErrorCode.getErrorMessage(750);
                        return false;
                    }
                }
                else
                {
                    Error_Message = clsErrorCode.getErrorMessage(755);
                    return false;
                }
            }
            catch
            {
                Error_Message = clsErrorCode.getErrorMessage(751);
                return false;
            }
        }

        public static bool update_Data(VentanaTable Window, string Name, string Description, string Room_Name)
        {
            try
            {
                // Inputs are trimmed before comparing, so "Hall " against a stored "Hall" sends
                // nothing and returns true. A null Name or Description throws and is reported as
                // 751.
                if (Name.Trim() != Window.Name || Description.Trim() != Window.Description)
                {
                    CyviZa.Update_Window.Remote_Data Result = new clsUpdateWindow().updateDo(clsEnvironment.Id, clsEnvironment.Pin, Window.Id_Home, SchemaDatabase.GetDatabase().Get(Window.Id_Window).ElementAt(0).Id_Room, Window.Id_Window, Name.Trim(), Description.Trim());

                    if (Result != null)
                    {
                        if (Result.Ack)
                        {
                            // A fresh row is filled with only the id, home, ip, name and
                            // description. The passed Window object is also updated in place so
                            // the caller's copy matches.
                            VentanaTable WindowTable = new VentanaTable();

                            WindowTable.Name = Name.Trim();
                            Window.Name = Name.Trim();
                            Window.Description = Description.Trim();
                            WindowTable.Description = Description.Trim();
                            WindowTable.Id_Window = Window.Id_Window;
                            WindowTable.Id_Home = Window.Id_Home;
                            WindowTable.Ip = Window.Ip;

                            VentanaDatabase.GetDatabase().Actualizar(WindowTable);

                            return true;
                        }
                        else
                        {
                            Error_Message = clsErrorCode.getErrorMessage(750);
                            return false;
                        }
                    }
                    else
                    {
                        // A null remote result returns false without setting Error_Message, and
                        // update_Do then supplies 750.
                        return false;
                    }
                }

                return true;
            }
            catch
            {
                Error_Message = clsErrorCode.getErrorMessage(751);
                return false;
            }
        }

        public static bool update_Room(VentanaTable Window, string Room_Name)
        {
            try
            {
                // Compares the name of the room currently linked through the window's schema row
                // with the requested name. Equal names need no remote call and return true.
                if (HabitacionDatabase.GetDatabase().getName(clsEnvironment.Home, SchemaDatabase.GetDatabase().Get(Window.Id_Window).ElementAt(0).Id_Room) != Room_Name)
                {
                    CyviZa.Associate_Room.Remote_Data Result = new clsAssociateRoom().associateDo(clsEnvironment.Id, clsEnvironment.Pin, clsEnvironment.Home, HabitacionDatabase.GetDatabase().GetCodigoByNombre(Room_Name), Window.Id_Window);

                    if (Result != null)
                    {
                        if (Result.Ack)
                        {
                            // The room code is looked up again by name and applied to both the
                            // schema row and the window's services. The return value comes from
                            // the services update.
                            int code = HabitacionDatabase.GetDatabase().GetCodigoByNombre(Room_Name);
                            SchemaDatabase.GetDatabase().update(Window.Id_Home, code, Window.Id_Window);
                            return ServicioDatabase.GetDatabase().UpdateRoom(code, Window.Id_Window);
                        }
                        else
                        {
                            return false;
                        }
                    }
                    else
                    {
                        return false;
                    }
                }

                return true;

            }
            catch
            {
                // Any exception here only yields false, leaving the message to update_Do.
                return false;
            }
        }
    }
}
