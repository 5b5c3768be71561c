/*
 * Signs a user in through the remote login service and mirrors the result into the local user
 * store and the global environment. executeLogin calls clsLogin.loginDo and builds a local user
 * row from the reply. It updates or inserts that row, switches the active user to it, and then
 * userDo records the login in clsEnvironment. get_User repeats the remote call but only refreshes
 * an existing row and clsEnvironment.Pin. Failures return false, and executeLogin may leave text
 * in the shared Error_Message, which a success does not clear.
 */
using CyviZa.Login;
using Bralalia.Comunicaciones;
using Bralalia.Principal;
using Modelo.Usuarios;
using Core.Errors;
using Core.Environment;

namespace Bralalia.Linkers.Login  {
    static public class LinkerLoginAsynkTask {

        /// <summary>
        /// Shared by every call; callers read it after a false result, and it can still hold text
        /// from an earlier failure.
        /// </summary>
        static public string Error_Message = null;

        static public bool executeLogin(bool Credentials, string Username,string Password) {
            try {
                // Remember is only switched on here; passing false leaves whatever value it
                // already had.
                if (Credentials == true) {clsEnvironment.Remember = true;}
                using (clsLogin User = new clsLogin()) {
                    Remote_Data Data = User.loginDo(Username, Password);
                    if (Data != null) {
                        if (Data.Id_User > 0) {
                            UsuarioTable User_Info = createUsuarioTable(Username, Password, Data.Pin, Data.Expires_in, Data.Puk, Data.Id_User);
                            // A lookup by server id decides between overwriting the stored row
                            // with fresh server values and inserting a new one.
                            if (UsuarioDatabase.GetDatabase().Get(User_Info.Id_User) != null) {
                                if (UsuarioDatabase.GetDatabase().Actualizar(User_Info) == true) {
                                    // desactive runs before setActive so that the activation of
                                    // this username comes after the reset; the insert branch and
                                    // LinkerRegister use the same order.
                                    UsuarioDatabase.GetDatabase().desactive();
                                    if (UsuarioDatabase.GetDatabase().setActive(Username) == true) {
                                        return userDo(Username, Data);
                                    } else {
                                        // Neither setActive failure sets Error_Message, so the
                                        // caller may see an older message.
                                        return false;
                                    }
                                } else {
                                    Error_Message = clsErrorCode.getErrorMessage(767);
                                    return false;
                                }
                            } else {
                                if (UsuarioDatabase.GetDatabase().Insertar(User_Info) == true) {
                                    UsuarioDatabase.GetDatabase().desactive();
                                    if (UsuarioDatabase.GetDatabase().setActive(Username) == true) {
                                        return userDo(Username, Data);
                                    } else {
                                        return false;
                                    }
                                } else {
                                    Error_Message = clsErrorCode.getErrorMessage(767);
                                    return false;
                                }
                            }
                        } else {
                            // An id of zero or below counts as a refused login and gets code 766,
                            // the same code as any exception below.
                            Error_Message = clsErrorCode.getErrorMessage(766);
                            return false;
                        }
                    } else {
                        Error_Message = clsErrorCode.getErrorMessage(767);
                        return false;
                    }
                }
            } catch (System.Exception) {
                Error_Message = clsErrorCode.getErrorMessage(766);
                return false;
            }
        }
        //this is not a login, it's a get_User
        static public bool get_User(string Username, string Password) {
            try {
                using (clsLogin User = new clsLogin()) {
                    Remote_Data Data = User.loginDo(Username, Password);
                    if (Data != null) {
                        if (Data.Id_User > 0) {
                            UsuarioTable User_Info = createUsuarioTable(Username, Password, Data.Pin, Data.Expires_in, Data.Puk, Data.Id_User);
                            // Only Actualizar is tried, so nothing new is inserted here, and on
                            // success the server pin becomes the environment pin.
                            if (UsuarioDatabase.GetDatabase().Actualizar(User_Info) == true) {
                                clsEnvironment.Pin = User_Info.Pin;
                                return true;
                            } else {
                                return false;
                            }
                        } else {
                            return false;
                        }
                    } else {
                        return false;
                    }
                }
            } catch  {
                return false;
            }
        }

        /// <summary>
        /// The active-user store is emptied and clsEnvironment reset before the new id and name are
        /// written, so the reset cannot wipe them; the result is always true.
        /// </summary>
        static private bool userDo(string Username, Remote_Data Server) {
            ActiveUserDatabase.GetDatabase().EliminarAll();
            clsEnvironment.reset();
            clsEnvironment.Login_Id = Server.Id_User;
            clsEnvironment.Login_User = Username;
            return true;
        }
        /// <summary>
        /// The password goes through UsuarioTable.HashPass, and every row built here is marked
        /// ACTIVE.
        /// </summary>
        static private Modelo.Usuarios.UsuarioTable createUsuarioTable(string Username = null, string Password = null ,string Pin = null, string Expires_in = null, string Puk = null, int Id = 0) {
            return new UsuarioTable {
                Id_User = Id,
                User = Username,
                Pass = UsuarioTable.HashPass(Password),
                Pin = Pin,
                Expire_in = Expires_in,
                Puk = Puk,
                Active = UsuarioTable.ACTIVE
            };
        }
    }
}
