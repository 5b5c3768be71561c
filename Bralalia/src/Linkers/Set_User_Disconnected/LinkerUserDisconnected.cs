/*
 * Tells the server that the current user has left the current home, sending the same id, pin, home
 * and local-time stamp as the connect call. Unlike that call, it does not check the network first.
 * Any failure, including a null reply, returns false.
 */
using System; 

namespace Bralalia.Linkers.Set_User_Disconnected
{
    static public class LinkerUserDisconnected
    {
        static public bool set_Disconnected() {
            try {
                CyviZa.User_Disconnected.User_Disconnected clase = new CyviZa.User_Disconnected.User_Disconnected();
                int Id = Core.Environment.clsEnvironment.Id;
                string Pin = Core.Environment.clsEnvironment.Pin;
                int Home = Core.Environment.clsEnvironment.Home;
                string Date_Connect = DateTime.Now.ToString();
                CyviZa.User_Disconnected.Remote_Data Data = clase.setDo(Id, Pin, Home, Date_Connect);
                return Data.Ack;
            } catch {
                return false;
            }
        }
    }
}
