/*
 * Operation code in each alarm-state request, defaulting to 803.
 */
using System;

namespace CyviZa.Alarm_State
{
    public class Operation_Data
    {
        public Int32 Op = 803;
    }
}
