/*
 * Error code and message for token-recovery replies.
 */
using System;

namespace CyviZa.Recovery_Token
{
    public class Error
    {
        public Int32 Code = 0;
        public String Error_Message = null;
    }
}
