/*
 * Delete reply. Ack starts false, and Error stays null unless the reply or a connect failure fills
 * it.
 */
using System;

namespace CyviZa.OAuth2.Delete_Connection
{
    public class Error
    {
        public int Code = 0;
        public String Error_Message = null;
    }

    public class Remote_Data
    {
        public Error Error = null;
        public Boolean Ack = false;
    }
}
