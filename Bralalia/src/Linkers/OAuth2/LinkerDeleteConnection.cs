/*
 * Asks the server to delete an OAuth2 connection identified by a code, and keeps the raw reply in
 * the static Data field for callers to inspect after the call.
 */
using CyviZa.OAuth2.Delete_Connection;
using Core.Environment;
using Core.Errors;
using System;

namespace Bralalia.Linkers.OAuth2
{
    public static class LinkerDeleteConnection
    {
        public static String Error_Message;
        /// <summary>
        /// Overwritten with each reply, including null ones; if an exception occurs before the
        /// request returns, it keeps the previous call's reply.
        /// </summary>
        public static Remote_Data Data;

        public static Boolean delete_do(String Code)
        {
            try
            {
                using (clsDeleteConnection conexion = new clsDeleteConnection())
                {
                    Data = conexion.createDo(clsEnvironment.Pin, Code);

                    if (Data != null)
                    {
                        if (Data.Ack)
                        {
                            return true;
                        }
                        else
                        {
                            // Server refusals take their text from the reply's error code.
                            Error_Message = clsErrorCode.getMessage(Data.Error.Code);
                            return false;
                        }
                    }
                    else
                    {
                        Error_Message = clsErrorCode.getErrorMessage(clsErrorCode.JSON_CONNECT);
                        return false;
                    }
                }
            }
            catch
            {
                Error_Message = clsErrorCode.getErrorMessage(clsErrorCode.ANDROID_ERROR);
                return false;
            }
        }
    }
}
