/*
 * Tells the server that the current user is connected to the current home, with the device's local
 * time as a text stamp. It sends only when ComunicacionesClase reports a network connection, and
 * returns the server's Ack. No network, a null reply or any other exception gives false.
 */
using System;
using Bralalia.Comunicaciones;

namespace Bralalia.Linkers.Set_User_Connected
{
    static public class LinkerUserConnected
    {
        static public bool set_Connected() {
            try {
                ComunicacionesClase.ComprobarComunicaciones();
                bool checkComunication = ComunicacionesClase.isConexion();
                if (checkComunication) {
                    CyviZa.User_Connected.User_Connected clase = new CyviZa.User_Connected.User_Connected();
                    int Id = Core.Environment.clsEnvironment.Id;
                    string Pin = Core.Environment.clsEnvironment.Pin;
                    int Home = Core.Environment.clsEnvironment.Home;
                    // DateTime.Now.ToString() uses the local time zone and the current culture's
                    // format, so the text varies with the device settings.
                    string Date_Connect = DateTime.Now.ToString();
                    CyviZa.User_Connected.Remote_Data Data = clase.setDo(Id, Pin, Home, Date_Connect);
                    // A null reply throws on Data.Ack and the catch returns false.
                    return Data.Ack;
                } else {
                    return false;
                }
                
            } catch {
                return false;
            }
        }

    }
}
