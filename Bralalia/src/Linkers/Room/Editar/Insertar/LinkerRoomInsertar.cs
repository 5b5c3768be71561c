using CyviZa.Create_Room;
using Core.Environment;
using Core.Errors;
using Modelo.Habitaciones;

namespace Bralalia.Linkers.Habitaciones.Insertar
{
    /// <summary>
    /// Creates a room in the current home. The local row is inserted only after the remote service
    /// acknowledges it, with the id the server gave.
    /// </summary>
    public static class LinkerRoomInsertar
    {
        public static string Error_Message;

        /// <summary>
        /// A null reply sets error 752, and any exception sets error 751.
        /// </summary>
        public static bool insertDo(string Name, string Description)
        {
            try
            {
                using (clsCreateRoom _Create = new clsCreateRoom())
                {
                    Remote_Data _Result = _Create.createDo(clsEnvironment.Id, clsEnvironment.Pin, clsEnvironment.Home, Name, Description);

                    if (_Result != null)
                    {
                        if (_Result.Ack)
                        {
                            HabitacionTable Room = new HabitacionTable();
                            Room.Id_Room = _Result.Id_Room;
                            Room.Id_User = clsEnvironment.Id;
                            Room.Id_Home = clsEnvironment.Home;
                            Room.Name = Name;
                            Room.Description = Description;

                            return HabitacionDatabase.GetDatabase().Insertar(Room);
                        }
                        else
                        {
                            Error_Message = clsErrorCode.getMessage(_Result.Error.Code);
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
