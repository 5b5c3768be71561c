/*
 * User id and user name sent when redeeming an invitation.
 */
using System;

namespace CyviZa.Associate_User
{
    public class User_Data
    {
        public Int32  Id_User = 0;
        public String User = null;
    }
}
