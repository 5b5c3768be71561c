/*
 * Operation code sent with each request, defaulting to 803.
 */
using System;

namespace CyviZa.Alarm_Scan.User
{
    public class Operation_Data
    {
        public Int32 Op = 803;
    }
}
