/*
 * Outer JSON envelope whose Remote_Data member holds the multisensor reply.
 */
namespace CyviZa.Remote_Multisensor
{
    public class ServerRemoteMultisensor
    {
        public Remote_Data Remote_Data = new Remote_Data();
    }
}
