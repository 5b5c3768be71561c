/*
 * Links the current user to a home through the remote associate service, using an invitation code.
 * The call sends the Id and Pin held in clsEnvironment. It reports the outcome as a bool and
 * leaves a readable text in Error_Message when the call fails.
 */
using CyviZa.Associate_User;
using Core.Environment;
using Core.Errors;
using Modelo.Ventanas;
using static CyviZa.Associate_User.Remote_Data;

namespace Bralalia.Linkers.Administrador.Asociar_Home
{
    public static class LinkerAsociarHome
    {
        public static string Error_Message;

        /// <summary>
        /// Returns true only when the service acknowledges. Error_Message is written only on
        /// failure and never cleared, so read it only after a false return.
        /// </summary>
        public static bool associateDo(string Invitation)
        {
            try
            {
                using (clsAssociateUser apiAssociateUser = new clsAssociateUser())
                {
                    CyviZa.Associate_User.Remote_Data Data
                        = apiAssociateUser.associateDo(clsEnvironment.Id, clsEnvironment.Pin, Invitation);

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
                        // A null response and a thrown exception map to two different fixed codes,
                        // 752 and 751, so the message shows which of the two happened.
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
