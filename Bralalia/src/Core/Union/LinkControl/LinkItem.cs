using System;

namespace Core.Union.LinkControl
{
    /// <summary>
    /// One home-token send to a device during linking; Connection tells whether it went through.
    /// </summary>
    public class LinkItem
    {
        public Boolean Connection = false;
    }
}
