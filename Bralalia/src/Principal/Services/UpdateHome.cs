/*
 * Refreshes one home, the one whose id is given to the constructor, on a worker thread behind a
 * progress dialog, and then brings the main screen up to date. update_Do asks
 * LinkerUpdateHomeService to update that home and refreshes the drawer actions on success. Whether
 * or not that update succeeded, it then sets LOCK_ECOSYSTEM, shows the current network status,
 * reapplies window connectivity for the home and decides whether to open the wizard. The activity
 * passed in must be a DrawerActivityPrincipal, because several steps cast it. UI changes are
 * posted with RunOnUiThread because the work starts on the AsyncTask worker thread.
 */
using Android.App;
using Android.OS;
using Android.Widget;
using Bralalia.Comunicaciones;
using Bralalia.Linkers.Login;
using Bralalia.Habitaciones;
using Bralalia.Principal.Utils;
using Bralalia.Ventanas;
using Core.Environment;
using Modelo.Ventanas;
using Modelo.Viviendas;
using Modelo.WindowConnection;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using AndroidX.AppCompat.App;
using Bralalia.Viviendas;

namespace Bralalia.Principal.Services
{
    public class UpdateHome : AsyncTask
    {
        public Activity _context;
        public DialogManager Dm;
        public Dialog DialogProgressBar;
        public ProgressDialog _progressDialog;
        /// <summary>
        /// The home whose data and window connectivity are refreshed. LoadWizard uses the user's
        /// active home instead.
        /// </summary>
        public int Id_Home;

        public UpdateHome(Activity context, int id_home)
        {
            _context = context;
            Id_Home = id_home;
        }

        protected override void OnPreExecute()
        {
            base.OnPreExecute();
            try
            {
                Dm = new DialogManager(_context);
                DialogProgressBar = Dm.CreateDialogProgressBar(Resource.Layout.progress, true);
                Dm.SetDialogProgressBar(true, DialogProgressBar);
            }
            catch
            {
                // Reached only if the DialogManager progress bar fails. This ProgressDialog is
                // configured as not cancelable.
                _progressDialog = new ProgressDialog(_context);
                _progressDialog.Window.SetBackgroundDrawable(_context.Resources.GetDrawable(Resource.Drawable.progress_dialog_background));
                _progressDialog.SetContentView(Resource.Layout.progress);
                _progressDialog.SetCancelable(false);
            }
        }

        protected override Java.Lang.Object DoInBackground(params Java.Lang.Object[] @params)
        {
            // update_Do is not awaited. It runs here only up to its first await that does not
            // complete at once, and the rest continues after DoInBackground has returned true.
            // OnPostExecute can therefore close the dialog before the later steps finish.
            update_Do(_context);
            return true;
        }

        protected override void OnPostExecute(Java.Lang.Object result)
        {
            base.OnPostExecute(result);
            cancelProgress();
            Dispose();
        }

        protected override void OnCancelled()
        {
            base.OnCancelled();
            cancelProgress();
            Dispose();
        }

