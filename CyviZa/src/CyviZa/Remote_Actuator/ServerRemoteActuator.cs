/*
 * Outer JSON envelope whose Remote_Data member holds the actuator reply.
 */
namespace CyviZa.Remote_Actuator
{
    public class ServerRemoteActuator
    {
        public Remote_Data Remote_Data = new Remote_Data();
    }
}
