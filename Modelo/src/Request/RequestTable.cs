/*
 * Plain data classes with public fields and no database mapping: a window request with its op,
 * value, timestamp, acknowledgement and error details, a per-request state record, and a request
 * id.
 */
namespace Modelo.Request
{
    public class RequestTable
    {
        public string Id_Window;
        public Request[] Requests;
        public int Op;
        public object Value;
        public string Date;
        public string Time;
        public bool Ack;
        public int Error_Code;
        public string Error_Message;
    }

    public class StateTable
    {
        public string Id_Request;
        public bool State;
        public string Date;
        public bool Ack;
    }

    public class Request
    {
        public string Id_Request = null;
    }
}
