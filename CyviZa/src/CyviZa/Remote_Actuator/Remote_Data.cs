/*
 * Actuator data shapes: request parts (Home_Data, Operation_Data, Window_Data) and reply parts
 * (Remote_Data with Request entries, Ack and Error). Ack starts true here.
 */
using System;

namespace CyviZa.Remote_Actuator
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
        public String Args = null;
        public String Date = null;
    }

    public class Remote_Data
    {
        public Request[] Requests = null;
        public Boolean Ack = true;
        public Error Error = null;
    }

    public class Request
    {
        public String Id_Request = null;
    }

    public class Window_Data
    {
        public String Id_Window = null;
    }
}
