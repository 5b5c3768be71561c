/*
 * Validation reply: user and home ids, the issued Code, an Error and Ack, which starts false. The
 * ids stay 0 unless the reply sets them.
 */
using System;

namespace CyviZa.OAuth2.Validation_Code
{
    public class Error
    {
        public int Code = 0;
        public String Error_Message = null;
    }

    public class Remote_Data
    {
        public int Id_User = 0;
        public int Id_Home = 0;
        public String Code = null;
        public Error Error = null;
        public Boolean Ack = false;
    }
}
