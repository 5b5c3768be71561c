using CyviZa.Ifjj;
using Core.Environment;
using Modelo.Ifjj;
using System;
using static Core.Environment.clsEnvironment;

namespace Core.Communications.Local
{
    /// <summary>
    /// Keeps a cached session id per window and renews it from the service when it is missing or
    /// past its expiry.
    /// </summary>
    public class Ifjj
    {
        public string Idl_Session = null;
        public string Expire_In = null;

        /// <summary>
        /// Returns true when a usable session is held, either still valid or freshly renewed, and
        /// false when renewal fails; Idl_Session is set in every path, and to null on any
        /// exception.
        /// </summary>
        public bool getIfjj(string Id_Window)
        {

            try
            {
                bool Change = false;
                IfjjTable IfjjDB = IfjjDatabase.GetDatabase().Get(Id_Window);

                if (IfjjDB == null)
                {
                    Change = true;
                }
                else
                {
                    if (IfjjDB.Expire_In == null)
                    {
                        Change = true;
                    }
                    else
                    {
                        Idl_Session = IfjjDB.Idl_Session;
                        Expire_In = IfjjDB.Expire_In;

                        // Expire_In is parsed with the current culture, so a stored value in
                        // another format throws and ends in the catch.
                        DateTime expire_in = DateTime.Parse(Expire_In);
                        DateTime now = DateTime.Now;

                        if (now > expire_in)
                        {
                            Change = true;
                        }
                    }
                }

                if (Change)
                {
                    clsIfjj API = new clsIfjj();
                    Remote_Data reply = API.getDo(Id, Pin, Home, Id_Window);

                    if (reply != null)
                    {
                        if (reply.Ack)
                        {
                            IfjjTable Ifjj = new IfjjTable();
                            Ifjj.Id_Window = Id_Window;
                            Ifjj.Idl_Session = reply.Idl_Session;
                            Ifjj.Expire_In = reply.Expire_In;

                            // Updates the existing row or inserts a new one, so each window keeps
                            // a single cached session.
                            if (IfjjDatabase.GetDatabase().Existe(Id_Window))
                            {
                                IfjjDatabase.GetDatabase().Actualizar(Ifjj);
                            }
                            else
                            {
                                IfjjDatabase.GetDatabase().Insertar(Ifjj);
                            }

                            Idl_Session = reply.Idl_Session;
                            return true;
                        }
                        else
                        {
                            // On a refused or missing reply the stale session is still loaded;
                            // when no row exists yet, Get returns null, this throws and the catch
                            // sets Idl_Session to null.
                            Idl_Session = IfjjDatabase.GetDatabase().Get(Id_Window).Idl_Session;
                            return false;
                        }
                    }
                    else
                    {
                        Idl_Session = IfjjDatabase.GetDatabase().Get(Id_Window).Idl_Session;
                        return false;
                    }
                }
                else
                {
                    Idl_Session = IfjjDatabase.GetDatabase().Get(Id_Window).Idl_Session;
                    return true;
                }
            }
            catch
            {
                Idl_Session = null;
                return false;
            }

        }
    }
}
