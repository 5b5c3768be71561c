/*
 * Shapes of the connection-list reply: Remote_Data holds an array of Connection entries, an Error
 * and an Ack flag that starts false.
 */
using System;

namespace CyviZa.OAuth2.Get_Connections
{
    public class Connection
    {
        public String Connection_Name = null;
        public String Description = null;
        public String Support_Url = null;
        public String Authorization_Code = null;
        /// <summary>
        /// Private, so Json.NET with default settings never reads or writes it. It stays a fresh,
        /// empty Home_Data after parsing.
        /// </summary>
        private Home_Data Home_Data = new Home_Data();
    }

    public class Error
    {
        public int Code = 0;
        public String Error_Message = null;
    }

    public class Home_Data
    {
        public int Id_Home = 0;
        public String Name = null;
        public String Description = null;
    }

    public class Remote_Data
    {
        public Connection[] Connection_Data = null;
        public Error Error = null;
        public Boolean Ack = false;
    }
}
