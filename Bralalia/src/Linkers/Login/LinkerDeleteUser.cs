/*
 * Asks the server to delete the current user, identified by clsEnvironment.Id and Pin, and turns
 * the reply into a boolean plus an error text in Error_Message.
 */
using System;
using CyviZa.Delete_User;
using Core.Errors;
using Core.Environment;

namespace Bralalia.Linkers.Login
{
    public static class LinkerDeleteUser
    {
        public static String Error_Message;

        public static Boolean delete_Do()
        {
            try
            {
                using(clsDeleteUser Conn = new clsDeleteUser())
                {
                    Remote_Data Data = Conn.deleteDo(clsEnvironment.Id, clsEnvironment.Pin);

                    if(Data != null)
                    {
                        if (Data.Ack)
                        {
                            return true;
                        }
                        else
                        {
                            // A refused Ack takes its text from the server's error code; if that
                            // reply has no Error object, the resulting exception lands in the
                            // catch as ANDROID_ERROR.
                            Error_Message = clsErrorCode.getMessage(Data.Error.Code);
                            return false;
                        }
                    }
                    else
                    {
                        Error_Message = clsErrorCode.getErrorMessage(clsErrorCode.UNKNOWN_ERROR);
                        return false;
                    }
                }
            }catch (Exception)
            {
                Error_Message = clsErrorCode.getErrorMessage(clsErrorCode.ANDROID_ERROR);
                return false;
            }
        }
    }
}
