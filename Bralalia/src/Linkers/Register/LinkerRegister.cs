/*
 * Registers a new account and makes it the signed-in user. registerDo validates the input locally
 * and asks TToken for a temporary token for the email. It sends that token with the password to
 * clsUserRegister, then inserts the returned account into the local user database and activates
 * it. Finally it sets the login id, user and Remember in clsEnvironment. The returned id, email,
 * password hash, pin, expiry and puk are also copied into public static fields. Every failure
 * returns false, and most set Error_Message from clsErrorCode or string resources.
 */
using Modelo.Usuarios;
using CyviZa.Register;
using System;
using Core.Environment;
using Core.Errors;
using Xamarin.Essentials;
using Android.Content;

namespace Bralalia.Linkers.Register {

    static public class LinkerRegister
    {

        /// <summary>
        /// These statics are filled as soon as the server returns a positive id, before the local
        /// insert, so they keep those values even if the insert then fails.
        /// </summary>
        static public int Id_User = 0;

        static public string Mail = null;

        static public string Psk = null;

        static public string Pin = null;

        static public string Puk = null;

        static public string Expire_in = null;
        static public string Error_Message = null;
        #region Member Funcitons public
        static public bool registerDo(string Email, string Pass, string Repeat) {
            try {
                UsuarioTable Usuario = new UsuarioTable();
                if (isValid(Email, Pass, Repeat)== true) {
                    CyviZa.Temporally_Token.ServerTToken Data = new CyviZa.Temporally_Token.TToken().getToken(Email);
                    // When Ack is false, the error code carried in the token reply picks the
                    // message.
                    if (Data.Remote_Data.Ack) {
                        Remote_Data Server = new clsUserRegister().registerDo(Data.Remote_Data.Token, Pass);
                        if (Server!=null) {
                            if (Server.Id_User > 0) {
                                Usuario.Id_User = Server.Id_User;
                                Usuario.User = Email;
                                Usuario.Pass = UsuarioTable.HashPass(Pass);
                                // A null Pin, Expires_in or Puk throws on Trim and falls into the
                                // catch below, which reports code 750.
                                Usuario.Pin = Server.Pin.Trim();
                                Usuario.Expire_in = Server.Expires_in.Trim();
                                Usuario.Puk = Server.Puk.Trim();

                                Id_User = Server.Id_User;
                                Mail = Email;
                                // Psk holds the hash from HashPass, not the plain password.
                                Psk = Usuario.Pass;
                                Pin = Server.Pin.Trim();
                                Expire_in = Server.Expires_in.Trim();
                                Puk = Server.Puk.Trim();

                                 if (UsuarioDatabase.GetDatabase().Insertar(Usuario)) {
                                     UsuarioDatabase.GetDatabase().desactive();
                                     UsuarioDatabase.GetDatabase().setActive(Usuario.User.Trim());
                                     ActiveUserDatabase.GetDatabase().EliminarAll();
                                     clsEnvironment.reset();
                                     clsEnvironment.Login_Id = Usuario.Id_User;
                                     clsEnvironment.Login_User = Usuario.User;
                                     clsEnvironment.Remember = true;
                                     return true;
                                 } else {
                                     Error_Message = clsErrorCode.getErrorMessage(774);
                                     return false;
                                 }
                            } else {
                                // A server reply with id zero or below is turned into text through
                                // getMessage with the server's own error code, while local
                                // failures use getErrorMessage.
                                Error_Message = clsErrorCode.getMessage(Server.Error.Code);
                                return false;
                            }
                        } else {
                            // A null reply from registration maps to getMessage(0).
                            Error_Message = clsErrorCode.getMessage(0);
                            return false;
                        }
                    } else {
                        Error_Message = clsErrorCode.getMessage(Data.Remote_Data.Error.Code);
                        return false;
                    }
                } else {
                    return false;
                }
            } catch  {
                // Any exception along the chain, including from the token or register calls,
                // becomes code 750.
                Error_Message = clsErrorCode.getErrorMessage(750);
                return false;
            }
        }
        #endregion

        #region Member Funcitons static protected
        /// <summary>
        /// All three values are trimmed before checking. For example, "abc" and " abc " count as
        /// equal, yet the untrimmed password is what gets sent and hashed. A null argument throws
        /// and returns false without touching Error_Message.
        /// </summary>
        static private bool isValid(string User, string Pass, string Repeat) { 
            try {
                if (User.Trim().Length == 0 || Pass.Trim().Length == 0 || Repeat.Trim().Length == 0) {
                    Error_Message = Platform.CurrentActivity.Resources.GetString(Bralalia.Resource.String.register_message_isvalid);

                    return false;

                } else if (!Pass.Trim().Equals(Repeat.Trim())) {
                    Error_Message = Platform.CurrentActivity.Resources.GetString(Bralalia.Resource.String.register_message_equals);
                    return false;
                } else {
                    return true;
                }
            } catch {
                return false;
            }
        }
        #endregion
    }
}
