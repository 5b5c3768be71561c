/*
 * Registration reply. Ack starts true, and Error stays null unless the reply or a connect failure
 * sets it.
 */
using System;

namespace CyviZa.Notifications.Register
{
    public class Error
    {
        public int Code = 0;
        public String Error_Message = null;
    }

    public class Remote_Data
    {
        public Boolean Ack = true;
        public Error Error = null;
    }
}
