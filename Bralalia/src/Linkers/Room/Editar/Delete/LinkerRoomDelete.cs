/*
 * Deletes a room on the remote service and, only once the reply is acknowledged, removes it from
 * the local room database, so the local record is kept while the server still holds the room.
 */
using CyviZa.Delete_Room;
using Core.Environment;
using Core.Errors;
using Modelo.Habitaciones;

namespace Bralalia.Linkers.Room.Editar.Delete
{
    public static class LinkerRoomDelete
    {
        /// <summary>
        /// Shared by all callers and written only on failure; a successful call leaves any earlier
        /// message in place.
        /// </summary>
        public static string Error_Message;
        public static bool deleteDo(HabitacionTable Room)
        {
            try
            {
                using (clsDeleteRoom _Delete = new clsDeleteRoom())
                {
                    Remote_Data _Result = _Delete.deleteDo(clsEnvironment.Id, clsEnvironment.Pin, clsEnvironment.Home, Room.Id_Room);

                    if (_Result != null)
                    {
                        if (_Result.Ack)
                        {
                            return HabitacionDatabase.GetDatabase().Eliminar(Room, clsEnvironment.Home);
                        }
                        else
                        {
                            Error_Message = clsErrorCode.getMessage(_Result.Error.Code);
                            return false;
                        }
                    }
                    else
                    {
                        // A null reply maps to error code 752, while any exception thrown along
                        // the way maps to 751 in the catch below.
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
