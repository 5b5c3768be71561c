/*
 * Sends a room's new name and description to the remote service and, only after the reply is
 * acknowledged, writes the same record to the local room database; every failure returns false and
 * leaves a message in Error_Message.
 */
using CyviZa.Update_Room;
using Core.Environment;
using Core.Errors;
using Modelo.Habitaciones;

namespace Bralalia.Linkers.Room.Editar.Update
{
    public static class LinkerRoomUpdate
    {
        /// <summary>
        /// Static and shared; set only on the failing paths, so it may still hold an older message
        /// after a success.
        /// </summary>
        public static string Error_Message;
        public static bool update_Do(HabitacionTable Room)
        {
            try
            {

                using (clsUpdateRoom _Update = new clsUpdateRoom())
                {

                    // The home id is taken from the room itself here, whereas the delete path
                    // takes it from the environment.
                    Remote_Data _Result = _Update.updateDo(clsEnvironment.Id, clsEnvironment.Pin, Room.Id_Home, Room.Id_Room, Room.Name, Room.Description);

                    if (_Result != null)
                    {
                        if (_Result.Ack)
                        {
                            return HabitacionDatabase.GetDatabase().Actualizar(Room);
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
