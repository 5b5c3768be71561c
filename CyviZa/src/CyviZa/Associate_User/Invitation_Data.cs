/*
 * Invitation string sent in the association request body.
 */
using System;

namespace CyviZa.Associate_User
{
    public class Invitation_Data
    {
        public String Invitation = null;
    }
}
