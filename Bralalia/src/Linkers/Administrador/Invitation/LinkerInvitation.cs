/*
 * Requests a new invitation for the current home and caches it locally, one row per home. The
 * response is kept in the public Data field so callers can read the invitation and its date after
 * a true return. Failures set Error_Message.
 */
using CyviZa.Generate_Invitation;
using Core.Environment;
using Core.Errors;
using Modelo.Invitation;
using Modelo.Viviendas;

namespace Bralalia.Linkers.Administrador.Invitation
{
    public static class LinkerInvitation
    {
        public static string Error_Message = null;
        /// <summary>
        /// The call overwrites this field, so it holds the last response and can become null when
        /// the service returns nothing.
        /// </summary>
        public static Remote_Data Data = new Remote_Data();
        public static bool getInvitation()
        {
            try
            {
                using (clsGenerateInvitation apiInvitation = new clsGenerateInvitation())
                {
                    Data = apiInvitation.generateDo(clsEnvironment.Id, clsEnvironment.Pin, clsEnvironment.Home);

                    if (Data != null)
                    {
                        if (Data.Ack)
                        {
                            InvitationTable Invi = new InvitationTable();
                            Invi.Invitation = Data.Invitation;
                            Invi.Id_Home = clsEnvironment.Home;
                            Invi.Date = Data.Date;

                            // This is an upsert keyed on the home id: the row is updated if one
                            // exists, otherwise inserted, so the home never gets a second
                            // invitation row.
                            if (InvitationDatabase.GetDatabase().Exist(clsEnvironment.Home)) InvitationDatabase.GetDatabase().Actualizar(Invi);
                            else InvitationDatabase.GetDatabase().Insertar(Invi);

                            return true;
                        }
                        else
                        {
                            // When the home exists in the local table, the HOME_NOT_VALID text is
                            // shown. Otherwise the server's own error code is used.
                            if (ViviendaDatabase.GetDatabase().Exist(clsEnvironment.Home))
                            {
                                Error_Message = clsErrorCode.getMessage(clsErrorCode.HOME_NOT_VALID);
                            }
                            else Error_Message = clsErrorCode.getMessage(Data.Error.Code);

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
