/*
 * Single-sensor shapes: request parts, and a reply that echoes the window and operation with a
 * value, date, Ack and Error. Ack starts false.
 */
using System;

namespace CyviZa.Remote_Sensor
{
    public class Error
    {
        public int Code = 0;
        public String Error_Message = null;
    }

    public class Home_Data
    {
        public int Id_Home = 0;
    }

    public class Operation_Data
    {
        public int Op = 0;
    }

    /// <summary>
    /// Value stays 0.0 and Date null when the reply leaves them out, so check Ack before trusting a
    /// reading.
    /// </summary>
    public class Remote_Data
    {
        public String Id_Window = null;
        public int Op = 0;
        public double Value = 0.0;
        public String Date = null;
        public Boolean Ack = false;
        public Error Error = null;
    }

    public class Window_Data
    {
        public String Id_Window = null;
    }
}
