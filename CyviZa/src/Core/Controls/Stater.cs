/*
 * Wraps one communication object, created with the instance and used for every call, to read the
 * state of a single window. handleRequest passes the window, operation and request id to getState
 * and returns null on any exception.
 */
using Modelo.Ventanas;

namespace Core.Controls
{
    public class Stater
    {
        protected VentanaTable Window;
        Communications.clsCommunication Communication = new Communications.clsCommunication();

        public Stater(VentanaTable window)
        {
            Window = window;
        }

        protected Modelo.Request.StateTable handleRequest(bool Local, int Op, string Id_Request)
        {
            try
            {
                return Communication.getState(Window, Op, Id_Request);
            }
            catch { return null; }
        }


    }

}
