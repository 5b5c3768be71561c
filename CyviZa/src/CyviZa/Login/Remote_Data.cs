/*
 * Login reply: user id, Pin, Puk, expiry text, acknowledgment defaulting to false, and optional
 * error.
 */
using System;

namespace CyviZa.Login
{
    public class Remote_Data
    {
        public Int32 Id_User = 0;
        public String Pin = null;
        public String Expires_in = null;
        public String Puk = null;
        public Boolean Ack = false;
        public Error Error = null;
    }
}
