/*
 * Runs the join step of the configurator. The Union button calls LinkerUnion.startUnion with the
 * window, SSID and PSK held in the static clsConfigurador and reports the outcome in a toast. The
 * other button returns to WifiConfigurador1Window. WifiConfigurador5Service wraps the same
 * startUnion call in an AsyncTask and writes progress and outcome into the fragment's Message text
 * view.
 */
using Android.App;
using Android.OS;
using Android.Views;
using AndroidX.AppCompat.App;
using AndroidX.AppCompat.Widget;
using AndroidX.Fragment.App;
using Bralalia.Linkers.Ajustes;
using Bralalia.Principal.Utils;
using Java.Lang;
using Modelo.Device;
using System;
using Android.Widget;
using Timer = System.Timers.Timer;
using FragmentTransaction = AndroidX.Fragment.App.FragmentTransaction;

namespace Bralalia.Ajustes.Configurador
{
    public class WifiConfigurador5 : AndroidX.Fragment.App.Fragment
    {
        private View rootview;
        AppCompatImageButton btnUnion;
        AppCompatImageButton btnOtherWindow;
        public TextView Message;
        private Activity activity;

        public WifiConfigurador5() { }
        public WifiConfigurador5(Activity activity)
        {
            this.activity = activity;
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            try
            {
                rootview = inflater.Inflate(Resource.Layout.wificonfigurador5, container, false);
                Init(rootview);
                Activity.Title = GetString(Resource.String.WifiConfigurador_main_fragmentTitle);
                HasOptionsMenu = true;//set this to true if the fragment has menu options (delete/search)
                return rootview;
            }
            catch { return null; }
        }

        private void BtnUnion_Click(object sender, EventArgs e)
        {
            // Runs startUnion on the UI thread and reports the result only with a Toast. The toast
            // names AddedWindow, while the request is sent to ConnectedWindow.
            if (LinkerUnion.startUnion(clsConfigurador.ConnectedWindow, clsConfigurador.Ssid, clsConfigurador.Psk))
            {
                // A null AddedWindow yields the message without a name rather than an exception.
                Toast.MakeText(Activity, "Se ha enviado una Petición de Unión a  " + System.Convert.ToString(clsConfigurador.AddedWindow), ToastLength.Long).Show();
            }
            else { Toast.MakeText(Activity, "Error en Petición de Unión a  " + System.Convert.ToString(clsConfigurador.AddedWindow), ToastLength.Long).Show(); }
        }
        private void BtnOtherWindow_Click(object sender, EventArgs e)
        {
            //otro dispositivo
            WifiConfigurador1Window Fg = new WifiConfigurador1Window();
            FragmentTransaction FT = Activity.SupportFragmentManager.BeginTransaction();
            FT.Replace(Resource.Id.fragment_container, Fg);
            FT.AddToBackStack(null);
            FT.Commit();
        }
        private void Init(View view)
        {
            // add message
            Message = view.FindViewById<TextView>(Resource.Id.txtprogressbar);

            btnUnion = view.FindViewById<AppCompatImageButton>(Resource.Id.btnUnion);
            btnUnion.Click += BtnUnion_Click;
            btnOtherWindow = view.FindViewById<AppCompatImageButton>(Resource.Id.btnOtherWindow);
            btnOtherWindow.Click += BtnOtherWindow_Click;
        }
    }
    /// <summary>
    /// join_Do and its catch both write to Fragment.Message, so the service must be built with one
    /// of the constructors that set Fragment.
    /// </summary>
    public class WifiConfigurador5Service : AsyncTask
    {
        public Activity _context;
        public WifiConfigurador5 Fragment;
        public object sender;

        public WifiConfigurador5Service(Activity context)
        {
            this._context = context;
        }
        public WifiConfigurador5Service(Activity context, WifiConfigurador5 Fragment)
        {
            this._context = context;
            this.Fragment = Fragment;
        }
        public WifiConfigurador5Service(Activity context, WifiConfigurador5 Fragment, object sender)
        {
            this._context = context;
            this.Fragment = Fragment;
            this.sender = sender;
        }

        protected override void OnPreExecute()
        {
            base.OnPreExecute();
        }

        /// <summary>
        /// Runs on a worker thread, so here startUnion does not block the UI, unlike in
        /// BtnUnion_Click.
        /// </summary>
        protected override Java.Lang.Object DoInBackground(params Java.Lang.Object[] @params)
        {
            join_Do();
            return true;
        }

        /// <summary>
        /// join_Do calls Cancel on every path, so OnCancelled is the method that normally runs and
        /// disposes the task.
        /// </summary>
        protected override void OnPostExecute(Java.Lang.Object result)
        {
            base.OnPostExecute(result);
            Dispose();
        }

        protected override void OnCancelled()
        {
            base.OnCancelled();
            Dispose();
        }

        public bool join_Do()
        {
            try
            {
                //---------------------------
                // add message Message Linker
                _context.RunOnUiThread(() =>
                {
                    // The highlight colour is Gray while the request is in flight and is set to
                    // Black once the outcome is known.
                    Fragment.Message.SetHighlightColor(Android.Graphics.Color.Gray);
                    Fragment.Message.Text = "Enviando Petición de Unión >>>>>>";
                });

                if (LinkerUnion.startUnion(clsConfigurador.ConnectedWindow, clsConfigurador.Ssid, clsConfigurador.Psk))
                {
                    // Built on the worker thread and captured by the action posted to the UI
                    // thread.
                    string Message = "Se ha enviado una Petición de Unión a  " + System.Convert.ToString(clsConfigurador.AddedWindow);

                    // add message Message Linker
                    _context.RunOnUiThread(() =>
                    {
                        Fragment.Message.SetHighlightColor(Android.Graphics.Color.Black);
                        Fragment.Message.Text = Message;
                    });
                }
                else///--------------------------- FIN FEEDBACK
                {
                    // add message Message Linker
                    _context.RunOnUiThread(() =>
                    {
                        Fragment.Message.SetHighlightColor(Android.Graphics.Color.Black);
                        // The failure text names the SSID, while the success text names AddedWindow.
                        Fragment.Message.Text = "No se ha Enviado la Petición de Unión a " + System.Convert.ToString(clsConfigurador.Ssid);

                    });
                }
                // Cancel(true) sends completion to OnCancelled instead of OnPostExecute.
                Cancel(true);
                return true;
            }
            catch
            {
                // The catch only shows the failure text and cancels the task, and the exception
                // itself is discarded.
                _context.RunOnUiThread(() =>
                {
                    Fragment.Message.SetHighlightColor(Android.Graphics.Color.Black);
                    Fragment.Message.Text = "No se ha Enviado la Petición de Unión a " + System.Convert.ToString(clsConfigurador.Ssid);
                });
                Cancel(true);
                return false;
            }
        }
    }
}
