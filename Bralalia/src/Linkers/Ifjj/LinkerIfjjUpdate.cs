/*
 * Stores a window's IFJJ session id and expiry locally, updating the row when one exists for the
 * window and inserting it otherwise.
 */
using System;
using Core.Errors;
using Modelo.Ifjj;

namespace Bralalia.Linkers.Ifjj
{
    public static class LinkerIfjjUpdate
    {
        public static String Error_Message;

        /// <summary>
        /// Salvamos los datos de IFJJ de la ventana
        /// </summary>
        public static Boolean update_Data(String idWindow, String idlSession, String expireIn)
        {
            try
            {
                var Ifjj = new IfjjTable()
                {
                    Id_Window = idWindow,
                    Idl_Session = idlSession,
                    Expire_In = expireIn
                };

                // Existence is checked by window id, so repeated calls for the same window update
                // its row rather than add another.
                if (IfjjDatabase.GetDatabase().Existe(idWindow)) 
                {
                    IfjjDatabase.GetDatabase().Actualizar(Ifjj);                
                }
                else 
                {
                    IfjjDatabase.GetDatabase().Insertar(Ifjj);
                }              

                return true;

            }catch
            {
                // Any database exception becomes false with the generic ANDROID_ERROR message.
                Error_Message = clsErrorCode.getErrorMessage(clsErrorCode.ANDROID_ERROR);
                return false;
            }
        }
    }
}
