/*
 * Multisensor reply shapes. The reply splits windows into two arrays: those that returned a
 * reading with a date and value, and those that failed with an Error. Each array stays null when
 * the reply omits it.
 */
using System;

namespace CyviZa.Remote_Multisensor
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

    public class Remote_Data
    {
        public Window_Success[] Windows_Success_Data = null;
        public Window_Failure[] Windows_Failure_Data = null;
    }

    public class Window_Data
    {
        public String Id_Window = null;
    }

    /// <summary>
    /// A window that produced no reading. The Error gives the server's code and message for that
    /// window.
    /// </summary>
    public class Window_Failure
    {
        public String Id_Window = null;
        public Error Error = null;
    }

    public class Window_Success
    {
        public String Id_Window = null;
        public String Date = null;
        public double Value = 0.0;
    }
}
