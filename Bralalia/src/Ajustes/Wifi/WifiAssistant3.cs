/*
 * Implements the third and last step of a Wi-Fi setup wizard, where the user types a network
 * password twice and saves it, along with two AsyncTask helpers: one scans networks for the second
 * step and one checks the two passwords for this step. The finish button is a two-stage switch
 * driven by its label. While it reads the "done" string, a click starts WifiAssistant3Service; if
 * the entries match and have at least seven characters, that task relabels the button, and a click
 * with any other label saves the network through WifiDatabase. Any edit to either password field
 * restores the "done" label, so a changed password must be checked again before it can be saved.
 * After saving or exiting, the wizard's back-stack entries are popped and the main frame shows the
 * Wi-Fi list, or VincAssistant2 when the fragment was opened with vinculation 1, while the help
 * item this fragment adds to the bottom toolbar is removed.
 */
using Android.App;
using Android.Content;
using Android.Locations;
using Android.OS;
using Android.Text;
using Android.Views;
using Android.Widget;
using Modelo.Wifi;

using Bralalia.Principal.Utils;
using AndroidX.AppCompat.Widget;
using AndroidX.AppCompat.App;
using AndroidX.Core.Content;
using AndroidX.Fragment.App;
using AndroidX.RecyclerView.Widget;
using Fragment = AndroidX.Fragment.App.Fragment;

using System;
using System.Threading.Tasks;

using Bralalia.Comunicaciones;

using Core.Errors;
using Core.Environment;

using Bralalia.Ajustes.Configurador;
using Bralalia.Ajustes.Vinculation;
using Android.Widget;

namespace Bralalia.Ajustes.Wifi
{
    /// <summary>
    /// Password step of the wizard; Init and InitBottomToolBar cast the host Activity to
    /// DrawerActivityPrincipal, so it must be hosted by that activity type.
    /// </summary>
    public class WifiAssistant3 : AndroidX.Fragment.App.Fragment, IToolBarListener
    {
        View rootview;

        public AppCompatImageView ImgArrow;
        public AppCompatImageView ImgNumber;

        public RelativeLayout RlTextInfo;
        public TextView TViewStepInfo;
        
        public TextView TvCurrentWifi;
        
        public Button BtnEnd, BtnExit;
        
        public AppCompatImageButton BtnEye, BtnEyeRep;
        /// <summary>
        /// Whether each password field currently shows plain text; togglePassword computes the
        /// flipped value, the click handlers store it, and InitWidget resets both to false.
        /// </summary>
        bool passVisible, passVisibleRep;

        /// <summary>
        /// Psk, PskRep, BtnEnd and the message widgets below are public because
        /// WifiAssistant3Service reads the entries and writes the validation result into them.
        /// </summary>
        public EditText Psk;
        public EditText PskRep;

        /// <summary>
        /// Message row that InitWidget hides and WifiAssistant3Service shows with a success or
        /// failure icon and text.
        /// </summary>
        public RelativeLayout LyIsConnected;
        public AppCompatImageView ImgMessage;
        public TextView TxtMessage;

        public AnimationManager Am;

        public DialogManager Dm;
        public Dialog DialogProgressBar;
        public TextView TViewProgress;

        /// <summary>
        /// Set to false in Init and passed to ToggleBadgeHelpItem to pick the plain or highlighted
        /// help icon.
        /// </summary>
        public bool HelpActive;

        /// <summary>
        /// -1 means no target home was given; BtnEnd_Click then stores the network under
        /// clsEnvironment.Home and skips the action update.
        /// </summary>
        public int UpdateHomeId = -1;

        /// <summary>
        /// Read from the "vinculation" argument, or 0 without arguments; the value 1 makes a
        /// successful save open VincAssistant2 instead of the Wi-Fi list.
        /// </summary>
        private int Vinculation;

        private Android.App.Activity activity;

        public DrawerActivityPrincipal MainActivity;

        /// <summary>
        /// Public parameterless constructor, which Android needs to recreate the fragment itself.
        /// </summary>
        public WifiAssistant3()
        {
        }

