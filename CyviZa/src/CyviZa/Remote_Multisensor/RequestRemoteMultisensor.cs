/*
 * Request body shape. All three parts start non-null, ready for zip to fill.
 */
namespace CyviZa.Remote_Multisensor
{
    public class RequestRemoteMultisensor
    {
        public Home_Data Home_Data = new Home_Data();
        public Operation_Data Operation_Data = new Operation_Data();
        public Window_Data Window_Data = new Window_Data();
    }
}
