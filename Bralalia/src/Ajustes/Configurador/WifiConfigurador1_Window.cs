/*
 * Runs the first step of a Wi-Fi configurator. The fragment starts a background AsyncTask that
 * asks clsConfigurador.getConnectedExpress for a connection. On success the task writes
 * clsConfigurador.ConnectedWindow into the fragment's text view and enables Next. The task and the
 * fragment share state through public fields (txtConnectWindow, btnNext) and through the static
 * clsConfigurador. Next loads the SSID and PSK stored for the current home from WifiDatabase into
 * clsConfigurador and opens WifiConfigurador5, and Exit opens VincAssistant1.
 */
using Android.App;
using Android.OS;
using Android.Views;
using AndroidX.AppCompat.App;
using AndroidX.AppCompat.Widget;
using AndroidX.Fragment.App;
using Bralalia.Principal.Utils;
using System;
using Android.Widget;
using Android.Net.Wifi;
using Modelo.Wifi;
using Java.Lang;
using Android.Media;
using Java.IO;
using Android.Content;
using static Android.Icu.Text.ListFormatter;
using System.Timers;
using static Android.Telephony.CarrierConfigManager;
using System.Runtime.ConstrainedExecution;
using Environment = Core.Environment.clsEnvironment;
using FragmentTransaction = AndroidX.Fragment.App.FragmentTransaction;
using Android.Net;
using Bralalia.Linkers;
using Bralalia.Ajustes.Vinculation;

namespace Bralalia.Ajustes.Configurador
{
    /// <summary>
    /// An AsyncTask instance can be executed only once, so BtnConnectWindow_Click creates a new
    /// instance for each click.
    /// </summary>
    public class WifiConfigurador1ServiceWindow : AsyncTask
    {
        public Activity _context;
        public DialogManager Dm;
        public Android.App.Dialog DialogProgressBar;
        ProgressDialog _progressDialog;
        public WifiConfigurador1Window Fragment;
        public object sender;

        public WifiConfigurador1ServiceWindow(Activity context, WifiConfigurador1Window Fragment)
        {
            this._context = context;
            this.Fragment = Fragment;
        }

        /// <summary>
        /// Shows a progress dialog through DialogManager. The fallback in the catch uses
        /// _progressDialog, which it creates first.
        /// </summary>
        protected override void OnPreExecute()
        {
            base.OnPreExecute();

            try
            {
                //crear cuadro de dialogo mensaje
                Dm = new DialogManager(_context);
                DialogProgressBar = Dm.CreateDialogProgressBar(Resource.Layout.dialogprogress, true);
                Dm.SetDialogProgressBar(true, DialogProgressBar);
            }
            catch
            {
                _progressDialog = new ProgressDialog(_context);
                _progressDialog.Window.SetBackgroundDrawable(_context.Resources.GetDrawable(Resource.Drawable.rounded_box));
                _progressDialog.SetContentView(Resource.Layout.customprogress);
                _progressDialog.SetCancelable(true);
            }
        }
        /// <summary>
        /// Runs on a worker thread, which is why Connect_Do changes views only through
        /// RunOnUiThread.
        /// </summary>
        protected override Java.Lang.Object DoInBackground(params Java.Lang.Object[] @params)
        {
            Connect_Do();
            return true;
        }
        /// <summary>
        /// Reached only if the task ends without being cancelled. Every path in Connect_Do calls
        /// Cancel(true), and a cancelled AsyncTask runs OnCancelled instead.
        /// </summary>
        protected override void OnPostExecute(Java.Lang.Object result)
        {
            base.OnPostExecute(result);
            cancelProgress();
            Dispose();
        }
        /// <summary>
        /// Runs on the UI thread after Connect_Do cancels the task, so this is where the progress
        /// dialog is normally closed and the task disposed.
        /// </summary>
        protected override void OnCancelled()
        {
            base.OnCancelled();
            cancelProgress();
            Dispose();
        }
        /// <summary>
        /// Returns false instead of throwing when the dialog cannot be closed, for example when
        /// CreateDialogProgressBar threw in OnPreExecute and DialogProgressBar was never assigned.
        /// </summary>
        private bool cancelProgress()
        {
            try
            {
                //cerrar dialog espera
                Dm.SetDialogProgressBar(false, DialogProgressBar);
                DialogProgressBar.Dispose();
                return true;
            }
            catch { return false; }
        }

