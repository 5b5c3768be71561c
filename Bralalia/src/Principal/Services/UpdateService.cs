/*
 * Runs LinkerUpdateService's update on a worker thread behind a progress dialog, then refreshes
 * whichever screen started it. The constructor used decides what is refreshed: the activity form
 * enables the drawer actions and can add a start delay, while each fragment form refreshes only
 * that fragment through updateView. After the update, update_Do retries while the active home
 * still has no windows. It then sets LOCK_ECOSYSTEM, shows the network status, reapplies window
 * connectivity for clsEnvironment.Home and decides about the wizard. Those later steps cast the
 * activity to DrawerActivityPrincipal with every constructor, and UI work is posted with
 * RunOnUiThread.
 */
using Android.App;
using Android.OS;
using Android.Widget;
using AndroidX.AppCompat.App;
using Bralalia.Comunicaciones;
using Bralalia.Habitaciones;
using Bralalia.Linkers.Login;
using Bralalia.Principal.Utils;
using Bralalia.Ventanas;
using Core.Environment;
using Modelo.Ventanas;
using Modelo.Viviendas;
using Modelo.WindowConnection;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Bralalia.Viviendas;

namespace Bralalia.Principal.Services
{
    public class UpdateService : AsyncTask
    {
        public Activity _context;
        public DialogManager Dm;
        public Dialog DialogProgressBar;
        public ProgressDialog _progressDialog;
        /// <summary>
        /// Set only by the first constructor. A non-null value is what enables UpdateActions in
        /// UpdateViewAndActions.
        /// </summary>
        public AppCompatActivity AppCompat;
        public ViviendasFragmentRecycler FragmentHome;
        public HabitacionesFragmentPrincipal FragmentRoom;
        public VentanasFragmentPrincipal FragmentWindow;
        public bool FromReciver;
        /// <summary>
        /// Counts retries in update_Do's loop. It starts at 0 and is never reset, which fits the
        /// rule that an AsyncTask instance executes only once.
        /// </summary>
        public int intents = 0;

        /// <summary>
        /// A fromReceiver value of true adds a 2000 ms wait before the first update.
        /// </summary>
        public UpdateService(Activity context, AppCompatActivity appcompat, bool fromReceiver = false )
        {
            _context = context;
            AppCompat = appcompat;
            FromReciver = fromReceiver;
        }

        /// <summary>
        /// The fragment constructors leave AppCompat null, so only the fragment is refreshed, not
        /// the drawer actions.
        /// </summary>
        public UpdateService(Activity context, ViviendasFragmentRecycler fragmenthome)
        {
            _context = context;
            FragmentHome = fragmenthome;
        }

        public UpdateService(Activity context, HabitacionesFragmentPrincipal fragmentroom)
        {
            _context = context;
            FragmentRoom = fragmentroom;
        }

        public UpdateService(Activity context, VentanasFragmentPrincipal fragmentwindow)
        {
            _context = context;
            FragmentWindow = fragmentwindow;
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
                // Used only if the DialogManager progress bar throws. This ProgressDialog is not
                // cancelable.
                _progressDialog = new ProgressDialog(_context);
                _progressDialog.Window.SetBackgroundDrawable(_context.Resources.GetDrawable(Resource.Drawable.progress_dialog_background));
                _progressDialog.SetContentView(Resource.Layout.progress);
                _progressDialog.SetCancelable(false);
            }
            
        }

