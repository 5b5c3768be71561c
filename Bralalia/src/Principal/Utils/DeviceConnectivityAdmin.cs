/*
 * Keeps each window's stored connection record, its Local and Active flags, in step with what the
 * phone can reach. The update methods load the record by window id, decide the new flags and save
 * them with Actualizar. When a re-check is needed they call CheckLocal, which pings the window's
 * stored IP only if IsLocalConnection finds the phone on that window's Wi-Fi; otherwise it keeps
 * the current Active value. The constructor's flags steer the mode-based update, and any exception
 * leaves the record unsaved.
 */
using Core.Connection.Ping.Free;
using Core.Environment;
using Bralalia.Comunicaciones;
using Bralalia.Linkers.Devices;
using Bralalia.Principal.Utils;
using Modelo.DeviceWifi;
using Modelo.Ventanas;
using Modelo.Wifi;
using Modelo.WindowConnection;

namespace Bralalia.Principal.Utils
{
    //THIS CLASS HANDLES CONNECTIVITY UPDATE CONDITIONS
    public class DeviceConnectivityAdmin
    {
        //PROPERTIES

        public bool ConnectionStatus;
        public bool InternetStatus;
        /// <summary>
        /// A zero ConnectionType takes the branch commented as a local connection in
        /// UpdateConnectivityByMode; any other value leads to the InternetStatus check.
        /// </summary>
        public int ConnectionType;

        //CONSTRUCTORS

        public DeviceConnectivityAdmin(bool connectionStatus, bool internetStatus, int connectionType)
        {
            ConnectionStatus = connectionStatus;
            InternetStatus = internetStatus;
            ConnectionType = connectionType;
        }

        //UPDATING

        //THIS METHOD IS CALLED WHEN RECEIVING A CONNECTIVITY EVENT MESSAGE
        public void UpdateConnectivity(string idWindow, bool active, string ip)
        {
            try
            {
                WindowConnectionTable con = WindowConnectionDatabase.GetDatabase().Get(idWindow);
                var wind = VentanaDatabase.GetDatabase().Get(idWindow);
                // The IP is saved before the connection flags, so if a later step throws, the new
                // IP stays stored while the flags keep their old values.
                if (wind.Ip != ip)
                {
                    IpTable newIp = new IpTable { CodVentana = idWindow, Ip = ip };
                    VentanaDatabase.GetDatabase().ActualizarIp(newIp);
                }
                if (!active)
                {
                    // An inactive event is not taken at face value: the window is re-checked, and
                    // Active is then set to match whatever Local comes out.
                    con.Local = CheckLocal(idWindow, clsEnvironment.Home, con.Active);
                    con.Active = con.Local;
                }
                else
                {
                    con.Local = active;
                    con.Active = con.Local;
                }
                WindowConnectionDatabase.GetDatabase().Actualizar(con);
            }
            catch
            {
                // A missing row or any other failure ends the update quietly; the caller gets no
                // sign of it.
                return;
            }
        }

        //THIS METHOD IS CALLED WHEN CHANGING CONNECTIVITY BETWEEN CLOUD OR LOCAL  
        public void UpdateConnectivityByMode(int mode, string idWindow, int idHome = 0)
        {
            if (idHome == 0)
            {
                // An idHome of 0 means the current home is used.
                idHome = clsEnvironment.Home;
            }
            if (mode == 1)
            {
                //nube
                //Check LOCAL
                try
                {
                    WindowConnectionTable con = WindowConnectionDatabase.GetDatabase().Get(idWindow);
                    con.Local = CheckLocal(idWindow, idHome, con.Active);
                    con.Active = con.Local;
                    WindowConnectionDatabase.GetDatabase().Actualizar(con);
                }
                catch
                {

                }
            }
            else if (mode == 2 || mode == 3)
            {
                //mixto / local
                //Check LOCAL
                try
                {
                    WindowConnectionTable con = WindowConnectionDatabase.GetDatabase().Get(idWindow);
                    //IF DEVICE IS NOT LOCAL WE NEED TO CHECK HERE INTERNET STATUS
                    if (ConnectionType != 0)
                    {
                        if (InternetStatus)
                        {
                            // With internet up, only Local changes, copied from Active, and no
                            // ping is made.
                            con.Local = con.Active;
                        }
                        else
                        {
                            // Example: with ConnectionType 1 and InternetStatus false, if the
                            // phone is on the window's Wi-Fi but the ping fails, CheckLocal
                            // returns false and both flags end false; if the phone is off that
                            // Wi-Fi, both flags take the old Active value.
                            con.Local = CheckLocal(idWindow, idHome, con.Active);
                            con.Active = con.Local;
                        }
                    }
                    //IF CONNECTION IS LOCAL (IT CAN HAVE BEEN LAUNCHED VIA MSG)
                    else
                    {
                        con.Local = con.Active;
                    }
                    WindowConnectionDatabase.GetDatabase().Actualizar(con);
                }
                catch
                {
                }
            }
        }

        public void UpdateConnectivityInLocal(string idWindow)
        {
            try
            {
                WindowConnectionTable con = WindowConnectionDatabase.GetDatabase().Get(idWindow);
                con.Local = CheckLocal(idWindow, clsEnvironment.Home, con.Active);
                con.Active = con.Local;
                WindowConnectionDatabase .GetDatabase().Actualizar(con);
            }
            catch
            {

            }
        }
        //UTILITIES

        public bool CheckLocal(string idWindow, int idHome, bool wcActive)
        {
            //MAKE PING ONLY IN LOCAL CONNECTION MODE 
            if (IsLocalConnection(idWindow))
            {
                //PINGEAR PARA CONFIRMAR  SI ES LOCAL
                return FastPing(idWindow);
            }
            //OR RETURN THE CURRENT ACTIVE STATE IF NOT
            else
            {
                // Off the window's Wi-Fi the ping is skipped, so the stored Active value passes
                // through unchanged.
                return wcActive;
            }
        }

        public bool FastPing(string idWindow)
        {
            Addresing addres = new Addresing(VentanaDatabase.GetDatabase().Get(idWindow).Ip, Core.Connection.Globals.Ports.LOCAL);
            clsConnection myconnection = new clsConnection();
            // The connection is closed on both outcomes before returning; a missing window row
            // throws before any connection object exists, and the callers catch that.
            if (myconnection.ping(addres))
            {
                myconnection.closeConnection();
                return true;
            }
            else
            {
                myconnection.closeConnection();
                return false;
            }
        }

        //IMPORTANT - ADDED TO CHECK WIFI NAME IN DB - NEW PARAMETER REFFERED TO WINDOW ID 
        public bool IsLocalConnection(string idWindow)
        {
            string VentanaForId = null;
            int linkedDeviceType = LinkerDeviceType.get(idWindow);
            // Only linked device type 3 passes its window id to isLocal; every other type passes
            // null, as the status receiver also does.
            if(linkedDeviceType == 3)
            {
                VentanaForId = idWindow;
            }
            return ComunicacionesClase.isLocal(DeviceWifiDatabase.GetDatabase().Get(idWindow).Ssid, VentanaForId);
        }
    }
}