        //=======================================================================================
        public bool Connect_Do()
        {
            try
            {
                //---------------------------
                if (clsConfigurador.getConnectedExpress())
                {
                    _context.RunOnUiThread(() =>///--------------------------- Msg WINDOW
                    {
                        Fragment.txtConnectWindow.Text = clsConfigurador.ConnectedWindow;
                        Fragment.btnNext.Enabled = true;
                    });

                }
                else
                {
                    _context.RunOnUiThread(() =>///--------------------------- Msg WINDOW
                    {
                        Toast.MakeText(_context, "No se han Detectado Redes Bralalia. Inténtelo de Nuevo o Conectese a la Red de forma Manual Ajustes >> Wifi", ToastLength.Long).Show();

                        // On failure Next stays disabled, so BtnNext_Click can be reached only
                        // after some run of this check succeeded.
                        Fragment.txtConnectWindow.Text = "Ninguna Ventana Conectada";
                        Fragment.btnNext.Enabled = false;
                    });
                }
                // Cancelling from inside DoInBackground sends completion to OnCancelled, which
                // closes the progress dialog.
                Cancel(true);
                return true;
            }
            catch
            {
                // An exception also cancels the task, so the dialog still closes, but the user
                // gets no message in this case.
                Cancel(true);
                return false;
            }
        }
    }
    //=======================================================================================
    public class WifiConfigurador1Window : AndroidX.Fragment.App.Fragment
    {
        private View rootview;
        public AppCompatImageButton btnConnectWindow;
        public TextView txtConnectWindow;
        public AppCompatImageButton btnNext;
        public AppCompatImageButton btnSalir;

        private Activity activity;

        /// <summary>
        /// Android uses the parameterless constructor when it recreates a fragment.
        /// </summary>
        public WifiConfigurador1Window() { }
        public WifiConfigurador1Window(Activity activity) { this.activity = activity; }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            try
            {
                rootview = inflater.Inflate(Resource.Layout.wificonfigurador1_window, container, false);
                init(rootview);
                Activity.Title = GetString(Resource.String.WifiConfigurador_window_fragmentTitle);
                HasOptionsMenu = true;//set this to true if the fragment has menu options (delete/search)
                return rootview;
            }
            catch { return base.OnCreateView(inflater, container, savedInstanceState); }
        }

        private void BtnSalir_Click(object sender, EventArgs e)
        {
            //salir wificonfigurador
            VincAssistant1 Fg = new VincAssistant1();
            FragmentTransaction FT = Activity.SupportFragmentManager.BeginTransaction();
            FT.Replace(Resource.Id.fragment_container, Fg);
            // AddToBackStack(null) adds an unnamed entry, so a pop by name cannot target it.
            FT.AddToBackStack(null);
            FT.Commit();
        }
        private void BtnConnectWindow_Click(object sender, EventArgs e)
        {
            //buscar wifi porfolio
            WifiConfigurador1ServiceWindow Serv = new WifiConfigurador1ServiceWindow(Activity, this);
            try
            {
                // ThreadPoolExecutor lets the task run alongside other AsyncTasks instead of
                // waiting on the default serial executor. If that call throws, Execute is tried
                // with the same instance.
                Serv.ExecuteOnExecutor(AsyncTask.ThreadPoolExecutor);
            }
            catch
            {
                Serv.Execute();
            }
            //--------------
        }
        private void BtnNext_Click(object sender, EventArgs e)
        {
            //is Connected
            try
            {
                // Connected is set before the database check, so it stays true even when no Wi-Fi
                // exists for the home and only the toast is shown.
                clsConfigurador.Connected = true;

                //Obtener datos de la base de datos.
                if (!WifiDatabase.GetDatabase().ExisteByHome(Environment.Home))
                {
                    Toast.MakeText(Activity, "Debe Añadir una Wifi a la que Asociarse desde AJUSTES>>WIFI.", ToastLength.Long).Show();
                }
                else
                {
                    // Environment is the alias for Core.Environment.clsEnvironment. The PSK and
                    // SSID are stored before addConnected and before WifiConfigurador5 passes them
                    // to LinkerUnion.startUnion.
                    clsConfigurador.setPsk(WifiDatabase.GetDatabase().getPskByHome(Environment.Home));
                    clsConfigurador.setSsid(WifiDatabase.GetDatabase().getSsidByHome(Environment.Home));

                    //add
                    clsConfigurador.addConnected();

                    WifiConfigurador5 Fg = new WifiConfigurador5();
                    FragmentTransaction FT = Activity.SupportFragmentManager.BeginTransaction();
                    FT.Replace(Resource.Id.fragment_container, Fg);
                    FT.AddToBackStack(null);
                    FT.Commit();
                }
            }
            catch { Toast.MakeText(Activity, "No se ha Podido realizar la Acción", ToastLength.Long).Show(); }
        }

        private void init(View view)
        {
            // Runs each time the view is created, before any button can start a search.
            clsConfigurador.clear(Activity);

            btnConnectWindow = view.FindViewById<AppCompatImageButton>(Resource.Id.btnConnectWindow);
            btnConnectWindow.Click += BtnConnectWindow_Click;

            txtConnectWindow = view.FindViewById<TextView>(Resource.Id.txtConnectWindow);

            btnNext = view.FindViewById<AppCompatImageButton>(Resource.Id.btnNext);
            btnSalir = view.FindViewById<AppCompatImageButton>(Resource.Id.btnSalir);
            // Next starts disabled just below, and only Connect_Do enables it after a successful
            // check.
            btnNext.Click += BtnNext_Click;
            btnSalir.Click += BtnSalir_Click;

            //enable n0
            btnNext.Enabled = false;
        }
    }
}