        protected override Java.Lang.Object DoInBackground(params Java.Lang.Object[] @params)
        {
            // update_Do is not awaited. Its sleeps and retry loop run on this worker thread before
            // its first real await, and DoInBackground returns true once update_Do yields.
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
                // Any failure, such as a null Dm or DialogProgressBar, is turned into a false
                // return.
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
        /// Only the first non-null fragment is refreshed, checked in the order home, room, window.
        /// With the activity constructor all three are null and nothing happens. Exceptions thrown
        /// inside the posted lambdas occur later on the UI thread and are not caught by this try.
        /// </summary>
        private void updateView()
        {
            try
            {
                if (FragmentHome != null)
                {
                    _context.RunOnUiThread(() =>
                    {
                        FragmentHome.updateView();
                    });
                }
                else if (FragmentRoom != null)
                {
                    _context.RunOnUiThread(() =>
                    {
                        FragmentRoom.updateView();
                    });
                }
                else if (FragmentWindow != null)
                {
                    _context.RunOnUiThread(() =>
                    {
                        FragmentWindow.updateView();
                    });
                }
            }
            catch { }
        }

        /// <summary>
        /// Returns false if any step throws. The catch leaves LOCK_ECOSYSTEM unchanged.
        /// </summary>
        public async Task<bool> update_Do(Activity _context)
        {
            try
            {
                if (FromReciver){ Thread.Sleep(2000);}

                if (LinkerUpdateService.update_Do(_context))
                {
                    await UpdateViewAndActions();
                }
                else
                {
                    // Retries only while the active home has no windows, and ignores each retry's
                    // return value. Trace: intents becomes 1, then 2, then 3, and 3 > 2 breaks.
                    // That gives at most three retries and about 6 s of sleep, and fewer if
                    // windows appear.
                    while (VentanaDatabase.GetDatabase().GetAllByHome(GetHomeIdentifier()).ToList().Count == 0)
                    {
                        LinkerUpdateService.update_Do(_context);
                        Thread.Sleep(2000);
                        intents++;
                        if (intents > 2)
                        {
                            break;
                        }
                    }
                    // Runs even when the retries end without any windows.
                    await UpdateViewAndActions();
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
                return false;
            }
        }

        /// <summary>
        /// Exceptions from UpdateActions are written to the console instead of propagating, so
        /// update_Do carries on with the status and connectivity steps.
        /// </summary>
        public async Task UpdateViewAndActions()
        {            
            updateView();
            try
            {
                if(AppCompat != null)
                {
                    await UpdateActionsManager.UpdateActions((DrawerActivityPrincipal)_context);
                }
            }
            catch( Exception ex) { Console.WriteLine(ex); }
                       

        }

        private void ToggleNetStatusItems(IDictionary<string, bool> myNetAppStatus)
        {
            DrawerActivityPrincipal MainActivity = (DrawerActivityPrincipal)_context;
            _context.RunOnUiThread(() =>
            {
                // Both keys must be present. A missing key throws on the UI thread, outside
                // update_Do's try.
                MainActivity.ToggleInternetStatusItem(myNetAppStatus["InternetStatus"]);
                MainActivity.ToggleLocalStatusItem(myNetAppStatus["LocalStatus"]);
            });
        }

        private void InitConnectivityMode()
        {
            // The mode and the window list come from clsEnvironment.Home rather than from
            // GetHomeIdentifier, and 0 is passed as the home id to UpdateConnectivityByMode.
            clsEnvironment.ConnectivityMode = WindowConnectionDatabase.GetDatabase().GetMode(Core.Environment.clsEnvironment.Home);

            int myWifiOrMobileState = ComunicacionesClase.ComprobarComunicaciones();
            bool myWifiState = ComunicacionesClase.isConexion();
            bool myPingTest = ComunicacionesClase.TestPing(clsEnvironment.Ip_Internet);

            DeviceConnectivityAdmin myConnAdmin = new DeviceConnectivityAdmin(myWifiState, myPingTest, myWifiOrMobileState);

            // In mode 1, each window of the home is updated only when the ping fails. In modes 2
            // and 3, every id in DisConnecteds is updated. Other modes do nothing.
            if (clsEnvironment.ConnectivityMode == 1)
            {
                if (!myPingTest)
                {
                    List<VentanaTable> myListWindows = VentanaDatabase.GetDatabase().GetAllByHome(Core.Environment.clsEnvironment.Home).ToList();

                    foreach (VentanaTable one in myListWindows)
                    {
                        myConnAdmin.UpdateConnectivityByMode(clsEnvironment.ConnectivityMode, one.Id_Window, 0);
                    }
                } 
            } 
            else if(Core.Environment.clsEnvironment.ConnectivityMode == 2 || Core.Environment.clsEnvironment.ConnectivityMode == 3)
            {                
                foreach(var id_window in WindowConnectionDatabase.DisConnecteds)
                {
                    myConnAdmin.UpdateConnectivityByMode(clsEnvironment.ConnectivityMode, id_window, 0);
                }
            }           
        }

        public void LoadWizard()
        {
            // The wizard dialog opens, with the ic_wizard icon, only when the active home has no
            // windows and WizardSemaphore is false. Otherwise only ic_play_wizard is shown.
            int id_home = GetHomeIdentifier();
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

        /// <summary>
        /// Returns the id of the last active home in the user's list, or 0 when the list is empty
        /// or none is active. Example: homes 5 (active), 7 (inactive) and 9 (active) give 9.
        /// </summary>
        public int GetHomeIdentifier() 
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

            if (currenthome is not null)
            {
                return currenthome.Id_Home;
            }
            else
            {
                return 0;
            }
        }
    }
}
