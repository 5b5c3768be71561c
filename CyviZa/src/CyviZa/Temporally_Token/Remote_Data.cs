/*
 * Token reply: token, acknowledgment defaulting to false, and optional error.
 */
using System;

namespace CyviZa.Temporally_Token
{
    public class Remote_Data
    {
        public String Token = null;
        public Boolean Ack = false;
        public Error Error = null;
    }
}
