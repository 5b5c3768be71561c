/*
 * User name and password for a login request, both null until set.
 */
using System;

namespace CyviZa.Login
{
    //----------------------------------------------------------
    public class User_Data
    {
        public String User;
        public String Pass;
    }
    //---------------------------------------
    //---------------------------------------
}
