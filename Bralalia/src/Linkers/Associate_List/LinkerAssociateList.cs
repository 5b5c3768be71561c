using System.Collections.Generic;
using CyviZa.Leave_Home;
using CyviZa.List_Associates;
using Core.Environment;
using Core.Errors;
using Modelo.Associates;

namespace Bralalia.Linkers.Principal.Menu.Associate_List
{
    /// <summary>
    /// The users associated with the current home, as the server lists them, and their removal.
    /// </summary>
    public static class LinkerAssociateList
    {
        public static string Error_Message;
        public static List<AssociateTable> Associates_List = new List<AssociateTable>();

        /// <summary>
        /// Rebuilds Associates_List from the server. A null reply sets error 752, and any exception
        /// sets error 751.
        /// </summary>
        public static bool init()
        {
            try
            {
                Error_Message = null;
                Associates_List = new List<AssociateTable>();

                using (clsListAssociates _List = new clsListAssociates())
                {
                    CyviZa.List_Associates.Remote_Data _Result = _List.getDo(clsEnvironment.Id, clsEnvironment.Pin, clsEnvironment.Home);

                    if (_Result != null)
                    {
                        if (_Result.Ack)
                        {
                            if (_Result.List_Associates != null)
                            {
                                foreach (Associates _Associate in _Result.List_Associates)
                                {
                                    AssociateTable Associate = new AssociateTable();
                                    Associate.Id_Home = clsEnvironment.Home;
                                    Associate.Id_User = _Associate.User.Id_User;
                                    Associate.User = _Associate.User.User;
                                    Associates_List.Add(Associate);
                                }
                            }
                            return true;
                        }
                        else
                        {
                            Error_Message = clsErrorCode.getMessage(_Result.Error.Code);
                            return false;
                        }
                    }
                    else
                    {
                        Error_Message = clsErrorCode.getErrorMessage(752);
                        return false;
                    }
                }
            }
            catch
            {
                Error_Message = clsErrorCode.getErrorMessage(751);
                return false;
            }
        }

        /// <summary>
        /// Removes the user from the current home on the server.
        /// </summary>
        public static bool leaveDo(int Id_User)
        {
            try
            {
                using (LeaveHome _Leave = new LeaveHome())
                {
                    CyviZa.Leave_Home.Remote_Data _Result = _Leave.leaveDo(clsEnvironment.Id, clsEnvironment.Pin, clsEnvironment.Home, Id_User);

                    if (_Result != null)
                    {
                        if (_Result.Ack)
                        {
                            return true;
                        }
                        else
                        {
                            Error_Message = clsErrorCode.getMessage(_Result.Error.Code);
                            return false;
                        }
                    }
                    else
                    {
                        Error_Message = clsErrorCode.getErrorMessage(752);
                        return false;
                    }
                }
            }
            catch
            {
                Error_Message = clsErrorCode.getErrorMessage(751);
                return false;
            }
        }
    }
}