        public WifiAssistant3(Activity activity)
        {
            this.activity = activity;
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            try
            {
                // attachToRoot is false because the fragment manager attaches the returned view to
                // the container.
                rootview = inflater.Inflate(Resource.Layout.wifis_add3_view, container, false);
                ((AppCompatActivity)Activity).Title = Activity.GetString(Resource.String.action_network);
                HasOptionsMenu = true;

                // Init must run before the toolbar checks below, because it assigns MainActivity,
                // which they dereference.
                this.Init(rootview);

                if (Arguments != null)
                {
                    this.Vinculation = Arguments.GetInt("vinculation");
                }
                else
                {
                    this.Vinculation = 0;
                }

                // The help menu is inflated only when its item is absent, so coming back to this
                // step does not add a second copy.
                if (MainActivity.BottomToolbar.Menu.FindItem(Resource.Id.action_help) == null)
                {
                    InitBottomToolBar(Resource.Menu.help_menu);
                }

                // HelpActive was just set to false by Init, so the plain help icon is shown.
                ToggleBadgeHelpItem(this.HelpActive);

                return rootview;
            }
            catch
            {
                // Any failure while building the view falls back to the base implementation's
                // view.
                return base.OnCreateView(inflater, container, savedInstanceState);
            }
        }

        public override void OnResume()
        {
            base.OnResume();
            // Runs on every resume, so the header animations replay each time the fragment returns
            // to the foreground.
            this.InitAnimationWidget();
        }

        public override void OnPause()
        {
            base.OnPause();
        }

        public override void OnDestroy()
        {
            try
            {
                base.OnDestroy();

                // Removes the help group this fragment added so it does not linger on the next
                // screen.
                if (MainActivity.BottomToolbar.Menu.FindItem(Resource.Id.action_help) != null)
                {
                    MainActivity.BottomToolbar.Menu.RemoveGroup(Resource.Id.group_help_menu);
                }

                this.Dispose();
            }
            catch
            {
                //ignore
            }
        }

        /// <summary>
        /// Bottom toolbar callback; only the help item reacts, by showing a help toast.
        /// </summary>
        public void ToolbarBottom_MenuItemClick(object sender, AndroidX.AppCompat.Widget.Toolbar.MenuItemClickEventArgs e)
        {
            if (e.Item.ItemId == Resource.Id.action_help)
            {
                try
                {
                    Toast.MakeText(this.Activity, Activity.GetString(Resource.String.help), ToastLength.Long).Show();
                }
                catch
                {
                    //ignore
                }
            }
        }

        private void BtnEye_Click(object sender, EventArgs e)
        {
            try
            {
                // The flag is passed by value, so the field is updated from togglePassword's
                // return value.
                passVisible = this.togglePassword(0, Psk, passVisible);
            }
            catch { }
        }

        private void BtnEyeRep_Click(object sender, EventArgs e)
        {
            try
            {
                passVisibleRep = this.togglePassword(1, PskRep, passVisibleRep);
            }
            catch
            {
                // If toggling the repeat field throws, the first field's toggle runs instead.
                this.BtnEye_Click(sender, e);
            }
        }

        private void PskRep_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Any edit puts the button back in "done" mode, so the next click validates the
            // passwords instead of saving.
            if (BtnEnd.Text != Activity.GetString(Resource.String.done))
                BtnEnd.Text = Activity.GetString(Resource.String.done);
        }

