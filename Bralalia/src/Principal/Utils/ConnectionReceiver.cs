/*
 * A broadcast receiver re-checks connectivity each time it is triggered and swaps two status icons
 * to match. The internet icon comes from pinging a configured address, and the local icon from
 * comparing against the SSID stored for the current home. When there is no connection at all, both
 * icons show failure.
 */
using System;
using Android.App;
using Android.Content;
using Android.Widget;
using Bralalia.Comunicaciones;
using Core.Environment;
using Modelo.Wifi;

namespace Bralalia.Principal.Utils
{
    public class ConnectionReceiver : BroadcastReceiver
    {
        //PROPERTIES

        public static Context context;
        /// <summary>
        /// context and MainActivty are static, so each new receiver overwrites values shared by all
        /// instances; only the two buttons belong to each instance.
        /// </summary>
        public static Activity MainActivty;
        public ImageButton InternetItemStatus;
        public ImageButton LocalItemStatus;

        //CONSTRUCTORS

        public ConnectionReceiver(Context ctx, Activity activity, ImageButton internetItemStaus, ImageButton localItemStatus)
        {
            context = ctx;
            MainActivty = activity;
            InternetItemStatus = internetItemStaus;
            LocalItemStatus = localItemStatus;
        }

        //TOGGLE METHODS

        public override async void OnReceive(Context context, Intent intent)
        {
            // Refreshes the communications state before isConexion is asked about it, so this
            // await has to come first.
            await ComunicacionesClase.ComprobarComunicacionesAsync();
            if (ComunicacionesClase.isConexion())
            {
                bool InternetStatus = await ComunicacionesClase.TestPingAsync(clsEnvironment.Ip_Internet);
                ToggleInternetStausItem(InternetStatus);
                // Passes no window id, as DeviceConnectivityAdmin.IsLocalConnection also does for
                // devices other than linked type 3.
                bool LocalStatus = ComunicacionesClase.isLocal(WifiDatabase.GetDatabase().getSsidByHome(clsEnvironment.Home), null);
                ToggleLocalStatusItem(LocalStatus);
            }
            else
            {
                ToggleInternetStausItem(false);
                ToggleLocalStatusItem(false);
            }
        }

        private void ToggleInternetStausItem(bool internetStaus)
        {
            if (!internetStaus)
            {
                InternetItemStatus.SetImageResource(Resource.Drawable.internet_failure_icon);
            }
            else
            {
                InternetItemStatus.SetImageResource(Resource.Drawable.internet_success_icon);
            }
        }

        private void ToggleLocalStatusItem(bool localStatus)
        {
            if (!localStatus)
            {
                LocalItemStatus.SetImageResource(Resource.Drawable.local_failure_icon);
            }
            else
            {
                LocalItemStatus.SetImageResource(Resource.Drawable.local_success_icon);
            }
        }
    }
}
