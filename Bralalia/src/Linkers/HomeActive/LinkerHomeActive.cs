/*
 * Pulls the per-window active state for a user's home from a remote service and copies each
 * returned entry into the local window-connection database. On failure the method returns false
 * and puts a readable message in a shared static field, so callers read Error_Message after a
 * false result.
 */
using System;
using CyviZa.Window_Connected;
using Core.Errors;
using Modelo.WindowConnection;

namespace Bralalia.Linkers.HomeActive
{
    public static class LinkerHomeActive
    {
        /// <summary>
        /// Shared by all callers and written only on failure, so a successful call leaves the
        /// previous message in place.
        /// </summary>
        public static String Error_Message;

        /// <summary>
        /// Actualizamos la vista en local por el estado en el servidor
        /// </summary>
        /// <returns></returns>
        public static Boolean getActive(int Id_User, String Pin, int Id_Home)
        {
            // A null or refused reply, or an exception, returns false and leaves the local state
            // unchanged.
            try
            {
                // One table object is reused for every row, with each field overwritten before the
                // update call.
                WindowConnectionTable Table = new WindowConnectionTable();

                using (CyviZa.Window_Connected.Window_Connected WC = new CyviZa.Window_Connected.Window_Connected())
                {
                    Remote_Data data = WC.getDo(Id_User, Pin, Id_Home, 0, null);
                    if (data != null)
                    {
                        if (data.Ack)
                        {
                            foreach (var dato in data.Window_Data)
                            {
                                Table.Id_Window = dato.Id_Window;
                                Table.Active = dato.Active;
                                Table.Date = dato.Date;
                                WindowConnectionDatabase.GetDatabase().Actualizar(Table);
                            }
                        }
                        else
                        {
                            // The server's own error code is translated here, unlike the
                            // null-reply and exception paths, which use the fixed window-active
                            // error.
                            Error_Message = clsErrorCode.getMessage(data.Error.Code);
                            return false;
                        }
                    }
                    else
                    {
                        Error_Message = clsErrorCode.getErrorMessage(clsErrorCode.WINDOW_ACTIVE_ERROR);
                        return false;
                    }
                }

                Table = null;

                return true;
            }
            catch
            {
                Error_Message = clsErrorCode.getErrorMessage(clsErrorCode.WINDOW_ACTIVE_ERROR);
                return false;
            }
        }
    }
}
