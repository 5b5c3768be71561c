/*
 * Asks the server to remove the push registration for a device token and system, returning the
 * server's Ack.
 */
using CyviZa.Notifications.Delete;
using System;

namespace Bralalia.Linkers.Notifications.Delete
{
    public static class LinkerDeleteNotification
    {
        /// <summary>
        /// The System parameter shadows the System namespace inside this method.
        /// </summary>
        public static Boolean deleteDo(int User_Id, String User_Pin, String Device_Token, String System)
        {
            try
            {
                using (clsDeleteNotification Conn = new clsDeleteNotification())
                {
                   Remote_Data Data =  Conn.deleteDo(User_Id,User_Pin,Device_Token,System);
                    
                    // A null reply or any exception also gives false; no error text is kept, so
                    // callers get only the boolean.
                    if(Data != null)
                    {
                        if (Data.Ack)
                        {
                            return true;
                        }
                        else
                        {
                            return false;
                        }

                    }
                    else
                    {
                        return false;
                    }
                }
            }
            catch
            {
                return false;
            }
        }
    }
}
