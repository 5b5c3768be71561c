/*
 * Association reply: acknowledgment defaulting to true, plus optional error.
 */
using System;

namespace CyviZa.Associate_User
{
    public class Remote_Data
    {
        public Boolean Ack = true;
        public Error   Error = null;
    }
}
