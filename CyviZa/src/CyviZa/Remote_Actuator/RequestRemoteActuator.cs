/*
 * Request body shape. All three parts start non-null, so zip can assign their fields directly.
 */
namespace CyviZa.Remote_Actuator
{
    public class RequestRemoteActuator
    {
        public Home_Data Home_Data = new Home_Data();
        public Operation_Data Operation_Data = new Operation_Data();
        public Window_Data Window_Data = new Window_Data();
    }
}
