/*
 * Fetches the OAuth2 connections for the current pin and leaves the reply in the static Data
 * field, alongside a boolean result and an error text.
 */
using CyviZa.OAuth2.Get_Connections;
using Core.Environment;
using Core.Errors;
using System;

namespace Bralalia.Linkers.OAuth2
{
    public static class LinkerGetConnection
    {
        public static String Error_Message;
        /// <summary>
        /// Starts as null and then holds the latest reply, even a refused one, so check the return
        /// value before reading it.
        /// </summary>
        public static Remote_Data Data = null;

        public static Boolean get_do()
        {
            try
            {
                using(clsGetConnections conexion = new clsGetConnections())
                {
                    Data = conexion.getDo(clsEnvironment.Pin);

                    if (Data != null)
                    {
                        if (Data.Ack)
                        {
                            return true;
                        }
                        else
                        {
                            Error_Message = clsErrorCode.getMessage(Data.Error.Code);
                            return false;
                        }
                    }
                    else
                    {
                        // A missing reply gives JSON_CONNECT; a thrown exception gives
                        // ANDROID_ERROR.
                        Error_Message = clsErrorCode.getErrorMessage(clsErrorCode.JSON_CONNECT);
                        return false;
                    }
                }

            }catch
            {
                Error_Message = clsErrorCode.getErrorMessage(clsErrorCode.ANDROID_ERROR);
                return false;
            }
        }
    }
}
