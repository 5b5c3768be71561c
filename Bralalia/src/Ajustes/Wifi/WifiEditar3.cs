/*
 * Implements the Wi‑Fi password step of a multi-screen setup flow. A fragment collects the
 * password twice. A background task checks that the two entries match and enables the finish
 * button, and finishing stores the home network's SSID, BSSID and password in a local Wi‑Fi table
 * before moving to the next screen. The static clsEditWifi holds the chosen SSID, BSSID, password
 * and scan results for the screens to share, and it can scan for networks or add and connect to a
 * WPA‑PSK network. Another background task rescans for the previous screen's spinner, or offers
 * location settings when the scan comes back empty. BtnFinish_Click reads clsEditWifi.Ssid and
 * Bssid, so they must already be set, for example through setSsid.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Locations;
using Android.Net;
using Android.Net.Wifi;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.Widget;
using Core.Errors;
using Bralalia.Ajustes.Configurador;
using Bralalia.Comunicaciones;
using Bralalia.Principal.Utils;

namespace Bralalia.Ajustes.Wifi
{
    /// <summary>
    /// AsyncTask that shows a loading dialog, rescans networks on a worker thread, then either
    /// fills the WifiEditar2 spinner or asks the user to open location settings. The task disposes
    /// itself after it finishes or is cancelled.
    /// </summary>
    public class WifiEditar2Service: AsyncTask
    {
        /// <summary>
        /// Used both to build dialogs and to run UI updates through RunOnUiThread, because Scan_Do
        /// runs off the UI thread.
        /// </summary>
        public Activity _context;
        public DialogManager Dm;
        public Dialog DialogProgressBar;
        /// <summary>
        /// Assigned only in the fallback branch of OnPreExecute and stays null otherwise.
        /// </summary>
        public ProgressDialog _progressDialog = null;
        /// <summary>
        /// Scan_Do reads Fragment.Activity and Fragment.spinScan. With the one-argument constructor
        /// this is null, so Scan_Do throws inside its try and returns false.
        /// </summary>
        public WifiEditar2 Fragment;
        public object sender;
        public clsScanWifi ScanWifi;



        public WifiEditar2Service(Activity context)
        {
            this._context = context;
      
        }

        public WifiEditar2Service(Activity context, WifiEditar2 Fragment)
        {
            this._context = context;
            this.Fragment = Fragment;
          
        }

        public WifiEditar2Service(Activity context, WifiEditar2 Fragment, object sender)
        {
            this._context = context;
            this.Fragment = Fragment;
            this.sender = sender;
        }

    
        // Cosas que va a realizar, en este caso animación de progreso.
        protected override void OnPreExecute()
        {
            base.OnPreExecute();

            // The first attempt builds the orange loading layout through DialogManager. If any
            // step throws, a ProgressDialog with the plain loading layout is configured instead
            // and made cancelable.
            try
            {
                Dm = new DialogManager(this._context);
                DialogProgressBar = Dm.CreateDialogProgressBar(Resource.Layout.loadingorange_splash, false);
                Dm.SetDialogProgressBar(true, DialogProgressBar);
            }
            catch (Exception ex)
            {
                _progressDialog = new ProgressDialog(_context);
                _progressDialog.Window.SetBackgroundDrawable(_context.Resources.GetDrawable(Resource.Drawable.bg));
                _progressDialog.SetContentView(Resource.Layout.loading_splash);
                _progressDialog.SetCancelable(true);
                
            }

        }


        // El cuerpo de la tarea propiamente dicho
        protected override Java.Lang.Object DoInBackground(params Java.Lang.Object[] @params)
        {
            // The boolean from Scan_Do is discarded and true is always returned, so OnPostExecute
            // runs the same way whether or not the scan succeeded.
            Scan_Do();


            return true;
        }


         

        // Lo que va a realizar al terminar la tarea.
        protected override void OnPostExecute(Java.Lang.Object result)
        {
            base.OnPostExecute(result);
         
            cancelProgress();

            // Disposes this task's own Java peer, so the instance must not be used after it
            // completes.
            this.Dispose();
        }


        //  Se llama cuando se cancela la tarea
        protected override void OnCancelled()
        {
            base.OnCancelled();


            cancelProgress();

            this.Dispose();
        }

        /// <summary>
        /// If OnPreExecute took the fallback path, Dm or DialogProgressBar may not be usable here.
        /// The exception is swallowed and false is returned, and _progressDialog is not handled in
        /// this method.
        /// </summary>
        private bool cancelProgress()
        {

            try
            {
                Dm.SetDialogProgressBar(false, DialogProgressBar);
                DialogProgressBar.Dispose();

                return true;
            }
            catch (Exception ex)
            {
                return false;
            }
        }

        public Boolean Scan_Do()
        {
            try
            {
                // getWifis clears these same collections again before it fills them, so the
                // results end up in the static clsEditWifi.Escaneados and Bssids.
                clsEditWifi.clearEscaneados();
                clsEditWifi.clearBssids();

                clsEditWifi.getWifis(this.Fragment.Activity);
                

                // An empty scan list is what leads to the dialog whose message is the
                // enable-location string.
                if (clsEditWifi.Escaneados.Count != 0)
                {
                    _context.RunOnUiThread(() =>
                    {


                        // A new adapter is built over the shared Escaneados list on every scan, so
                        // the spinner shows exactly the latest results.
                        this.Fragment.spinScan.Adapter = new ArrayAdapter<string>(this.Fragment.Activity, Resource.Layout.spinner_layout, clsEditWifi.Escaneados);
                        ((BaseAdapter)this.Fragment.spinScan.Adapter).NotifyDataSetChanged();


                    });

                }
                else
                {

                    _context.RunOnUiThread(() =>
                    {
                        string sTitle = _context.GetString(Resource.String.remove_dialog_title);
                        string sMessage = _context.GetString(Resource.String.enablelocation_dialog_msg);

                        AlertDialog.Builder builder1 = new AlertDialog.Builder(_context);


                        builder1.SetTitle(sTitle);
                        builder1.SetMessage(sMessage);
                        builder1.SetCancelable(true);

                        // "Configurar" opens the system location settings through
                        // CallLocationSettings, and "Cancelar" shows the error toast through
                        // CancelOp. Both are wired before Create so the built dialog carries them.
                        builder1.SetPositiveButton("Configurar",
                            (senderAlert, args) =>
                            {

                                CallLocationSettings();


                            });

                        builder1.SetNegativeButton("Cancelar",
                            (senderAlert, args) =>
                            {

                                CancelOp();

                            });
                        



                        Dialog dialog = builder1.Create();
                        dialog.Show();

                    });


                }



                // Returns true whether or not networks were found. It returns false only when an
                // exception escapes, for example when Fragment is null.
                return true;

            }
            catch (Exception ex)
            {

                return false;
            }

        }

        /// <summary>
        /// Shows a long toast with the message that clsErrorCode gives for code 759. It returns
        /// false only if building or showing the toast throws.
        /// </summary>
        private bool CancelOp()
        {

            try
            {
                Android.Widget.Toast.MakeText(_context, clsErrorCode.getErrorMessage(759), ToastLength.Long).Show();


                return true;

            }
            catch (Exception ex)
            {

                return false;
            }

        }

        /// <summary>
        /// Opens location settings only when the GPS provider is disabled. If GPS is already on,
        /// nothing is shown and the method still returns true.
        /// </summary>
        public Boolean CallLocationSettings()
        {
            try
            {
                LocationManager locationManager = (LocationManager)Android.App.Application.Context.GetSystemService(Context.LocationService);
                if (!locationManager.IsProviderEnabled(LocationManager.GpsProvider))
                {
                    Intent intent = new Intent(Android.Provider.Settings.ActionLocationSourceSettings);
                    // NewTask is needed because the activity is started from the application
                    // context, not from an Activity.
                    intent.AddFlags(ActivityFlags.NewTask);
                    intent.AddFlags(ActivityFlags.MultipleTask);
                    Android.App.Application.Context.StartActivity(intent);
                }



                return true;

            }
            catch (Exception ex)
            {

                return false;
            }

        }


    }


    /// <summary>
    /// Fragment for entering the network password twice. The check button runs WifiEditar3Service
    /// to validate the entries. The finish button stays disabled until a passing check, and the
    /// previous button goes back to WifiEditar2.
    /// </summary>
    public class WifiEditar3 : AndroidX.Fragment.App.Fragment
    {
        View rootview;
     
        AppCompatImageButton btnCheck;
        AppCompatImageButton btnPrevious;
        public AppCompatImageButton btnFinish;
        public AppCompatImageButton btnEye;   
        public AppCompatImageButton btnEyeRep;



        /// <summary>
        /// Current visibility of each password field. Both start hidden in Init, and togglePassword
        /// returns the new value for the caller to store.
        /// </summary>
        bool passVisible;
        bool passVisibleRep;

        /// <summary>
        /// Read from the "ScanState" argument in Init and sent back unchanged to WifiEditar2 on
        /// Previous.
        /// </summary>
        int ScanState;
        public EditText Psk;
        public EditText PskRep;
        public RelativeLayout lyIsConnected;
        public AppCompatImageView imgMessage;
        public TextView txtMessage;


        Android.App.Activity activity;
        /// <summary>
        /// Chooses the screen Finish goes to: 0 leads to WifisFragmentEditar, and any other value
        /// leads to WifiConfigurador5. GetInt yields 0 when the "trigger" key is absent.
        /// </summary>
        public int trigger;

        AndroidX.Fragment.App.Fragment fragment_siguiente;

        public WifiEditar3(Android.App.Activity activity)
        {
            this.activity = activity;
        }

        /// <summary>
        /// The Android fragment framework recreates fragments through a public parameterless
        /// constructor, so this one is needed.
        /// </summary>
        public WifiEditar3()
        {
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {

            rootview = inflater.Inflate(Resource.Layout.fragment_wifieditar3, container, false);

            // Init must run before anything else reads the view fields, because it is what assigns
            // them.
            Init(rootview);


            Activity.Title = GetString(Resource.String.win8_nets);

            HasOptionsMenu = true;


            if (this.Arguments != null)
            {
                trigger = Arguments.GetInt("trigger");
            }

            return rootview;
        }



        public override void OnDestroy()
        {
            try
            {
                // Calls this class's own Dispose after the base teardown to unhook the click
                // handlers and release the view wrappers. Any exception is ignored.
                base.OnDestroy();
                this.Dispose();
            }
            catch (Exception ex)
            {

            }

        }



        
         

        void BtnEye_Click(object sender, EventArgs e)
        {
            try
            {

                passVisible = togglePassword(Psk, passVisible);

            }
            catch (Exception ex)
            {
            }
        }

        
        void BtnEyeRep_Click(object sender, EventArgs e)
        {
            try
            {

                passVisibleRep = togglePassword(PskRep, passVisibleRep);

            }
            catch (Exception ex)
            {
                // If toggling the repeat field throws, the click toggles the first password field
                // instead.
                BtnEye_Click(sender, e);
            }
        }


        


        void BtnFinish_Click(object sender, EventArgs e)
        {
            Boolean Okey = false;

            // setPsk rejects only null or empty text. Length and match with the repeated entry are
            // checked again here, since the text may change after a successful check.
            if (Psk.Text.Length >= 7 && Psk.Text.Equals(PskRep.Text) && clsEditWifi.setPsk(Psk.Text.ToString()))
            {
        

                // Only reached after the password passes validation and is stored in
                // clsEditWifi.Psk. Ssid and Bssid are trimmed outside any try, so a null in either
                // throws from the click handler.
                Modelo.Wifi.WifiTable objWifi = new Modelo.Wifi.WifiTable();
                objWifi.Id_Home = Core.Environment.clsEnvironment.Home;
                objWifi.Name = "Home";
                objWifi.SSID = clsEditWifi.Ssid.Trim();
                objWifi.BSSID = clsEditWifi.Bssid.Trim();
                objWifi.Pass = clsEditWifi.Psk.Trim();

                // Okey is true only when the insert succeeds. Otherwise the toast for error code
                // 760 is shown and the screen stays put.
                Okey = Modelo.Wifi.WifiDatabase.GetDatabase().Insertar(objWifi);
            }

            if (Okey)
            {

                // Refreshes the drawer's network status icons. The host activity must be a
                // DrawerActivityPrincipal, or the cast throws.
                this.UpdateNetworkToolbarItems();

                if (trigger == 0)
                {
                    this.fragment_siguiente = new WifisFragmentEditar();

                }
                else
                {
                    this.fragment_siguiente = new WifiConfigurador5();
                }

                // The transaction is begun here but committed after the pop. The pop removes the
                // back-stack entries up to and including the one named "Wifi", so the edit screens
                // leave the stack before the next screen is added as an unnamed entry.
                AndroidX.Fragment.App.FragmentTransaction transaction = Activity.SupportFragmentManager.BeginTransaction();
                transaction.Replace(Resource.Id.content_frame, this.fragment_siguiente);
                Activity.SupportFragmentManager.PopBackStack("Wifi", Convert.ToInt32(PopBackStackFlags.Inclusive));
                transaction.AddToBackStack(null);
                transaction.Commit();

            }
            else
            {
                Android.Widget.Toast.MakeText(Activity, clsErrorCode.getErrorMessage(760), ToastLength.Long).Show();
            }


            
           
            }
            
            

        /// <summary>
        /// Pushes a new WifiEditar2 with trigger forced to 0 and the current ScanState, adding it
        /// to the back stack rather than popping this screen.
        /// </summary>
        void BtnPrevious_Click(object sender, EventArgs e)
        {

            // Agrego la seleccion del wifi
            WifiEditar2 pantallaanterior = new WifiEditar2();
            Bundle bundle = new Bundle();
            bundle.PutInt("trigger", 0);
            bundle.PutInt("ScanState", ScanState);
            pantallaanterior.Arguments = bundle;



            AndroidX.Fragment.App.FragmentTransaction transaction = Activity.SupportFragmentManager.BeginTransaction();
            transaction.Replace(Resource.Id.content_frame, pantallaanterior);
            transaction.AddToBackStack(null);
            transaction.Commit();

        }
        void BtnCheck_Click(object sender, EventArgs e)
        {
                                          
            // A new task is created on every click because an AsyncTask instance can run only
            // once.
            WifiEditar3Service WifiEditar3 = new WifiEditar3Service(this.Activity,this);

            try
            {

                // The thread-pool executor runs the check at once instead of queueing it behind
                // other AsyncTasks. Plain Execute is used only if this call throws.
                WifiEditar3.ExecuteOnExecutor(AsyncTask.ThreadPoolExecutor, new Java.Lang.Object[] { });


            }
            catch (Exception ex)
            {
                WifiEditar3.Execute(new Java.Lang.Object[] { });
            }
        }


        /// <summary>
        /// Binds the views and wires the click handlers. Finish starts disabled and the status row
        /// invisible until a check result arrives, and ScanState defaults to 0 when there are no
        /// arguments.
        /// </summary>
        void Init(View view)
        {

             

            Psk = view.FindViewById<EditText>(Resource.Id.etPsk);         
            passVisible = false;
            btnEye = view.FindViewById<AppCompatImageButton>(Resource.Id.btnEye);
            btnEye.Click += BtnEye_Click;

            
            PskRep = view.FindViewById<EditText>(Resource.Id.etPskRep);
            passVisibleRep = false;
            btnEyeRep = view.FindViewById<AppCompatImageButton>(Resource.Id.btnEyeRep);
            btnEyeRep.Click += BtnEyeRep_Click;

           


            btnCheck = view.FindViewById<AppCompatImageButton>(Resource.Id.btnCheck);
            btnCheck.Click += BtnCheck_Click;

            btnPrevious = view.FindViewById<AppCompatImageButton>(Resource.Id.btnPrevious);
            btnPrevious.Click += BtnPrevious_Click;

            btnFinish = view.FindViewById<AppCompatImageButton>(Resource.Id.btnFinish);
            btnFinish.Click += BtnFinish_Click;
            btnFinish.Enabled = false;


            lyIsConnected = view.FindViewById<RelativeLayout>(Resource.Id.lyIsConnected);
            lyIsConnected.Visibility = ViewStates.Invisible;

            imgMessage = view.FindViewById<AppCompatImageView>(Resource.Id.imgMessage);
            txtMessage = view.FindViewById<TextView>(Resource.Id.txtMessage);


            if (this.Arguments != null)
            {
                ScanState = Arguments.GetInt("ScanState");
            }
            else
            {
                ScanState = 0;
            }

        }



        /// <summary>
        /// The passVisible parameter shadows the field of the same name. A true value switches the
        /// field to masked input, a false value to visible input, and the inverted value is
        /// returned for the caller to store.
        /// </summary>
        Boolean togglePassword(EditText TextField, Boolean passVisible)
        {            
            if (passVisible) {
                //Esconder
                TextField.InputType = Android.Text.InputTypes.TextVariationPassword | Android.Text.InputTypes.ClassText;
                }
                else{
                    //Mostrar
                    TextField.InputType = Android.Text.InputTypes.TextVariationVisiblePassword | Android.Text.InputTypes.ClassText;
                }


            // Keeps the cursor at the end of the text after the input type changes.
            TextField.SetSelection(TextField.Text.Length);
                passVisible = !passVisible;

                return passVisible;
        }



        /// <summary>
        /// The status dictionary must contain "InternetStatus" and "LocalStatus"; a missing key
        /// makes the indexer throw.
        /// </summary>
        void UpdateNetworkToolbarItems()
        {
            IDictionary<String, Boolean> networkStatus =
                ComunicacionesClase.GetNetworkAppStatus();

            DrawerActivityPrincipal mainActivity = (DrawerActivityPrincipal)this.Activity;

            mainActivity.ToggleInternetStatusItem(networkStatus["InternetStatus"]);
            mainActivity.ToggleLocalStatusItem(networkStatus["LocalStatus"]);
        }



        /// <summary>
        /// Releases the view references in three separately guarded stages: unhooking handlers,
        /// disposing the Java wrappers, and nulling the fields. A failure partway through a stage
        /// skips the rest of that stage but not the later stages, and a forced garbage collection
        /// runs at the end.
        /// </summary>
        public void Dispose()
        {

            try
            {
                try
                {
                    btnEye.Click -= BtnEye_Click;                           
                    btnCheck.Click -= BtnCheck_Click;
                    btnPrevious.Click -= BtnPrevious_Click;
                    btnFinish.Click -= BtnFinish_Click;
                }
                catch (Exception ex)
                {

                }


                try
                {
                    btnCheck.Dispose();
                    btnPrevious.Dispose();
                    btnFinish.Dispose();
                    btnEye.Dispose();
                    Psk.Dispose();
                    lyIsConnected.Dispose();
                    imgMessage.Dispose();
                    txtMessage.Dispose();
                }
                catch (Exception ex)
                {

                }



                try
                {
                    btnCheck = null;
                    btnPrevious = null;
                    btnFinish = null;
                    btnEye = null;
                    Psk = null;
                    lyIsConnected = null;
                    imgMessage = null;
                    txtMessage = null;
                }
                catch (Exception ex)
                {

                }


                System.GC.Collect();
            }
            catch (Exception ex)
            {

            }


        }




    }


    /// <summary>
    /// Validates the two password entries on a worker thread and shows the result in the fragment's
    /// status row. Its lifecycle matches WifiEditar2Service except that the loading layout is the
    /// green one.
    /// </summary>
    public class WifiEditar3Service : AsyncTask
    {
        public Activity _context;
        public DialogManager Dm;
        public Dialog DialogProgressBar;
        public ProgressDialog _progressDialog = null;
        /// <summary>
        /// Must be set through the second or third constructor, because checkData_Do reads the
        /// fragment's fields.
        /// </summary>
        public WifiEditar3 Fragment;
        public object sender;
        public clsScanWifi ScanWifi;




        public WifiEditar3Service(Activity context)
        {
            this._context = context;

        }

        public WifiEditar3Service(Activity context, WifiEditar3 Fragment)
        {
            this._context = context;
            this.Fragment = Fragment;

        }

        public WifiEditar3Service(Activity context, WifiEditar3 Fragment, object sender)
        {
            this._context = context;
            this.Fragment = Fragment;
            this.sender = sender;
        }


        // Cosas que va a realizar, en este caso animación de progreso.
        protected override void OnPreExecute()
        {
            base.OnPreExecute();

            try
            {
                Dm = new DialogManager(this._context);
                DialogProgressBar = Dm.CreateDialogProgressBar(Resource.Layout.loadinggreen_splash, false);
                Dm.SetDialogProgressBar(true, DialogProgressBar);
            }
            catch (Exception ex)
            {
                _progressDialog = new ProgressDialog(_context);
                _progressDialog.Window.SetBackgroundDrawable(_context.Resources.GetDrawable(Resource.Drawable.bg));
                _progressDialog.SetContentView(Resource.Layout.loading_splash);
                _progressDialog.SetCancelable(true);
            }

        }


        // El cuerpo de la tarea propiamente dicho
        protected override Java.Lang.Object DoInBackground(params Java.Lang.Object[] @params)
        {
            // The result is discarded. Completion goes through OnCancelled, because checkData_Do
            // always cancels the task.
            checkData_Do();


            return true;
        }





        // Lo que va a realizar al terminar la tarea.
        protected override void OnPostExecute(Java.Lang.Object result)
        {
            base.OnPostExecute(result);

            cancelProgress();

            this.Dispose();
        }


        //  Se llama cuando se cancela la tarea
        protected override void OnCancelled()
        {
            base.OnCancelled();


            cancelProgress();

            this.Dispose();
        }

        /// <summary>
        /// Same behaviour as the other service: exceptions, including those from a fallback
        /// OnPreExecute, are swallowed and false is returned.
        /// </summary>
        private bool cancelProgress()
        {

            try
            {
                Dm.SetDialogProgressBar(false, DialogProgressBar);
                DialogProgressBar.Dispose();

                return true;
            }
            catch (Exception ex)
            {
                return false;
            }
        }

        /// <summary>
        /// The entries are valid when the password has at least 7 characters and equals the repeat
        /// exactly, case included. For example, "abc1234" entered twice is valid and enables
        /// Finish, while "abc123" (6 characters) or a mismatched repeat disables it.
        /// </summary>
        public Boolean checkData_Do()
        {
            try
            {
                if (Fragment.Psk.Text.Length >= 7 && Fragment.Psk.Text.Equals(Fragment.PskRep.Text))
                {
                    this._context.RunOnUiThread(() =>
                    {
                        Fragment.lyIsConnected.Visibility = ViewStates.Visible;

                        //Image
                        Fragment.imgMessage.SetImageResource(Resource.Drawable.ic_done_white_24dp);

                        //Text
                        Fragment.txtMessage.Text = "Wifi Valida.";

                        //Button
                        Fragment.btnFinish.Enabled = true;

                    });

                }
                else
                {
                    this._context.RunOnUiThread(() =>
                    {
                        Fragment.lyIsConnected.Visibility = ViewStates.Visible;

                        //Image
                        Fragment.imgMessage.SetImageResource(Resource.Drawable.ic_clear_white_24dp);

                        //Text
                        Fragment.txtMessage.Text = "Contraseñas Vacías o No Coinciden.";

                        Fragment.btnFinish.Enabled = false;


                    });

                }


                // Cancelling here makes AsyncTask call OnCancelled instead of OnPostExecute, so
                // the dialog is closed there. The UI actions already posted still run.
                base.Cancel(true);

                return true;

            }
            catch (Exception ex)
            {
                base.Cancel(true);
                return false;
            }


        }


    }


    /// <summary>
    /// Static state shared between the Wi‑Fi screens: the chosen SSID, BSSID and password, the last
    /// scan results, and a WifiManager taken from the application context when the type
    /// initializes. The values last for the whole process until they are overwritten.
    /// </summary>
    public static class clsEditWifi
    {

        public static string Ssid;
        public static string Psk;
        public static List<String> Escaneados = new List<string>();
        public static Dictionary<String, String> Bssids = new Dictionary<String, String>();
        public static WifiManager Manager = (WifiManager)Android.App.Application.Context.GetSystemService("wifi");
        public static String Bssid;
        public static bool Dual;

        public static Activity ctx;

        public static clsScanWifi ScanWifi;

        /// <summary>
        /// Replaced wholesale by getWifis with the dictionary that clsScanWifi returns.
        /// </summary>
        public static Dictionary<String, int> Frequencys = new Dictionary<string, int>();

        /// <summary>
        /// The clear helpers return false only if Clear throws.
        /// </summary>
        public static Boolean clearEscaneados()
        {
            try
            {
                Escaneados.Clear();
                return true;
            }
            catch (Exception ex)
            {

                return false;
            }
        }

        public static Boolean clearBssids()
        {
            try
            {
                Bssids.Clear();
                return true;
            }
            catch (Exception ex)
            {

                return false;
            }
        }

        public static Boolean clearFrequencys()
        {
            try
            {
                Frequencys.Clear();
                return true;
            }
            catch (Exception ex)
            {

                return false;
            }
        }

        public static Boolean addEscaneados(string Wifi)
        {
            try
            {
                Escaneados.Add(Wifi);
                return true;
            }
            catch (Exception ex)
            {

                return false;
            }
        }


        /// <summary>
        /// Both values must be non-empty. Otherwise the previous Ssid and Bssid stay as they were
        /// and false is returned.
        /// </summary>
        public static Boolean setSsid(string ssid, string bssid)
        {
            try
            {
                if (!string.IsNullOrEmpty(ssid) && !string.IsNullOrEmpty(bssid))
                {
                    Bssid = bssid;
                    Ssid = ssid;

                    return true;
                }
                else
                {
                    return false;
                }

            }
            catch (Exception ex)
            {
                return false;
            }
        }

        /// <summary>
        /// An empty or null password leaves the previous Psk unchanged and returns false.
        /// </summary>
        public static Boolean setPsk(string psk)
        {
            try
            {
                if (!string.IsNullOrEmpty(psk))
                {
                    Psk = psk;

                    return true;
                }
                else
                {
                    return false;
                }

            }
            catch (Exception ex)
            {
                return false;
            }
        }


        /// <summary>
        /// Returns one more than the highest configured priority, or 1 when there are no networks
        /// or every priority is 0 or below. For example, priorities 3, 7 and 5 give 8. It returns
        /// -1 if reading the configured networks throws.
        /// </summary>
        static int setMaxPriority()
        {
            try
            {

                int existingPriority = 0;
                int actualMaxPriority = 0;

                foreach (WifiConfiguration existingConfig in Manager.ConfiguredNetworks)
                {
                    existingPriority = existingConfig.Priority;
                    if (existingPriority > actualMaxPriority)
                    {
                        actualMaxPriority = existingPriority;
                    }
                }

                actualMaxPriority++;

                return actualMaxPriority;
            }
            catch (Exception ex)
            {

                return -1;
            }
        }



        //Configura y conecta al Wifi
        static public bool checkWifi(string psk, Activity ctx)
        {
            try
            {


                // On API 23 and later, asks for the change-Wi‑Fi-state permission with request
                // code 88 when it is not granted. The request is asynchronous, so the method goes
                // on without waiting for the answer.
                if ((int)global::Android.OS.Build.VERSION.SdkInt >= 23)
                {
                    if (ctx.ApplicationContext.CheckSelfPermission(Android.Manifest.Permission.ChangeWifiState) != global::Android.Content.PM.Permission.Granted)
                    {
                        global::AndroidX.Core.App.ActivityCompat.RequestPermissions(ctx, new string[]{
                                                                        Android.Manifest.Permission.ChangeWifiState}, 88);
                    }
                }

                //Active wifi
                if (!Manager.IsWifiEnabled)
                {
                    Manager.SetWifiEnabled(true);
                }

                int existingPriority = 0;
                int actualMaxPriority = 0;

                // Priority trace: whenever the running maximum is 0 it takes the next entry's
                // value, and after that only larger values replace it. The new priority is the
                // maximum plus one. For priorities 0, 4, 2, 9 the maximum goes 0, 4, 4, 9, so the
                // result is 10. With no configured networks, existingPriority stays 0.
                WifiManager wifiMgr = (WifiManager)ctx.GetSystemService("wifi");

                foreach (WifiConfiguration existingConfig in wifiMgr.ConfiguredNetworks)
                {
                    if (actualMaxPriority == 0)
                    {
                        actualMaxPriority = existingConfig.Priority;
                        existingPriority = actualMaxPriority + 1;
                    }
                    else
                    {
                        if (existingConfig.Priority > actualMaxPriority)
                        {
                            actualMaxPriority = existingConfig.Priority;
                            existingPriority = actualMaxPriority + 1;
                        }
                    }
                }



                //Crea la Configuracion para el AP
                WifiConfiguration configuration = new WifiConfiguration();
                configuration.Priority = existingPriority;
                // SSID and passphrase are wrapped in double quotes, which WifiConfiguration
                // expects for plain-text values.
                configuration.Ssid = string.Format("\"{0}\"", Ssid);               //Nombre del Wifi
                configuration.Bssid = Bssid;               //MAC del Wifi
                configuration.StatusField = WifiStatus.Enabled;
                // The network is configured for WPA‑PSK key management only.
                configuration.AllowedKeyManagement.Set((int)KeyManagementType.WpaPsk);   //Protocolos del Wifi
                configuration.PreSharedKey = string.Format("\"{0}\"", psk);           //Contraseña del Wifi

                //Adiciona el wifi a la configuracion
                int configId = Manager.AddNetwork(configuration);

                // AddNetwork returns -1 when the configuration is rejected.
                if (configId == -1)
                {
                    //No se adiciona a la configuración
                    return false;
                }


                // The current network is dropped first. Passing true to EnableNetwork then
                // disables other networks so the device tries this one.
                Manager.Disconnect();


                if (!Manager.EnableNetwork(configId, true))
                {
                    return false;
                }

                //Se conecta


                //Capturamos el tiempo la respuesta de la conexion.

                ConnectivityManager cm =
                        (ConnectivityManager)ctx.GetSystemService(Context.ConnectivityService);
                Android.Net.NetworkInfo.State wifiState = cm.GetNetworkInfo(ConnectivityType.Wifi).GetState();

                int counter = 0;
                // Polls at most 10 times, one second apart, so this blocks the calling thread for
                // up to about 10 seconds. It stops early once the state leaves disconnecting,
                // disconnected or connecting.
                while ((wifiState == Android.Net.NetworkInfo.State.Disconnecting
                      || wifiState == Android.Net.NetworkInfo.State.Disconnected
                      || wifiState == Android.Net.NetworkInfo.State.Connecting) && counter < 10)
                {
                    System.Threading.Thread.Sleep(1000);
                    counter++;
                    wifiState = cm.GetNetworkInfo(ConnectivityType.Wifi).GetState();

                }


                // Reads the state once more after the loop. Only Connected leads on to the SSID
                // comparison; any other state returns false.
                wifiState = cm.GetNetworkInfo(ConnectivityType.Wifi).GetState();


                if (wifiState == Android.Net.NetworkInfo.State.Connected)
                {
                    // The reported SSID is compared with its double quotes stripped against Ssid
                    // as given, so this only returns true when Ssid was set without surrounding
                    // quotes.
                    if (Manager.ConnectionInfo.SSID.Replace("\"", "") == Ssid)
                    {
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    return false;
                }
            }
            catch (Exception ex)
            {

                return false;
            }


        }

        /// <summary>
        /// Turns Wi‑Fi on if it is off, clears the three collections, runs a clsScanWifi scan, and
        /// copies its network list into Escaneados. It returns false on any exception, which can
        /// leave the collections cleared or partly filled.
        /// </summary>
        static public bool getWifis(Activity activity)
        {

            try
            {



                if (!Manager.IsWifiEnabled)
                {
                    Manager.SetWifiEnabled(true);
                }


                clearEscaneados();
                clearBssids();
                clearFrequencys();


                ScanWifi = new clsScanWifi(activity.ApplicationContext, activity);
                ScanWifi.GetWifiNetworks();

                //Cargamos la lista de escaneados
                foreach (string Wifi in ScanWifi.scanList())
                {
                    addEscaneados(Wifi);
                }

                // These lines assign new dictionaries instead of filling the existing ones, so
                // code still holding a previous Bssids or Frequencys instance will not see the new
                // scan.
                Bssids = ScanWifi.getBssids();

                Frequencys = ScanWifi.getFrequencys();

                return true;

            }
            catch (Exception ex)
            {
                return false;
            }
        }
        






    }


}
