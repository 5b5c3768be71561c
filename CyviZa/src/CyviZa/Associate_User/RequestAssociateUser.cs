/*
 * Association request body: user fields and invitation, both preset.
 */
namespace CyviZa.Associate_User
{
    public class RequestAssociateUser
    {
        public User_Data User_Data = new User_Data();
        public Invitation_Data Invitation_Data = new Invitation_Data();
    }
}