        private bool cancelProgress()
        {
            try
            {
                // Any exception here is swallowed and returned as false, such as a null Dm when
                // OnPreExecute fell into its catch.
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
        /// Returns false if any step throws, including a failed cast of the activity to
        /// DrawerActivityPrincipal. LOCK_ECOSYSTEM ends up true on both the success path and the
        /// failure path.
        /// </summary>
        public async Task<bool> update_Do(Activity _context)
        {
            try
            {
                if (LinkerUpdateHomeService.update_Do(Id_Home, _context))
                {
                    await UpdateActionsManager.UpdateActions((DrawerActivityPrincipal)_context);
                }

                clsEnvironment.LOCK_ECOSYSTEM = true;                
                var myNetAppStatus = ComunicacionesClase.GetNetworkAppStatus();


                ToggleNetStatusItems(myNetAppStatus);
                InitConnectivityMode();
                LoadWizard();

                return true;
            }
            catch
            {
                clsEnvironment.LOCK_ECOSYSTEM = true;
                return false;
            }
        }

        private void ToggleNetStatusItems(IDictionary<string, bool> myNetAppStatus)
        {
            DrawerActivityPrincipal MainActivity = (DrawerActivityPrincipal)_context;
            _context.RunOnUiThread(() =>
            {
                // The dictionary must contain "InternetStatus" and "LocalStatus". The lookups run
                // later inside the UI-thread lambda, so a missing key is not caught by update_Do.
                MainActivity.ToggleInternetStatusItem( myNetAppStatus["InternetStatus"]);
                MainActivity.ToggleLocalStatusItem(myNetAppStatus["LocalStatus"]);
            });
        }

        private void InitConnectivityMode()
        {
            // The mode is read per home from WindowConnectionDatabase. The connection check,
            // connection state and ping test run in every mode and are passed to
            // DeviceConnectivityAdmin.
            clsEnvironment.ConnectivityMode = WindowConnectionDatabase.GetDatabase().GetMode(Id_Home);

            int myWifiOrMobileState = ComunicacionesClase.ComprobarComunicaciones();
            bool myWifiState = ComunicacionesClase.isConexion();
            bool myPingTest = ComunicacionesClase.TestPing(clsEnvironment.Ip_Internet);

            DeviceConnectivityAdmin myConnAdmin = new DeviceConnectivityAdmin(myWifiState, myPingTest, myWifiOrMobileState);

            // In mode 1, windows are updated only when the ping to Ip_Internet fails, each window
            // of this home once. In modes 2 and 3, each id in
            // WindowConnectionDatabase.DisConnecteds is updated whatever the ping result. Any
            // other mode changes nothing.
            if (clsEnvironment.ConnectivityMode == 1)
            {
                if (!myPingTest)
                {
                    List<VentanaTable> myListWindows = VentanaDatabase.GetDatabase().GetAllByHome(Id_Home).ToList();

                    foreach (VentanaTable one in myListWindows)
                    {
                        myConnAdmin.UpdateConnectivityByMode(clsEnvironment.ConnectivityMode, one.Id_Window, Id_Home);
                    }
                }
            }
            else if (clsEnvironment.ConnectivityMode == 2 || clsEnvironment.ConnectivityMode == 3)
            {
                foreach (string id_window in WindowConnectionDatabase.DisConnecteds)
                {
                    myConnAdmin.UpdateConnectivityByMode(clsEnvironment.ConnectivityMode, id_window, Id_Home);
                }
            }
        }

                /// <summary>
                /// When several homes are active, the last one in the list wins: active homes 4
                /// then 6 give 6. With no active home, id 0 is used. The wizard dialog opens, with
                /// the ic_wizard icon, only when that home has no windows and WizardSemaphore is
                /// false. Otherwise the button just shows ic_play_wizard.
                /// </summary>
                public void LoadWizard()
        {
            List<ViviendaTable> homes = ViviendaDatabase.GetDatabase().GetHomesUser(clsEnvironment.Id).ToList();
            ViviendaTable currenthome = null;

            foreach (ViviendaTable v in homes)
            {
                if (v.Active)
                {
                    currenthome = v;
                }
            }

            int id_home = currenthome is null ? 0 : currenthome.Id_Home;

            DrawerActivityPrincipal MainActivity = (DrawerActivityPrincipal)_context;
            if (VentanaDatabase.GetDatabase().GetAllByHome(id_home).ToList().Count == 0 && !clsEnvironment.WizardSemaphore)
            {
                _context.RunOnUiThread(() =>
                {
                    MainActivity.BtnWizard.SetImageResource(Resource.Drawable.ic_wizard);
                    MainActivity.LoadDialogFragmentWizard();
                });
            }
            else
            {
                _context.RunOnUiThread(() =>
                {
                    MainActivity.BtnWizard.SetImageResource(Resource.Drawable.ic_play_wizard);
                });
            }
        }
    }
}
