/*
 * Background task that deletes the Wi-Fi record stored for the current home, refreshes the network
 * status icons, and tells WifisFragmentEditar to reload its SSID. Progress runs in a cancellable
 * dialog; cancelling shows an error toast.
 */
using System;
using System.Collections.Generic;

using Android.App;
using Android.OS;

using Bralalia.Principal.Utils;
using Bralalia.Comunicaciones;

using Core.Errors;
using Core.Environment;

using Modelo.Wifi;

namespace Bralalia.Ajustes.Wifi
{
    public class WifiReset : AsyncTask
    {
        public Android.App.Activity _context;
        ProgressDialog _progressDialog;

        public WifisFragmentEditar Fragment;

        public DialogManager Dm;
        public Dialog DialogProgressBar;

        public WifiReset(Android.App.Activity context, WifisFragmentEditar fragment)
        {
            this._context = context;
            this.Fragment = fragment;
        }

        protected override void OnPreExecute()
        {
            base.OnPreExecute();

            try
            {
                this.Dm = new DialogManager(_context);
                // Unlike the wizard services, the dialog is created as cancellable here.
                this.DialogProgressBar = Dm.CreateDialogProgressBar(Resource.Layout.progress_bar_reset_net, true);
                Dm.SetDialogProgressBar(true, DialogProgressBar);
            }
            catch
            {
                this._progressDialog = new ProgressDialog(_context);
                this._progressDialog.Window.SetBackgroundDrawable(_context.Resources.GetDrawable(Resource.Drawable.bg_round_corners_300_white_90));
                this._progressDialog.SetContentView(Resource.Layout.progress_dlg_configurador);
                this._progressDialog.SetCancelable(true);
            }

        }

        protected override Java.Lang.Object DoInBackground(params Java.Lang.Object[] @params)
        {
            this.ResetWifi(_context);
            return true;
        }

        protected override void OnPostExecute(Java.Lang.Object result)
        {
            base.OnPostExecute(result);

            // Only hides the dialog; this task is not disposed afterwards.
            cancelProgress();
        }

        protected override void OnCancelled()
        {
            cancelProgress();
            // On cancellation, error 789 is shown on the UI thread.
            _context.RunOnUiThread(() =>
            {
                Android.Widget.Toast.MakeText(_context, clsErrorCode.getErrorMessage(789), Android.Widget.ToastLength.Long).Show();
            });
            base.OnCancelled();
        }

        private bool cancelProgress()
        {
            try
            {
                Dm.SetDialogProgressBar(false, DialogProgressBar);
                DialogProgressBar.Dispose();

                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Looks up the record for clsEnvironment.Home and deletes it before reading the network
        /// status. Any exception is swallowed, so a failed reset shows no toast.
        /// </summary>
        public void ResetWifi(Android.App.Activity _context)
        {
            try
            {
                var Wifi = WifiDatabase.GetDatabase().Get(clsEnvironment.Home);

                WifiDatabase.GetDatabase().Eliminar(Wifi);

                var myNetAppStatus = ComunicacionesClase.GetNetworkAppStatus();
                ToggleNetStatusItems(myNetAppStatus);

                _context.RunOnUiThread(() =>
                {
                    Android.Widget.Toast.MakeText(_context, Xamarin.Essentials.Platform.CurrentActivity.Resources.GetString(Resource.String.wifi_reset), Android.Widget.ToastLength.Long).Show();
                    // Runs on the UI thread after the delete so the edit screen shows the state
                    // after the reset.
                    Fragment.getSsid();
                    
                });
            }
            catch
            {
                //ignore
            }
        }

        /// <summary>
        /// Expects the "InternetStatus" and "LocalStatus" keys; the toggles are posted to the UI
        /// thread because this is called from the background work.
        /// </summary>
        private void ToggleNetStatusItems(IDictionary<string, bool> myNetAppStatus)
        {
            DrawerActivityPrincipal MainActivity = (DrawerActivityPrincipal)_context;

            _context.RunOnUiThread(() =>
            {
                MainActivity.ToggleInternetStatusItem(myNetAppStatus["InternetStatus"]);
                MainActivity.ToggleLocalStatusItem(myNetAppStatus["LocalStatus"]);
            });
        }

    }
}
