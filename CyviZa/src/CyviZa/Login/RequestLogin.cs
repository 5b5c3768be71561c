/*
 * Login request body whose only part is the preset User_Data.
 */
namespace CyviZa.Login
{
    public class RequestLogin
    {
        //---------------------------------------
        public User_Data User_Data = new User_Data();
    }
}
