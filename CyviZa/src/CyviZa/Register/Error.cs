/*
 * Error code and message for registration replies.
 */
using System;

namespace CyviZa.Register
{
    public class Error
    {
        public Int32 Code = 0;
        public String Error_Message = null;
    }
}
