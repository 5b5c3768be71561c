/*
 * Error code and message returned with a failed association.
 */
using System;

namespace CyviZa.Associate_User
{
    public class Error
    {
        public Int32 Code = 0;
        public String Error_Message = null;
    }
}
