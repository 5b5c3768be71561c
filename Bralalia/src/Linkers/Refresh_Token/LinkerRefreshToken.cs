/*
 * Checks whether the active user's session has expired, and renews it. is_Expired compares the
 * stored expiry with the local clock. refreshDo exchanges the current pin and puk for a new pin
 * and expiry, then writes them to the user table and to clsEnvironment.Pin.
 */
using System;
using CyviZa.Refresh_Token;
using Core.Environment;
using Core.Errors;
using Modelo.Usuarios;
using static Modelo.Usuarios.UsuarioDatabase;

namespace Bralalia.Linkers.Refresh_Token
{
    public static class LinkerRefreshToken
    {
        public static String Error_Message;

        public static Boolean is_Expired()
        {
            try
            {
                UsuarioTable User = GetDatabase().getActive();

                // No active user counts as not expired, while a user with no expiry counts as
                // expired.
                if(User != null)
                {
                    if (User.Expire_in == null)
                    {
                        return true;
                    }
                    else
                    {
                        // Only a time strictly after the expiry counts as expired. For example,
                        // expiry 10:00 read at 10:01 returns true, and read at exactly 10:00
                        // returns false. An unparsable value throws and ends in false.
                        if (DateTime.Compare(DateTime.Now, Convert.ToDateTime(User.Expire_in)) > 0)
                        {
                            return true;
                        }
                        else
                        {
                            return false;
                        }
                    }                    
                }
                else
                {
                    return false;
                }  
            }catch
            {
                return false;
            }
        }

        public static Boolean refreshDo()
        {
            try
            {
                clsRefreshToken Conn = new clsRefreshToken();

                Remote_Data Data = Conn.changeDo(clsEnvironment.Id, clsEnvironment.Pin, clsEnvironment.Puk);

                if(Data != null)
                {
                    if (Data.Ack)
                    {
                        // The whole row is rewritten from clsEnvironment plus the new pin and
                        // expiry, and marked active.
                        var user = new UsuarioTable();

                        user.Id_User = clsEnvironment.Id;
                        user.User = clsEnvironment.User;
                        user.Pass = clsEnvironment.Pass;
                        user.Pin = Data.Pin;
                        user.Expire_in = Data.Expires_in;
                        user.Puk = clsEnvironment.Puk;
                        user.Active = UsuarioTable.ACTIVE;
                        GetDatabase().Actualizar(user);
                        // The in-memory pin is switched after the database write, so later
                        // requests use the new pin.
                        clsEnvironment.Pin = Data.Pin;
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
                    // A null reply and an exception both report code 750's message.
                    Error_Message = clsErrorCode.getErrorMessage(750);
                    return false;
                }
            }
            catch (Exception)
            {
                Error_Message = clsErrorCode.getErrorMessage(750);
                return false;
            }
        }
    }
}
