/*
 * Starts pairing a Bralalia unit with the current home and gives it the Wi-Fi network to join.
 * startUnion refuses if the user is already associated with the home, then picks the plain GET
 * flow or the SSL POST flow from the unit's access-point name. Each flow first runs a handshake on
 * the communication object against clsEnvironment.Ip_Union, and only then sends the network
 * credentials to the unit's setup page. Failures leave a readable text in the static
 * Error_Message, which no path clears on success.
 */
using System;
using Core.Environment;
using Core.Errors;
using Core.Linkers.Ajustes.Configurador;
using Modelo.Associates;
using Pulse.Core.Communication;

namespace Bralalia.Linkers.Ajustes
{
    public static class LinkerUnion
    {
        /// <summary>
        /// Shared across all calls; read it only right after a false return, since a later success
        /// keeps the old text.
        /// </summary>
        public static String Error_Message;

        public static Boolean get_Connect(clsCommunication Communication, Int32 Id_Home, String KeyHome, String MasterKey, String Ssid, String Psk)
        {
            try
            {
                // Both key arguments are overwritten here, so get_Run receives these literals
                // whatever the caller passed.
                KeyHome = "<HOME_KEY>";
                MasterKey = "<HOME_KEY>";

                if (Communication.get_Run(clsEnvironment.Ip_Union, Id_Home, KeyHome, MasterKey))
                {
                    clsHttpGet Configure = new clsHttpGet();

                    // SSID and key are percent-escaped and null becomes empty; for example, SSID
                    // "My Net" is sent as My%20Net. The remaining query fields are fixed.
                    if (Configure.loadURL("http://device.example/firstset.cgi?KEY=PULSE&SSID=" + Uri.EscapeDataString(Ssid ?? String.Empty) + "&PWD=" + Uri.EscapeDataString(Psk ?? String.Empty) + "&IP=&MASK=&GW=&DNS=&Dhcp=1&IbssAuth=0&Auth=2&Mode=1&confirm=GO%21"))
                    {
                        return Configure.sendGet();
                    }
                    else
                    {
                        Error_Message = clsErrorCode.getErrorMessage(clsErrorCode.HTTP_COMMUNICATION_ERROR);
                        return false;
                    }
                }
                else
                {
                    Error_Message = clsErrorCode.getErrorMessage(clsErrorCode.HTTP_COMMUNICATION_ERROR);
                    return false;
                }
            }
            catch
            {
                // A thrown exception returns false without touching Error_Message.
                return false;
            }
        }

        public static Boolean post_Connect(clsCommunication Communication, Int32 Id_Home, String KeyHome, String MasterKey, String Ssid, String Psk)
        {
            try
            {
                if (Communication.post_Run(clsEnvironment.Ip_Union, Id_Home, KeyHome, MasterKey))
                {
                    clsHttpGet Configure = new clsHttpGet();

                    if (Configure.loadURL("http://device.example/firstset.html"))
                    {
                        // Unlike the GET flow, the raw SSID and key go to sendPost without
                        // escaping here.
                        return Configure.sendPost(Ssid, Psk);
                    }
                    else
                    {
                        Error_Message = clsErrorCode.getErrorMessage(clsErrorCode.HTTP_COMMUNICATION_ERROR);
                        return false;
                    }
                }
                else
                {
                    Error_Message = clsErrorCode.getErrorMessage(clsErrorCode.HTTP_COMMUNICATION_ERROR);
                    return false;
                }
            }
            catch
            {
                return false;
            }
        }

        public static Boolean startUnion(String Ssid_Bralalia, String Ssid, String Psk)
        {
            try
            {
                // Pairing is attempted only when no association row exists yet for this user and
                // home.
                if (!AssociateDatabase.GetDatabase().Existe(clsEnvironment.Id, clsEnvironment.Home))
                {
                    clsCommunication Communication = new clsCommunication();

                    Int32 home = clsEnvironment.Home;
                    String homeToken = clsEnvironment.HomeToken;
                    String HexaToken = clsEnvironment.HexaToken;

                    // Names are trimmed but compared case-sensitively, so only these two exact
                    // access-point names lead to a connection attempt.
                    if (Ssid_Bralalia.Trim() == "BralaLia Compact")
                    {
                        return get_Connect(Communication, home, homeToken, HexaToken, Ssid, Psk);
                    }
                    else if (Ssid_Bralalia.Trim() == "BralaLia Compact SSL")
                    {
                        return post_Connect(Communication, home, homeToken, HexaToken, Ssid, Psk);
                    }
                    else
                    {
                        Error_Message = clsErrorCode.getErrorMessage(clsErrorCode.HTTP_PM);
                        return false;
                    }
                }
                else
                {
                    Error_Message = clsErrorCode.getErrorMessage(clsErrorCode.HTTP_HOME_REGISTER);
                    return false;
                }
            }
            catch
            {
                // Also reached when Ssid_Bralalia is null, because Trim then throws.
                Error_Message = clsErrorCode.getErrorMessage(clsErrorCode.HTTP_COMMUNICATION_ERROR);
                return false;
            }
        }
    }
}