        private void Psk_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (BtnEnd.Text != Activity.GetString(Resource.String.done))
                BtnEnd.Text = Activity.GetString(Resource.String.done);
        }

        /// <summary>
        /// Leaves the wizard without saving, removing the help entries and returning to a fresh
        /// Wi-Fi list.
        /// </summary>
        private void BtnExit_Click(object sender, EventArgs e)
        {
            if (MainActivity.BottomToolbar.Menu.FindItem(Resource.Id.action_help) != null)
            {
                MainActivity.BottomToolbar.Menu.RemoveItem(Resource.Id.action_help);
                MainActivity.BottomToolbar.Menu.RemoveGroup(Resource.Id.group_help_menu);
            }

            var Fm = new WifisFragmentList();

            var FragmentManager = Activity.SupportFragmentManager;
            // Each inclusive pop removes the named entry and every entry above it; the pops are
            // queued and run in order, so a name already removed by an earlier pop matches nothing
            // and pops nothing.
            FragmentManager.PopBackStack("WifisFragmentList", Convert.ToInt32(PopBackStackFlags.Inclusive));
            FragmentManager.PopBackStack("WifiAssistant1", Convert.ToInt32(PopBackStackFlags.Inclusive));
            FragmentManager.PopBackStack("WifiAssistant2", Convert.ToInt32(PopBackStackFlags.Inclusive));

            FragmentManager.PopBackStack("WifiAssistant3", Convert.ToInt32(PopBackStackFlags.Inclusive));

            // The list is added under the name "WifisFragmentList" so later inclusive pops by that
            // name find it.
            var ReplaceTransaction = FragmentManager.BeginTransaction();
            ReplaceTransaction.SetCustomAnimations(Resource.Animation.push_left_in, Resource.Animation.push_right_out, Resource.Animation.push_left_in, Resource.Animation.push_right_out);
            ReplaceTransaction.Replace(Resource.Id.drawer_principal_frame_content, Fm);
            ReplaceTransaction.AddToBackStack("WifisFragmentList");
            ReplaceTransaction.Commit();
        }

        /// <summary>
        /// The mode is chosen by BtnEnd.Text: the "done" label validates the passwords, and the
        /// label set by a successful validation saves the network.
        /// </summary>
        private async void BtnEnd_Click(object sender, EventArgs e)
        {
            if (BtnEnd.Text == Activity.GetString(Resource.String.done))
            {
                // Validation runs in the task; on success it relabels BtnEnd, which enables the
                // save branch for the next click.
                WifiAssistant3Service wifiAssistant3Service = new WifiAssistant3Service(Activity, this);
                try
                {
                    // Tries to run the task on the thread pool executor and uses the default
                    // Execute if that throws.
                    wifiAssistant3Service.ExecuteOnExecutor(AsyncTask.ThreadPoolExecutor);
                }
                catch
                {
                    wifiAssistant3Service.Execute();
                }
            }
            else{
                // The progress dialog is shown and stays up during the 500 ms await before the
                // save continues.
                this.Dm.SetDialogProgressBar(true, DialogProgressBar);
                await Task.Delay(500);

                // Nothing is saved, and the progress dialog is closed, when setPsk rejects the
                // text.
                if (clsEditWifi.setPsk(Psk.Text))
                {
                    // The row is tied to the home the update asked for, else to the current
                    // home. The name and SSID both come from the trimmed scanned SSID, and the
                    // stored password is trimmed too.
                    var Wifi = new WifiTable { Id_Home = UpdateHomeId != -1 ? UpdateHomeId : clsEnvironment.Home,
                                               Name = clsEditWifi.Ssid.Trim(),
                                               SSID = clsEditWifi.Ssid.Trim(),
                                               BSSID = clsEditWifi.Bssid.Trim(),
                                               Pass = clsEditWifi.Psk.Trim(), Dual = clsEditWifi.Dual};

                    // If Insertar returns false, the dialog is closed and error message 760 is
                    // shown, and the wizard stays open.
                    var Wf = WifiDatabase.GetDatabase();
                    if (Wf.Insertar(Wifi))
                    {
                        if (MainActivity.BottomToolbar.Menu.FindItem(Resource.Id.action_help) != null)
                        {
                            MainActivity.BottomToolbar.Menu.RemoveItem(Resource.Id.action_help);
                            MainActivity.BottomToolbar.Menu.RemoveGroup(Resource.Id.group_help_menu);
                        }

                        // Refreshes the internet and local status items of the main toolbar after
                        // the new network is stored.
                        UpdateNetworkToolbarItems();

                        if (UpdateHomeId != -1)
                        {
                            // Actions are refreshed only when the save targets an explicitly given
                            // home.
                            await UpdateActionsManager.UpdateActions(this.MainActivity);
                        }

                        // Same pop sequence as the exit button, clearing the wizard's entries
                        // before the next screen is pushed.
                        var FragmentManager = base.Activity.SupportFragmentManager;
                        FragmentManager.PopBackStack("WifisFragmentList", Convert.ToInt32(PopBackStackFlags.Inclusive));
                        FragmentManager.PopBackStack("WifiAssistant1", Convert.ToInt32(PopBackStackFlags.Inclusive));
                        FragmentManager.PopBackStack("WifiAssistant2", Convert.ToInt32(PopBackStackFlags.Inclusive));
                        FragmentManager.PopBackStack("WifiAssistant3", Convert.ToInt32(PopBackStackFlags.Inclusive));

                        this.Dm.SetDialogProgressBar(false, DialogProgressBar);

                        // Vinculation 1 sends the user on to VincAssistant2.
                        if (this.Vinculation == 1)
                        {
                            // Any existing VincAssistant2 entry is popped before a new one is
                            // pushed, so only one stays on the back stack.
                            FragmentManager.PopBackStack("VincAssistant2", Convert.ToInt32(PopBackStackFlags.Inclusive));
                            Fragment vincAssistant2Fm = new VincAssistant2();
                            AndroidX.Fragment.App.FragmentTransaction Vincft = FragmentManager.BeginTransaction();
                            Vincft.SetCustomAnimations(Resource.Animation.push_left_in, Resource.Animation.push_right_out, Resource.Animation.push_left_in, Resource.Animation.push_right_out);
                            Vincft.Replace(Resource.Id.drawer_principal_frame_content, vincAssistant2Fm);
                            Vincft.AddToBackStack("VincAssistant2");
                            Vincft.Commit();
                        }
                        else
                        {
                            var Fragment = new WifisFragmentList();

                            var ReplaceTransaction = FragmentManager.BeginTransaction();
                            ReplaceTransaction.SetCustomAnimations(Resource.Animation.push_left_in, Resource.Animation.push_right_out, Resource.Animation.push_left_in, Resource.Animation.push_right_out);
                            ReplaceTransaction.Replace(Resource.Id.drawer_principal_frame_content, Fragment);
                            ReplaceTransaction.AddToBackStack("WifisFragmentList");
                            ReplaceTransaction.Commit();
                        }
                    }
                    else
                    {
                        this.Dm.SetDialogProgressBar(false, DialogProgressBar);
                        Toast.MakeText(Activity, clsErrorCode.getErrorMessage(760), ToastLength.Long).Show();
                    }
                }
                else
                {
                    // setPsk rejected the text; the dialog is closed and nothing else changes.
                    this.Dm.SetDialogProgressBar(false, DialogProgressBar);
                }
            }
            
        }

        /// <summary>
        /// Always assigns MainActivity; a menuId of 0 inflates nothing, and a nonzero id is
        /// inflated only while the help item is missing.
        /// </summary>
        private void InitBottomToolBar(int menuId = 0)
        {
            this.MainActivity = (DrawerActivityPrincipal)Activity;

            if (menuId != 0)
            {
                if (MainActivity.BottomToolbar.Menu.FindItem(Resource.Id.action_help) == null)
                {
                    MainActivity.BottomToolbar.InflateMenu(menuId);
                }
            }
        }

        /// <summary>
        /// Finds the views, builds the animation and dialog managers, runs InitWidget, then
        /// attaches the handlers; any exception is only logged, which leaves the remaining steps
        /// undone.
        /// </summary>
        private void Init(View view)
        {
            try
            {
                this.MainActivity = (DrawerActivityPrincipal)Activity;
                this.Am = new AnimationManager(Activity);
                this.HelpActive = false;

                this.ImgArrow = view.FindViewById<AppCompatImageView>(Resource.Id.img_arrow_action_bar);
                this.ImgNumber = view.FindViewById<AppCompatImageView>(Resource.Id.img_number_wifi_action_field);

                this.RlTextInfo = view.FindViewById<RelativeLayout>(Resource.Id.rl_text_info);
                this.TViewStepInfo = view.FindViewById<TextView>(Resource.Id.tvStepInfo);

                this.Psk = view.FindViewById<EditText>(Resource.Id.tvPass);
                this.PskRep = view.FindViewById<EditText>(Resource.Id.tvPassRep);

                this.TvCurrentWifi = view.FindViewById<TextView>(Resource.Id.tvCurrentWifi);

                this.BtnEye = view.FindViewById<AppCompatImageButton>(Resource.Id.btnEye);
                this.BtnEyeRep = view.FindViewById<AppCompatImageButton>(Resource.Id.btnEyeRep);

                this.BtnExit = view.FindViewById<Button>(Resource.Id.btnAtrasWNet3);
                this.BtnEnd = view.FindViewById<Button>(Resource.Id.btnNextWNet3);

                this.LyIsConnected = view.FindViewById<RelativeLayout>(Resource.Id.ly_connected);
                this.ImgMessage = view.FindViewById<AppCompatImageView>(Resource.Id.img_msg);
                this.TxtMessage = view.FindViewById<TextView>(Resource.Id.tv_msg);

                InitWidget();

                // Handlers are attached after InitWidget has set the initial button label.
                Psk.TextChanged += new EventHandler<TextChangedEventArgs>(Psk_TextChanged);
                PskRep.TextChanged += new EventHandler<TextChangedEventArgs>(PskRep_TextChanged);

                BtnEye.Click += new EventHandler(BtnEye_Click);
                BtnEyeRep.Click += new EventHandler(BtnEyeRep_Click);
                BtnExit.Click += new EventHandler(BtnExit_Click);
                BtnEnd.Click += new EventHandler(BtnEnd_Click);

            }catch(Exception ex)
            {
                Console.WriteLine(ex);
            }
        }

        /// <summary>
        /// Resets the step to its starting state: step-3 header, both fields masked, BtnEnd enabled
        /// and labelled "done" (validation mode), the SSID held in clsEditWifi shown, and the
        /// message row hidden.
        /// </summary>
        public void InitWidget()
        {
            //DialogManager init
            this.Dm = new DialogManager(Activity);
            // This dialog is the one the save branch of BtnEnd_Click shows and hides.
            DialogProgressBar = Dm.CreateCustomDialogProgressBar(Resource.Layout.progress_net, Resource.Id.Progress, GetString(Resource.String.txt_rescaning_networks), false);

            ImgNumber.SetImageResource(Resource.Drawable.ic_3);
            TViewStepInfo.Text = Activity.GetString(Resource.String.wifi_assistant_step_3);
            passVisible = false;
            passVisibleRep = false;

            BtnEnd.Text = Activity.GetString(Resource.String.done);

            // Shows the same clsEditWifi.Ssid value that the save later trims and stores.
            TvCurrentWifi.Text = clsEditWifi.Ssid;

            LyIsConnected.Visibility = ViewStates.Invisible;
            BtnEnd.Enabled = true;
            BtnEnd.Alpha = 1f;
            BtnEnd.SetBackgroundResource(Resource.Drawable.border_primary_radius);
        }

        /// <summary>
        /// Slides in the step number and arrow and fades in the info container; failures are logged
        /// only.
        /// </summary>
        private void InitAnimationWidget()
        {

            try
            {
                this.Am.InitAnimationSlideInTop(this.ImgNumber);
                this.Am.InitAnimationSlideInTop(this.ImgArrow);
                this.Am.InitAnimationFadeInContainer(RlTextInfo);
            }
            catch(Exception ex)
            {
                Console.WriteLine(ex);
            }
        }

        /// <summary>
        /// btnPos 0 updates BtnEye and any other value updates BtnEyeRep; for example, with
        /// passVisible true the field is masked, the plain eye icon is set and false is returned.
        /// </summary>
        private bool togglePassword(int btnPos, EditText TextField, bool passVisible)
        {
            if (passVisible)
            {
                if (btnPos == 0)
                {
                    BtnEye.SetImageResource(Resource.Drawable.btn_eye);
                }
                else
                {
                    BtnEyeRep.SetImageResource(Resource.Drawable.btn_eye);
                }
                TextField.InputType = InputTypes.ClassText | InputTypes.TextVariationPassword;
            }
            else
            {
                if (btnPos == 0)
                {
                    BtnEye.SetImageResource(Resource.Drawable.btn_eye_off);
                }
                else
                {
                    BtnEyeRep.SetImageResource(Resource.Drawable.btn_eye_off);
                }
                TextField.InputType = InputTypes.ClassText | InputTypes.TextVariationVisiblePassword;
            }
            // Puts the cursor after the last character once the input type has changed.
            TextField.SetSelection(TextField.Text.Length);
            // The parameter hides the field of the same name, so this negation changes only the
            // local copy, which is returned for the caller to store.
            passVisible = !passVisible;
            return passVisible;
        }

        /// <summary>
        /// Reads the current network status and passes its "InternetStatus" and "LocalStatus"
        /// entries to the activity's toolbar items.
        /// </summary>
        private void UpdateNetworkToolbarItems()
        {
            var conexionActual = ComunicacionesClase.GetNetworkAppStatus();
            DrawerActivityPrincipal M = (DrawerActivityPrincipal)Activity;

            M.ToggleInternetStatusItem(conexionActual["InternetStatus"]);
            M.ToggleLocalStatusItem(conexionActual["LocalStatus"]);
        }

        /// <summary>
        /// Does nothing when the help item is not in the bottom toolbar.
        /// </summary>
        private void ToggleBadgeHelpItem(bool helpActive)
        {
            if (MainActivity.BottomToolbar.Menu.FindItem(Resource.Id.action_help) != null)
            {
                if (helpActive)
                {
                    MainActivity.BottomToolbar.Menu.FindItem(Resource.Id.action_help).SetIcon(Resource.Drawable.help_activar);
                }
                else
                {
                    MainActivity.BottomToolbar.Menu.FindItem(Resource.Id.action_help).SetIcon(Resource.Drawable.help);
                }

            }
        }

        /// <summary>
        /// Hides the inherited Dispose and is called from OnDestroy; each stage sits in its own try
        /// block, so a failure in one stage does not stop the later stages or the garbage
        /// collection.
        /// </summary>
        public new void Dispose()
        {
            try
            {
                try
                {
                    // A new delegate for the same method on the same instance compares equal, so
                    // each -= removes the handler attached in Init.
                    BtnEye.Click -= new EventHandler(BtnEye_Click);
                    BtnEyeRep.Click -= new EventHandler(BtnEyeRep_Click);
                    BtnEnd.Click -= new EventHandler(BtnEnd_Click);
                    BtnExit.Click -= new EventHandler(BtnExit_Click);
                }
                catch
                {
                    //ignore
                }

                try
                {
                    ImgArrow = null;
                    ImgNumber = null;

                    RlTextInfo = null;
                    TViewStepInfo = null;

                    Psk = null;
                    PskRep = null;

                    LyIsConnected = null;
                    ImgMessage = null;
                    TxtMessage = null;

                    BtnEye = null;
                    BtnEyeRep = null;

                    BtnEnd = null;
                    BtnExit = null;

                    DialogProgressBar = null;
                }
                catch
                {
                    //ignore
                }

                try
                {
                    ImgArrow.Dispose();
                    ImgNumber.Dispose();

                    RlTextInfo.Dispose();
                    TViewStepInfo.Dispose();

                    Psk.Dispose();
                    PskRep.Dispose();

                    LyIsConnected.Dispose();
                    ImgMessage.Dispose();
                    TxtMessage.Dispose();

                    BtnEye.Dispose();
                    BtnEyeRep.Dispose();

                    BtnEnd.Dispose();
                    BtnExit.Dispose();

                    DialogProgressBar.Dispose();
                }
                catch
                {
                    //ignore
                }

                // Run the garbage collector
                GC.Collect();
            }
            catch
            {
                //ignore
            }
        }

    }

    /// <summary>
    /// AsyncTask used by WifiAssistant2: it shows a scan progress dialog, scans networks in the
    /// background, then fills that fragment's spinner or offers the location settings.
    /// </summary>
    public class WifiAssistant2Service : AsyncTask
    {
        public Android.App.Activity _context;
        public ProgressDialog _progressDialog;
        /// <summary>
        /// Scan_Do needs Fragment; with the context-only constructor it stays null, Scan_Do catches
        /// the exception and returns false.
        /// </summary>
        public WifiAssistant2 Fragment;
        public object sender;
        public clsScanWifi ScanWifi;

        public DialogManager Dm;
        public Dialog DialogProgressBar;

        public WifiAssistant2Service(Android.App.Activity context)
        {
            this._context = context;
        }

        public WifiAssistant2Service(Android.App.Activity context, WifiAssistant2 Fragment)
        {
            this._context = context;
            this.Fragment = Fragment;
        }

        public WifiAssistant2Service(Android.App.Activity context, WifiAssistant2 Fragment, object sender)
        {
            this._context = context;
            this.Fragment = Fragment;
            this.sender = sender;
        }

        /// <summary>
        /// Runs on the UI thread before the background work and shows the scan progress dialog; if
        /// that throws, a ProgressDialog is built instead.
        /// </summary>
        protected override void OnPreExecute()
        {
            base.OnPreExecute();

            try
            {
                this.Dm = new DialogManager(_context);
                this.DialogProgressBar = Dm.CreateDialogProgressBar(Resource.Layout.progress_bar_scan, false);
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

        /// <summary>
        /// Runs on a worker thread; the result of Scan_Do is ignored and true is converted to the
        /// Java result object.
        /// </summary>
        protected override Java.Lang.Object DoInBackground(params Java.Lang.Object[] @params)
        {
            this.Scan_Do();
            return true;
        }

        /// <summary>
        /// Hides and disposes the progress dialog, then disposes the task itself.
        /// </summary>
        protected override void OnPostExecute(Java.Lang.Object result)
        {
            base.OnPostExecute(result);

            cancelProgress();

            this.Dispose();
        }

        protected override void OnCancelled()
        {
            base.OnCancelled();

            cancelProgress();

            this.Dispose();
        }

        /// <summary>
        /// Returns false when the dialog cannot be closed, for example if it was never created.
        /// </summary>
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

        public bool Scan_Do()
        {
            try
            {
                // Clears the previous scan results and BSSIDs so a rescan starts from empty lists.
                clsEditWifi.clearEscaneados();
                clsEditWifi.clearBssids();

                clsEditWifi.getWifis(Fragment.Activity);

                // A non-empty scan fills the spinner with clsEditWifi.Escaneados and enables the
                // next button; an empty scan shows an alert instead.
                if (clsEditWifi.Escaneados.Count != 0)
                {
                    _context.RunOnUiThread(() =>
                    {
                        Fragment.SpinScan.Adapter = new ArrayAdapter<string>(Fragment.Activity, Resource.Layout.custom_spinner, clsEditWifi.Escaneados);
                        Fragment.BtnNext.Enabled = true;
                        Fragment.BtnNext.Alpha = 1;
                        Fragment.BtnNext.SetBackgroundResource(Resource.Drawable.border_primary_radius);
                        Fragment.BtnScanWifis.SetBackgroundResource(Resource.Drawable.border_primary_corners_radius_300);
                        ((BaseAdapter)Fragment.SpinScan.Adapter).NotifyDataSetChanged();
                    });
                }
                else
                {
                        // Widgets and dialogs must be touched on the UI thread, while this code
                        // runs on the worker thread.
                        _context.RunOnUiThread(() =>
                        {
                                string AlertMsgTitleTxt = _context.GetString(Resource.String.txt_scanner_alert_title);
                                string AlertMsgTxt = _context.GetString(Resource.String.txt_scanner_alert_msg);
                                Android.App.AlertDialog.Builder SesionAlertBuilder = new Android.App.AlertDialog.Builder(_context);
                                SesionAlertBuilder.SetTitle(AlertMsgTitleTxt);
                                SesionAlertBuilder.SetMessage(AlertMsgTxt);
                                SesionAlertBuilder.SetCancelable(true);
                                // The positive button may open the location settings, and the
                                // negative one shows error message 759.
                                SesionAlertBuilder.SetPositiveButton("Configurar",
                                                    delegate (object senderAlert, DialogClickEventArgs args) {
                                                        CallLocationSettings();

                                                    });
                                SesionAlertBuilder.SetNegativeButton("Cancelar",
                                                    delegate (object senderAlert, DialogClickEventArgs args) {
                                                        CancelOp();
                                                    });
                                SesionAlertBuilder.Create().Show();
                           

                        });
                }


                return true;
            }
            catch
            {
                return false;
            }

        }

        private bool CancelOp()
        {
            try
            {
                Toast.MakeText(_context, clsErrorCode.getErrorMessage(759), ToastLength.Long).Show();
                return true;
            }
            catch
            {
                return false;
            }
        }

        /*
         * Open location settings when GPS is disabled
         */
        public bool CallLocationSettings()
        {
            try
            {
                // Checks only the GPS provider to decide whether the settings screen is needed.
                LocationManager locationManager = (LocationManager)Application.Context.GetSystemService(Context.LocationService);
                bool GPSisEnabled = locationManager.IsProviderEnabled(LocationManager.GpsProvider);

                // When GPS is already on, nothing is opened and the method still returns true.
                if (!GPSisEnabled)
                {
                    Intent intent = new Intent("android.settings.LOCATION_SOURCE_SETTINGS");
                    // NewTask is needed because the activity is started from the application
                    // context, not from an activity.
                    intent.AddFlags(ActivityFlags.NewTask);
                    intent.AddFlags(ActivityFlags.MultipleTask);
                    Application.Context.StartActivity(intent);
                }

                return true;

            }catch
            {
                return false;
            }
        }
    }

    /// <summary>
    /// AsyncTask started by the finish button in "done" mode: it shows a progress dialog, checks
    /// the two password entries, and writes the result into the fragment.
    /// </summary>
    public class WifiAssistant3Service : AsyncTask
    {
        public Android.App.Activity _context;
        public ProgressDialog _progressDialog;
        public WifiAssistant3 Fragment;
        public object sender;
        public clsScanWifi ScanWifi;

        public DialogManager Dm;
        public Dialog DialogProgressBar;

        public WifiAssistant3Service(Android.App.Activity context)
        {
            this._context = context;
        }

        public WifiAssistant3Service(Android.App.Activity context, WifiAssistant3 Fragment)
        {
            this._context = context;
            this.Fragment = Fragment;
        }

        public WifiAssistant3Service(Android.App.Activity context, WifiAssistant3 Fragment, object sender)
        {
            this._context = context;
            this.Fragment = Fragment;
            this.sender = sender;
        }

        /// <summary>
        /// Shows the password-check progress dialog on the UI thread; if that throws, a
        /// ProgressDialog is built instead.
        /// </summary>
        protected override void OnPreExecute()
        {
            base.OnPreExecute();

            try
            {
                this.Dm = new DialogManager(_context);
                this.DialogProgressBar = Dm.CreateDialogProgressBar(Resource.Layout.progress_bar_save_pass, false);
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

        /// <summary>
        /// Runs the check on a worker thread; the check's return value is ignored.
        /// </summary>
        protected override Java.Lang.Object DoInBackground(params Java.Lang.Object[] @params)
        {
            this.checkData_Do();
            return true;
        }

        /// <summary>
        /// Because checkData_Do always cancels the task, AsyncTask calls OnCancelled rather than
        /// this method; both close the dialog and dispose the task.
        /// </summary>
        protected override void OnPostExecute(Java.Lang.Object result)
        {
            base.OnPostExecute(result);

            cancelProgress();

            this.Dispose();
        }

        /// <summary>
        /// The usual end of this task, reached through the Cancel call in checkData_Do.
        /// </summary>
        protected override void OnCancelled()
        {
            base.OnCancelled();

            cancelProgress();

            this.Dispose();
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


        public bool checkData_Do()
        {
            try
            {
                // Accepts entries of seven or more characters that match exactly; for example,
                // "abcdefg" twice passes, while "abcdef" twice or "abcdefg" and "abcdefh" fail.
                if (Fragment.Psk.Text.Length >= 7 && Fragment.Psk.Text.Equals(Fragment.PskRep.Text))
                {
                    _context.RunOnUiThread(() =>
                    {
                        Fragment.PskRep.ClearFocus();

                        Fragment.LyIsConnected.Visibility = ViewStates.Visible;
                        Fragment.ImgMessage.SetImageResource(Resource.Drawable.done_primary);
                        Fragment.TxtMessage.Text = Fragment.GetString(Resource.String.message_pass_is_ok);
                        // The new label switches BtnEnd_Click to its save branch on the next
                        // click.
                        Fragment.BtnEnd.Text = Fragment.GetString(Resource.String.save_host);
                    });
                }
                else
                {
                    _context.RunOnUiThread(() =>
                    {
                        Fragment.PskRep.ClearFocus();

                        Fragment.LyIsConnected.Visibility = ViewStates.Visible;
                        Fragment.ImgMessage.SetImageResource(Resource.Drawable.cancel_orange);
                        // The button label stays "done", so the next click validates again.
                        Fragment.TxtMessage.Text = Fragment.GetString(Resource.String.message_pass_is_wrong);
                    });
                }

                // Cancels the task on both paths, so OnCancelled closes the progress dialog.
                base.Cancel(true);
                return true;
            }
            catch
            {

                base.Cancel(true);
                return false;
            }
        }

    }
}
