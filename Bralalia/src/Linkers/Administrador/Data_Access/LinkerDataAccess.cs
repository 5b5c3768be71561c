using System;
using CyviZa.Change_User_Pass;
using Core.Environment;
using Core.Errors;
using Modelo.Ventanas;
using static CyviZa.Change_User_Pass.Remote_Data;

namespace Bralalia.Linkers.Administrador.Data_Access
{
    public static class LinkerDataAccess
    {
        public static string Error_Message;
        /// <summary>
        /// Changes the account password on the server. The trimmed value is sent and, only after
        /// the server acknowledges it, its hash is stored in memory and in the local user table.
        /// </summary>
        public static bool EjecutarLogin(string NewPassword)
        {
            try
            {
                using (clsChangeUserPass apiChangeUserPass = new clsChangeUserPass())
                {
                    CyviZa.Change_User_Pass.Remote_Data Data
                        = apiChangeUserPass.changeDo(clsEnvironment.Id, clsEnvironment.Pin, NewPassword.Trim());

                    if (Data != null)
                    {
                        if (Data.Ack)
                        {
                            // The trimmed string the server accepted is kept only as its hash, in
                            // memory and in the local user table.
                            clsEnvironment.Pass = Modelo.Usuarios.UsuarioTable.HashPass(NewPassword.Trim());
                            Modelo.Usuarios.UsuarioDatabase.GetDatabase().updatePass(clsEnvironment.Pass, clsEnvironment.Id);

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
