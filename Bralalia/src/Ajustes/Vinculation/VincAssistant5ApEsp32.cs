/*
 * Runs one step of an Android device-linking wizard. The user joins the device's own Wi-Fi access
 * point, and the fragment sends the home token to the device over that link. It then waits for
 * Wi-Fi and internet to return, and waits for a registration counter in shared preferences before
 * it opens VincAssistant6ApEsp32. OnCreateView wires the widgets through Init and InitWidget and
 * checks the current SSID; the button handlers start linking, skip ahead or abort, and OnResume
 * resumes checks that were cut short when the user left for the system Wi-Fi settings. Public
 * boolean flags, shared by the lifecycle methods and the async handlers, record which phase is
 * running, and the exit path clears stored link data and pops the wizard's back stack.
 */
using System;
using System.Threading.Tasks;
using System.Linq;
using System.Collections.Generic;

using AndroidX.AppCompat.App;
using AndroidX.AppCompat.Widget;
using AndroidX.Fragment.App;
using AndroidX.DrawerLayout.Widget;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Views;
using Android.Widget;
using Core.Communications.Vinculation;
using Bralalia.Principal.Utils;
using Core.Environment;
using Xamarin.Essentials;
using Fragment = AndroidX.Fragment.App.Fragment;
using FragmentTransaction = AndroidX.Fragment.App.FragmentTransaction;

namespace Bralalia.Ajustes.Vinculation
{
    /// <summary>
    /// Must be hosted in a DrawerActivityPrincipal, because Init and InitBottomToolBar cast
    /// Activity to that type and use its BottomToolbar.
    /// </summary>
    public class VincAssistant5ApEsp32 : AndroidX.Fragment.App.Fragment , IToolBarListener
    {
        /************* Cross-Thread Variables *************/

        //Layout
        public View rootview;
        /// <summary>
        /// View references are filled by Init from rootview and set to null in Dispose, so they can
        /// be used only between OnCreateView and OnDestroy.
        /// </summary>
        public LinearLayout LlyInfo, LlyContent, LlyButtons;
        public AppCompatImageView ImgArrow, ImgNumber;
        public RelativeLayout RlTextInfo;
        public TextView TVStepInfo, TVInfo;
        public AppCompatImageView ImgSecuence;
        public Button BtnConnectAP, BtnVinculation, BtnNext, BtnExit;

        //Device Finder
        public DrawerActivityPrincipal MainActivity;

        //Util
        public AnimationManager Am;
        /// <summary>
        /// Dm is created in InitWidget and must exist before any progress dialog is shown.
        /// DialogProgressBar is the dialog that the linking code shows, hides and retitles through
        /// its Resource.Id.textViewDialogTitle text view.
        /// </summary>
        public DialogManager Dm;
        public Android.App.Dialog DialogProgressBar, ProgressRingBar;
        /// <summary>
        /// Built anew on each tap of the exit button.
        /// </summary>
        public Android.App.AlertDialog.Builder CDialog;

        //General
        public int DeviceNumberFounded;
        /// <summary>
        /// Set in OnPause and cleared at the end of OnResume, so a resume that follows a pause
        /// skips the network icon refresh.
        /// </summary>
        public bool FromBackGround;
        /// <summary>
        /// True once the link request is about to be sent, and reset to false on failure. While it
        /// is true, OnResume does not re-run the SSID check.
        /// </summary>
        public bool InVincProgress;
        /// <summary>
        /// Set when the user is sent to the system Wi-Fi settings and cleared once
        /// CheckBDSmartConnection sees the expected SSID; OnResume re-checks the SSID only while it
        /// is set.
        /// </summary>
        public bool BdSmartConnectInProgress;
        /// <summary>
        /// True while CheckWifiConnection is running, so OnResume can restart that check. The
        /// polling path reads it again before finishing, so a check that was already completed by
        /// another call does not finish a second time.
        /// </summary>
        public bool InInternetChecking;
        public bool HelpActive;
        /// <summary>
        /// Chooses the step image in InitWidget and is copied to the next fragment in
        /// FinishVinculation. It is not read from Arguments here.
        /// </summary>
        public bool OneDevice;
        /// <summary>
        /// Section number handed to the help dialog; Init sets it.
        /// </summary>
        public int HelpSection;
        Activity activity;


        /// <summary>
        /// A public parameterless constructor lets the Android fragment manager recreate the
        /// fragment from saved state.
        /// </summary>
        public VincAssistant5ApEsp32() { }

        /// <summary>
        /// Stores the given activity in the private field. The rest of the class reaches the host
        /// through the Fragment's Activity property.
        /// </summary>
        public VincAssistant5ApEsp32(Activity activity)
        {
            this.activity = activity;
        }

        /********************** Life Cycle **********************/

        public override View OnCreateView(LayoutInflater inflater,ViewGroup container, Bundle savedInstanceState)
        {
            try
            {
                // The view is inflated with attachToRoot false because the fragment container adds
                // the returned view itself.
                rootview = inflater.Inflate(Resource.Layout.fragment2_vinc_assistant_conn_ap_0, container, false);
                Activity.Title = GetString(Resource.String.HomeVincAssistantDevice);
                // Tells the host that this fragment takes part in the options menu.
                HasOptionsMenu = (true);

                if (Arguments != null)
                {
                    // GetInt returns 0 when "device_found" is absent. Both forward paths send this
                    // count plus one as "device_count", so an argument of 2 leaves as 3.
                    DeviceNumberFounded = Arguments.GetInt("device_found");
                }
                // Init must run before CheckBDSmartConnection, because that check uses TVInfo,
                // ImgSecuence, Am and the buttons that Init assigns.
                Init(rootview);

                // Sets the instruction text, the image and the button states at once, so the
                // screen already matches the current Wi-Fi network on first display.
                CheckBDSmartConnection();

                //Get ContentContainer
                //Implements on GlobalLayoutListener for resizing
                if (LlyContent.IsAttachedToWindow)
                {
                    // Measuring needs a laid-out view. If the container is already attached, the
                    // resize runs on the next global layout pass.
                    LlyContent.ViewTreeObserver.GlobalLayout += OnContentContainerLayout;
                }
                else
                {
                    // If the container is not yet attached, the code waits for attachment and then
                    // subscribes to the layout pass in OnContentAttachedToWindow.
                    LlyContent.ViewAttachedToWindow += OnContentAttachedToWindow;
                }
                // The help icon can only be toggled after the menu that holds it has been
                // inflated, so InitBottomToolBar runs first.
                InitBottomToolBar(Resource.Menu.menu_help_and_vinc);
                ToggleBadgeHelpItem(HelpActive);

                return rootview;
            }
            catch (Exception e)
            {
                Console.WriteLine(e.ToString());
                // On failure the view inflated so far, if any, is returned.
                return rootview;
            }
        }

        //Relaunch  when return to Activity
        public override async void OnResume()
        {
            base.OnResume();

            // Covers returning from the Wi-Fi settings opened by BtnConnectAP. The SSID is re-read
            // unless a link request is already running.
            if (!InVincProgress && BdSmartConnectInProgress)
            {
                CheckBDSmartConnection();
            }
            // Restarts the Wi-Fi and internet wait if it was still running when the fragment was
            // paused.
            if (InInternetChecking)
            {
                await CheckWifiConnection();
            }

            if (!FromBackGround)
            {
                // Runs only when the resume did not follow OnPause, which means on the first
                // resume after creation.
                await UpdateNetworkToolbarItems();
            }
            // Replays the slide-in and fade-in animations on every resume.
            InitAnimationWidget();
            FromBackGround = false;
        }

        //RESET
        public override void OnPause()
        {
            base.OnPause();
            FromBackGround = true;
        }

        //RESET
        public override void OnDestroy()
        {
            try
            {
                base.OnDestroy();
                // Clears the global wizard flag so it is not left set after this step is gone.
                if (clsEnvironment.WizardSemaphore)
                {
                    clsEnvironment.WizardSemaphore = false;
                }
                // Unhooks the click handlers and drops the view and dialog references.
                Dispose();
            }
            catch
            {
                // ignored
            }
        }

        /// <summary>
        /// Handles only the help item; other menu items do nothing here.
        /// </summary>
        public void ToolbarBottom_MenuItemClick(object sender, AndroidX.AppCompat.Widget.Toolbar.MenuItemClickEventArgs e)
        {
            if (e.Item.ItemId == Resource.Id.mHelp)
            {
                try
                {
                    AndroidX.Fragment.App.FragmentManager fragmentManager = Activity.SupportFragmentManager;
                    FragmentTransaction ft = fragmentManager.BeginTransaction();
                    // Any fragment already tagged "dialog" is removed in the same transaction, so
                    // only one help dialog is shown at a time.
                    Fragment prev = fragmentManager.FindFragmentByTag("dialog");
                    if (prev != null)
                    {
                        ft.Remove(prev);
                    }
                    // Adding the transaction to the back stack lets the back button dismiss the
                    // dialog.
                    ft.AddToBackStack(null);
                    DialogFragmentHelp dialogFragment = DialogFragmentHelp.NewInstance(null);
                    dialogFragment.Section = HelpSection;
                    // The help dialog is shown with Offline set and opens at HelpSection.
                    dialogFragment.Offline = true;
                    dialogFragment.Show(ft, "dialog");
                    // After the help dialog opens, the help icon is reset to its "off" state.
                    MainActivity.BottomToolbar.Menu.FindItem(Resource.Id.mHelp).SetIcon(Resource.Drawable.ic_help_off);
                }
                catch
                {
                    // ignored
                }
            }
        }
        /*************** Height and Width Manager ******************/

        //Fragment ContentContainer GlobalLayout Resizer
        //Calculates the container space distance between top and bottom
        void OnContentContainerLayout(object sender, EventArgs args)
        {
            //Remove layout listener first
            if (((ViewTreeObserver)sender).IsAlive)
            {
                ((ViewTreeObserver)sender).GlobalLayout -= OnContentContainerLayout;
            }

            // The listener has already been removed above, so the resize runs once. The new height
            // comes from ComputeLayoutHeight, and RequestLayout applies it.
            LlyContent.LayoutParameters.Height = ComputeLayoutHeight() ;
            LlyContent.RequestLayout();
        }

        //FALLBACK
        void OnContentAttachedToWindow(object sender, View.ViewAttachedToWindowEventArgs args)
        {
            var view = args.AttachedView;
            // The handler unsubscribes itself so it runs once per attach and then hands over to
            // the global layout listener.
            view.ViewAttachedToWindow -= OnContentAttachedToWindow;
            view.ViewTreeObserver.GlobalLayout += OnContentContainerLayout;
        }
        /********************* Actions *********************/

        private void BtnConnectAP_Click(object sender, EventArgs e)
        {
            // Marks that the user is leaving for the system Wi-Fi settings, so OnResume knows to
            // check the SSID again on return.
            BdSmartConnectInProgress = true;
            StartActivity(new Intent(Android.Provider.Settings.ActionWifiSettings));
        }

        private void BtnExit_Click(object sender, EventArgs e)
        {
            // Accept calls DeleteVinculationData(true), which clears the link data and goes back
            // to settings. Cancel calls DeleteVinculationData(false), which only closes the
            // progress dialog and shows a toast.
            CDialog = new Android.App.AlertDialog.Builder(Activity);
            CDialog.SetTitle(GetString(Resource.String.Attention));
            CDialog.SetMessage(GetString(Resource.String.MessageC10));
            CDialog.SetCancelable(true);
            CDialog.SetPositiveButton(Resource.String.Accept, async (senderAlert, args) =>
            {
                await DeleteVinculationData(true);
            });
            CDialog.SetNegativeButton(Resource.String.Cancel, async (senderAlert, args) =>
            {
                await DeleteVinculationData(false);
            });
            CDialog.Create().Show();
        }

        /// <summary>
        /// Skips ahead without waiting for registration. Unlike FinishVinculation, this path does
        /// not copy OneDevice to the next fragment.
        /// </summary>
        private void BtnNext_Click(object sender, EventArgs e)
        {
            Fragment iFragment = new VincAssistant6ApEsp32();
            AndroidX.Fragment.App.FragmentManager fragmentManager = Activity.SupportFragmentManager;
            Bundle bundle = new Bundle();
            // The count sent on is this step's count plus one, for example 0 becomes 1.
            DeviceNumberFounded++;
            bundle.PutInt("device_count", DeviceNumberFounded);
            iFragment.Arguments = bundle;

            FragmentTransaction ft = fragmentManager.BeginTransaction();
            ft.SetCustomAnimations(Resource.Animation.left_in, Resource.Animation.left_out, Resource.Animation.right_in, Resource.Animation.right_out);
            ft.Replace(Resource.Id.frame_container, iFragment);
            ft.AddToBackStack(nameof(VincAssistant6ApEsp32));
            ft.Commit();
        }

        /// <summary>
        /// Waits for Wi-Fi, sends the link request over the access point, then either finishes or
        /// starts waiting for connectivity. A failure or exception sets the retry state.
        /// </summary>
        private async void BtnVinculation_Click(object sender, EventArgs e)
        {
            //Reset REgister Window
            {
                // Removing and applying "RegWinNum" makes TimeToRegDevices read the default 0
                // until something writes a positive value for this attempt.
                var prefs = Application.Context.GetSharedPreferences("NewWindow", FileCreationMode.Private);
                var prefEditor = prefs.Edit();
                prefEditor.Remove("RegWinNum");
                prefEditor.Apply();
                prefEditor.PutInt("RegWinNum", 0);
            }

            ImgSecuence.SetImageResource(Resource.Drawable.ic_0151a);
            Dm.SetDialogProgressBar(true, DialogProgressBar);
            Dm.ChangeDialogProgressText(Resource.Id.textViewDialogTitle, GetString(Resource.String.VincDevConnecting), DialogProgressBar);
            // The short delay yields to the UI thread so the progress dialog can draw before the
            // polling starts.
            await Task.Delay(100);
            int i = 0;
            int ConTypeTimeOut = 60;
            IEnumerable<ConnectionProfile> MyNewProfile;
            // Polls once a second, up to 60 times. The profiles are read before each one-second
            // wait, so Wi-Fi seen on the first read still ends with i equal to 1.
            do
            {
                MyNewProfile = Connectivity.ConnectionProfiles;
                await Task.Delay(1000);
                i++;
            } while (i != ConTypeTimeOut && (MyNewProfile.Contains(ConnectionProfile.WiFi) == false));
            Dm.SetDialogProgressBar(false, DialogProgressBar);

            // Reaching i equal to 60 counts as a timeout; any smaller value means Wi-Fi was seen.
            if (i < ConTypeTimeOut)
            {
                try
                {
                    // Set before the request so that an OnResume during the call does not re-run
                    // the SSID check.
                    InVincProgress = true;
                    Dm.SetDialogProgressBar(true, DialogProgressBar);
                    await Task.Delay(100);

                    // Passes the phone's current Wi-Fi address from GetIpAp together with the
                    // stored home token; a true result takes the success path.
                    if (clsVAssistant.vinculationAp(GetIpAp()
                        , clsEnvironment.HomeToken))
                    {
                        Toast.MakeText(Activity, GetString(Resource.String.VincDevLinkedTo) + " BDSmart", ToastLength.Long).Show();
                        ImgSecuence.SetImageResource(Resource.Drawable.ic_0153a);
                        // If the ping loop fails, CheckWifiConnection waits for Wi-Fi and then
                        // calls FinishVinculation itself. Otherwise registration is awaited right
                        // away.
                        if (!await CheckInternetConnectionState())
                        {
                            await CheckWifiConnection();
                        }
                        else
                        {
                            await FinishVinculation();
                        }
                    }
                    else
                    {
                        // The request returned false. The flag is cleared and the link button
                        // turns into a retry.
                        InVincProgress = false;
                        ImgSecuence.SetImageResource(Resource.Drawable.ic_0152a);
                        TVInfo.Text = GetString(Resource.String.VincDevLinkToWifiError);
                        SetButtonTitle(BtnVinculation, Resource.String.VincRetry);
                        Dm.SetDialogProgressBar(false, DialogProgressBar);
                    }
                }
                catch
                {//Get Fifi send error

                    // Any exception from the request or from the steps after it shows the same
                    // retry state as a false result, with a different image and a generic error
                    // toast.
                    InVincProgress = false;
                    ImgSecuence.SetImageResource(Resource.Drawable.ic_0150a);
                    TVInfo.Text = GetString(Resource.String.VincDevLinkToWifiError);
                    SetButtonTitle(BtnVinculation, Resource.String.VincRetry);
                    Dm.SetDialogProgressBar(false, DialogProgressBar);
                    Toast.MakeText(Activity, GetString(Resource.String.Error0), ToastLength.Long).Show();
                }
            }
            else
            {
                // On the Wi-Fi timeout the screen is refreshed from the current SSID, which
                // normally puts the user back at the connect step.
                CheckBDSmartConnection();
            }
        }

        /// <summary>
        /// Waits up to 30 seconds for registration. On success it shows a message for two seconds
        /// and moves to the next step; on failure it leaves Next enabled so the user can continue
        /// by hand.
        /// </summary>
        public async Task FinishVinculation()
        {
            Dm.SetDialogProgressBar(true, DialogProgressBar);
            Dm.ChangeDialogProgressText(Resource.Id.textViewDialogTitle, GetString(Resource.String.VincDevRegister), DialogProgressBar);
            await Task.Delay(100);
            // The argument 30 means at most 30 one-second polls in TimeToRegDevices.
            if (await TimeToRegDevices(30))
            {
                Dm.ChangeDialogProgressText(Resource.Id.textViewDialogTitle, GetString(Resource.String.VincAssistantNameChange2), DialogProgressBar);
                await Task.Delay(2000);

                // Builds the same navigation as BtnNext_Click, but also copies OneDevice to the
                // new fragment before the transaction.
                Fragment iFragment = new VincAssistant6ApEsp32();
                AndroidX.Fragment.App.FragmentManager fragmentManager = Activity.SupportFragmentManager;
                Bundle bundle = new Bundle();
                DeviceNumberFounded++;
                bundle.PutInt("device_count", DeviceNumberFounded);
                iFragment.Arguments = bundle;
                Dm.SetDialogProgressBar(false, DialogProgressBar);
                ((VincAssistant6ApEsp32)iFragment).OneDevice = OneDevice;
                FragmentTransaction ft = fragmentManager.BeginTransaction();
                ft.SetCustomAnimations(Resource.Animation.left_in, Resource.Animation.left_out, Resource.Animation.right_in, Resource.Animation.right_out);
                ft.Replace(Resource.Id.frame_container, iFragment);
                ft.AddToBackStack(nameof(VincAssistant6ApEsp32));
                ft.Commit();
            }
            else
            {
                // On a registration timeout the link button is disabled and only Next stays
                // usable.
                ImgSecuence.SetImageResource(Resource.Drawable.ic_0155a);
                TVInfo.Text = GetString(Resource.String.VincDevLinkToWifiError);
                SetButtonDisable(BtnVinculation);
                SetButtonActive(BtnNext);

                Dm.SetDialogProgressBar(false, DialogProgressBar);
            }
        }
        /// <summary>
        /// Polls "RegWinNum" in the "NewWindow" preferences on a thread-pool thread, once a second
        /// up to myTimeout times. It returns true as soon as the value is above 0; with 30 and no
        /// write, it returns false after about 30 seconds.
        /// </summary>
        public async Task<bool> TimeToRegDevices(int myTimeout)
        {
            bool Register = false;

            try
            {
                // Thread.Sleep blocks only the worker thread started by Task.Run, not the UI
                // thread.
                await Task.Run(() =>
                {
                    int total_time = myTimeout;
                    int i = 0;
                    var prefs = Application.Context.GetSharedPreferences("NewWindow", FileCreationMode.Private);
                    int num = prefs.GetInt("RegWinNum", 0);
                    for (; i < total_time; i++)
                    {
                        // The preference is re-read on each pass, so a value written by other code
                        // during the wait is picked up on the next poll.
                        if (prefs.GetInt("RegWinNum", 0) > 0)
                        {
                            Register = true;
                            break;
                        }
                        System.Threading.Thread.Sleep(1000);
                    }
                });
            }
            catch(Exception v)
            {Console.WriteLine(v.ToString()); }

            return Register;
        }

        public async Task UpdateNetworkToolbarItems()
        {
            // Refreshes the network status icons held by the host activity.
            await MainActivity.ConfigureNetworkStatusIconsAsync();
        }
        /**************** UI Manager ***********************/

        void Init(View view)
        {
            //Instances
            MainActivity = (DrawerActivityPrincipal)Activity;
            // MainActivity has just been cast from Activity, and Am needs the activity to run
            // animations.
            Am = new AnimationManager(Activity);
            //Variables
            this.HelpActive = false;
            // Help starts inactive, so ToggleBadgeHelpItem in OnCreateView shows the "off" icon.
            this.HelpSection = 6;
            //UI Elements
            LlyInfo = view.FindViewById<LinearLayout>(Resource.Id.llyinfo);
            LlyContent = view.FindViewById<LinearLayout>(Resource.Id.llycontent);
            LlyButtons = view.FindViewById<LinearLayout>(Resource.Id.llybuttons);
            ImgArrow = view.FindViewById<AppCompatImageView>(Resource.Id.imgarrow);
            ImgNumber = view.FindViewById<AppCompatImageView>(Resource.Id.imgnumer);
            RlTextInfo = view.FindViewById<RelativeLayout>(Resource.Id.rlTextContainer);
            TVStepInfo = view.FindViewById<TextView>(Resource.Id.textViewDialogTitle);
            TVInfo = view.FindViewById<TextView>(Resource.Id.tvinfo);
            ImgSecuence = view.FindViewById<AppCompatImageView>(Resource.Id.imgsecuence);
            BtnConnectAP = view.FindViewById<Button>(Resource.Id.btnconnectap);
            BtnVinculation = view.FindViewById<Button>(Resource.Id.btnvinculation);
            BtnNext = view.FindViewById<Button>(Resource.Id.buttonNext);
            BtnExit = view.FindViewById<Button>(Resource.Id.btnexit);
            //Listeners
            InitWidget();
            // Dispose removes these four handlers.
            BtnVinculation.Click += BtnVinculation_Click;
            BtnConnectAP.Click += BtnConnectAP_Click;
            BtnNext.Click += BtnNext_Click;
            BtnExit.Click += BtnExit_Click;
        }

        public void InitWidget()
        {
            try
            {
                // OneDevice chooses between the two step-number images.
                if (OneDevice)
                {
                    ImgNumber.SetImageResource(Resource.Drawable.img_ic_1);
                }
                else
                {
                    ImgNumber.SetImageResource(Resource.Drawable.img_ic_level_3);
                }
                TVStepInfo.Text = GetString(Resource.String.VincAssistantStep1);
                TVInfo.Text = GetString(Resource.String.VincAssistantNameChange1);
                // The step starts with only the connect button usable; CheckBDSmartConnection then
                // changes this to match the current network.
                SetButtonActive(BtnConnectAP);
                SetButtonDisable(BtnVinculation);
                Dm = new DialogManager(Activity);
                DialogProgressBar = Dm.CreateCustomDialogProgressBar(Resource.Layout.dialog_progress_bar_v7, Resource.Id.textViewDialogTitle, GetString(Resource.String.Loading), false);
                // Both progress dialogs come from the same layout.
                ProgressRingBar = Dm.CreateDialogProgressBar(Resource.Layout.dialog_progress_bar_v7, false);
            }
            catch(Exception e)
            {Console.WriteLine(e.ToString());}
        }
        /// <summary>
        /// Failures, such as a null Am or null views, are only logged.
        /// </summary>
        public void InitAnimationWidget()
        {
            try
            {
                Am.InitAnimationSlideInTop(ImgNumber);
                Am.InitAnimationSlideInTop(ImgArrow);
                Am.InitAnimationFadeInContainer(RlTextInfo);
            }
            catch(Exception e) { Console.WriteLine(e.Message); }
        }
        public void SetButtonActive(Button button, int stringsRef = -1)
        {
            // Activation also makes the button visible and fully opaque. This undoes the Gone that
            // CheckBDSmartConnection and CheckWifiConnection set on BtnConnectAP.
            button.Visibility = ViewStates.Visible;
            button.Enabled = true;
            button.Alpha = 1;
            button.SetBackgroundResource(Resource.Drawable.btn_selector);
            // -1 is the default that leaves the button text unchanged.
            if (stringsRef != -1)
            {
                button.Text = GetString(stringsRef);
            }
        }

        public void SetButtonDisable(Button button, int stringsRef = -1)
        {
            // Disabling changes only the enabled state and the background. Visibility and alpha
            // stay as they are.
            button.Enabled = false;
            button.SetBackgroundResource(Resource.Drawable.btn_non_active);
            if (stringsRef != -1)
            {
                button.Text = GetString(stringsRef);
            }
        }
        public void SetButtonTitle(Button button, int stringsRef)
        {
            button.Text = GetString(stringsRef);
        }

        /// <summary>
        /// Gives the content container whatever visible height of the parent is left after the info
        /// and button bars. For example, a parent of 1600 px with bars of 300 and 200 gives 1100.
        /// </summary>
        public int ComputeLayoutHeight()
        {
            // The cast needs the content container's parent to be a RelativeLayout.
            RelativeLayout parent = (RelativeLayout)LlyContent.Parent;
            Rect relS = new Rect();
            // GetLocalVisibleRect measures only the visible part, so parts clipped off screen are
            // not counted.
            parent.GetLocalVisibleRect(relS);

            int actionHeight = relS.Height();

            Rect relInfo = new Rect();
            LlyInfo.GetLocalVisibleRect(relInfo);
            int lyInfoheight = relInfo.Height();

            Rect relButon = new Rect();
            LlyButtons.GetLocalVisibleRect(relButon);
            int llybuttonHeight = relButon.Height();

            return actionHeight- lyInfoheight - llybuttonHeight;
        }

        /// <summary>
        /// Sets the screen from the current connection. On the expected access point it hides the
        /// connect button and enables linking; on any other Wi-Fi, or no Wi-Fi at all, it asks the
        /// user to connect.
        /// </summary>
        public void CheckBDSmartConnection()
        {
            if (Bralalia.Comunicaciones.ComunicacionesClase.ComprobarComunicaciones() == Bralalia.Comunicaciones.ComunicacionesClase.CONEXION_TIPO_WIFI)
            {
                // Exact, case-sensitive comparison with the hard-coded access point SSID.
                if (Bralalia.Comunicaciones.ComunicacionesClase.SSID == "BDSmart")
                {
                    TVInfo.Text = GetString(Resource.String.VincDevSelectsBDSmart);
                    ImgSecuence.SetImageResource(Resource.Drawable.ic_005a);
                    Am.InitAnimationFadeInImg(ImgSecuence);
                    SetButtonDisable(BtnConnectAP);
                    BtnConnectAP.Visibility = ViewStates.Gone;
                    SetButtonActive(BtnVinculation);
                    // This is the only place that clears the flag, so OnResume keeps re-checking
                    // until the expected SSID is seen.
                    BdSmartConnectInProgress = false;
                }
                else
                {
                    ImgSecuence.SetImageResource(Resource.Drawable.ic_0148a);
                    Am.InitAnimationFadeInImg(ImgSecuence);
                    TVInfo.Text = GetString(Resource.String.VincDevSelectsWifi);
                    // On another Wi-Fi network the user is asked to choose the device's network,
                    // and only the connect button stays active.
                    SetButtonDisable(BtnVinculation);
                    SetButtonActive(BtnConnectAP);
                }
            }
            else
            {
                ImgSecuence.SetImageResource(Resource.Drawable.ic_0148a);
                Am.InitAnimationFadeInImg(ImgSecuence);
                // Without Wi-Fi the same buttons are set, but a different instruction text is
                // shown.
                TVInfo.Text = GetString(Resource.String.VincDevSelectsBDSmart1);
                SetButtonDisable(BtnVinculation);
                SetButtonActive(BtnConnectAP);
            }
        }

        /// <summary>
        /// Pings clsEnvironment.Ip_Internet up to 20 times with a 3-second pause after each ping,
        /// so a full failure takes at least 60 seconds. It closes the progress dialog before
        /// returning.
        /// </summary>
        public async Task<bool> CheckInternetConnectionState()
        {
            Dm.ChangeDialogProgressText(Resource.Id.textViewDialogTitle, GetString(Resource.String.Loading), DialogProgressBar);
            bool result = false;
            int i = 0;
            int ConTypeTimeOut = 20;

            bool MyNewPing;
            do
            {
                MyNewPing = await Bralalia.Comunicaciones.ComunicacionesClase.TestPingAsync(clsEnvironment.Ip_Internet);
                // This waits 3 seconds on each pass without blocking the calling thread, like the
                // Task.Delay loops elsewhere in this class.
                await Task.Delay(3000);
                i++;
            } while (i != ConTypeTimeOut && (MyNewPing == false));

            // The result is true only when the loop left before the 20th pass.
            if (i < ConTypeTimeOut)
            {
                result = true;
            }
            Dm.SetDialogProgressBar(false, DialogProgressBar);
            return result;
        }

        /// <summary>
        /// Waits for a Wi-Fi profile and then finishes registration. If Wi-Fi is already present it
        /// finishes at once; otherwise it polls once a second for up to 60 seconds.
        /// </summary>
        public async Task CheckWifiConnection()
        {
            Dm.SetDialogProgressBar(true, DialogProgressBar);
            // Set here so that OnResume restarts this wait if the user leaves the app while it
            // runs.
            InInternetChecking = true;
            await Task.Delay(100);

            Bralalia.Comunicaciones.ComunicacionesClase.ComprobarComunicaciones();

            bool k = Bralalia.Comunicaciones.ComunicacionesClase.SSID == "BDSmart";

            // Only checks for a Wi-Fi profile. The SSID is not compared here.
            if (Connectivity.ConnectionProfiles.Contains(ConnectionProfile.WiFi))
            {
                SetButtonDisable(BtnConnectAP);
                BtnConnectAP.Visibility = ViewStates.Gone;
                Dm.SetDialogProgressBar(false, DialogProgressBar);
                // Cleared before FinishVinculation so that a resume during registration does not
                // start a second wait.
                InInternetChecking = false;
                await FinishVinculation();
            }
            else
            {
                int i = 0;
                int ConTypeTimeOut = 60;
                IEnumerable<ConnectionProfile> MyNewProfile;
                // Same polling pattern as in BtnVinculation_Click: read, wait one second, count,
                // and stop at 60.
                do
                {
                    MyNewProfile = Connectivity.ConnectionProfiles;
                    await Task.Delay(1000);
                    i++;
                } while (i != ConTypeTimeOut && (MyNewProfile.Contains(ConnectionProfile.WiFi) == false));

                // On timeout the UI returns the user to the connect step. Reaching Wi-Fi inside
                // the loop closes the dialog and goes on to FinishVinculation, unless a check
                // started by OnResume meanwhile already did.
                if (i == ConTypeTimeOut)
                {
                    TVInfo.Text = GetString(Resource.String.VincDevConnectError3);
                    ImgSecuence.SetImageResource(Resource.Drawable.ic_0157a);
                    SetButtonActive(BtnConnectAP);
                    SetButtonTitle(BtnConnectAP, Resource.String.VincDevConnect);
                    SetButtonDisable(BtnVinculation);
                }
                Dm.SetDialogProgressBar(false, DialogProgressBar);
                // Reads the flag again after the wait, so a check already completed meanwhile
                // through OnResume does not finish a second time.
                if (i < ConTypeTimeOut && InInternetChecking)
                {
                    InInternetChecking = false;
                    await FinishVinculation();
                }
            }
        }
        /// <summary>
        /// Shows the loading dialog, waits about 100 ms, then hides it and asks the user to connect
        /// to ssid. Both UI steps run on the UI thread through RunOnUiThread.
        /// </summary>
        async Task ConnectToWifi(string ssid, string psk, bool previouslyConnected = true)
        {
            Activity.RunOnUiThread(() =>
            {
                Dm.SetDialogProgressBar(true, DialogProgressBar);
                Dm.ChangeDialogProgressText(Resource.Id.textViewDialogTitle, GetString(Resource.String.Loading), DialogProgressBar);
            });
            await Task.Delay(100);
            Activity.RunOnUiThread(() =>
            {
                Dm.SetDialogProgressBar(false, DialogProgressBar);
                PopUpConnectDialog(ssid);
            });
        }
        public void PopUpConnectDialog(string wifiSsid)
        {
            var dialog = new Android.App.AlertDialog.Builder(Activity);
            dialog.SetTitle(GetString(Resource.String.Attention));
            // The SSID is appended directly after the message text.
            dialog.SetMessage(GetString(Resource.String.MessageC1) + wifiSsid);
            dialog.SetCancelable(true);
            dialog.SetPositiveButton(GetString(Resource.String.Accept), new EventHandler<DialogClickEventArgs>((senderAlert, args) =>
            {
                // Accepting opens the system Wi-Fi settings; dismissing the dialog does nothing.
                ConnectDeviceWifi();
            }));
            dialog.Create().Show();
        }
        public void ConnectDeviceWifi()
        {
            try
            {
                // Any failure to open the settings screen is ignored.
                StartActivity(new Intent(Android.Provider.Settings.ActionWifiSettings));
            }
            catch
            {
                // ignored
            }
        }



        /// <summary>
        /// Reads the IPv4 address of the current Wi-Fi connection and formats it as a dotted string
        /// for the link request.
        /// </summary>
        public string GetIpAp()
        {
            Android.Net.Wifi.WifiManager wf = (Android.Net.Wifi.WifiManager)Activity.GetSystemService(Context.WifiService);
            // Formatter.FormatIpAddress turns the integer held by WifiInfo into the dotted form.
            return Android.Text.Format.Formatter.FormatIpAddress(wf.ConnectionInfo.IpAddress);
        }
        
        void InitBottomToolBar(int menuId = 0)
        {
            // MainActivity is cast again, so this method does not depend on Init having run first.
            MainActivity = (DrawerActivityPrincipal)Activity;
            if (menuId != 0)
            {
                // The menu is inflated only when the help item is missing, which keeps the items
                // from being added twice when wizard steps load it again.
                if (MainActivity.BottomToolbar.Menu.FindItem(Resource.Id.mHelp) == null)
                {
                    MainActivity.BottomToolbar.InflateMenu(menuId);
                }
            }
        }
        /// <summary>
        /// True clears the stored links, resets the registration counters and returns to the
        /// settings screen. False closes the progress dialog and shows a save error toast.
        /// </summary>
        public async Task DeleteVinculationData(bool Option)
        {
            Dm.SetDialogProgressBar(true, DialogProgressBar);
            Dm.ChangeDialogProgressText(Resource.Id.textViewDialogTitle, GetString(Resource.String.ClearVinc), DialogProgressBar);

            // The toolbar icon group is removed before the branch, so both Accept and Cancel
            // remove it.
            if (MainActivity.BottomToolbar.Menu.FindItem(Resource.Id.mHelp) != null)
            {
                MainActivity.BottomToolbar.Menu.RemoveGroup(Resource.Id.group_toolbar_icons);
            }

            if (Option)
            {
                // Clears the global wizard flag, as OnDestroy does.
                if (clsEnvironment.WizardSemaphore)
                {
                    clsEnvironment.WizardSemaphore = false;
                }
                // For each vinculated id, a link to the stored Wi-Fi is added; after that,
                // clsVAssistant.clear runs on a worker thread. An empty id list skips straight to
                // the clear.
                await Task.Run(() =>
                {
                    List<string> ids = clsVAssistant.GetVinculatedIds();
                    if (ids.Count > 0)
                    {
                        foreach (var item in ids)
                        {
                            //Linker for window
                            Linkers.Ajustes.LinkerDeviceWifi.add(clsVAssistant.GetWifi(), item);
                            Console.WriteLine("LA ID WINDOW ES: {0}", item);
                        }
                    }
                    clsVAssistant.clear();
                });

                {//Reset REgister Window
                    // Removes both the global counter and the per-attempt counter, so the next
                    // wizard run starts from the default 0.
                    var prefs = Application.Context.GetSharedPreferences("NewWindow", FileCreationMode.Private);
                    var prefEditor = prefs.Edit();
                    prefEditor.Remove("RegWinNumGlobal");
                    prefEditor.Apply();
                    prefEditor.PutInt("RegWinNumGlobal", 0);

                    prefEditor.Remove("RegWinNum");
                    prefEditor.Apply();
                    prefEditor.PutInt("RegWinNum", 0);


                }

                AjustesFragmentPrincipal fragment2 = new AjustesFragmentPrincipal();
                AndroidX.Fragment.App.FragmentManager fragmentManager = Activity.SupportFragmentManager;
                // Each named back-stack entry is popped inclusively, from "Ajustes" through every
                // wizard step, so back navigation cannot return into the wizard.
                fragmentManager.PopBackStack("Ajustes", Convert.ToInt32(PopBackStackFlags.Inclusive));
                fragmentManager.PopBackStack(nameof(VincAssistant1), Convert.ToInt32(PopBackStackFlags.Inclusive));
                fragmentManager.PopBackStack(nameof(VincAssistant2), Convert.ToInt32(PopBackStackFlags.Inclusive));
                fragmentManager.PopBackStack(nameof(VincAssistant2ApEsp32), Convert.ToInt32(PopBackStackFlags.Inclusive));
                fragmentManager.PopBackStack(nameof(VincAssistant3ApEsp32), Convert.ToInt32(PopBackStackFlags.Inclusive));
                fragmentManager.PopBackStack(nameof(VincAssistant3bApEsp32), Convert.ToInt32(PopBackStackFlags.Inclusive));
                fragmentManager.PopBackStack(nameof(VincAssistant4ApEsp32), Convert.ToInt32(PopBackStackFlags.Inclusive));
                fragmentManager.PopBackStack(nameof(VincAssistant5ApEsp32), Convert.ToInt32(PopBackStackFlags.Inclusive));
                Dm.SetDialogProgressBar(false, DialogProgressBar);

                // Then adds a fresh settings fragment in Resource.Id.FragmentContainer under the
                // name "Ajustes", which the next exit pops again.
                FragmentTransaction fragmentTransaction = fragmentManager.BeginTransaction();
                fragmentTransaction.SetCustomAnimations(Resource.Animation.right_in, Resource.Animation.right_out, Resource.Animation.right_in, Resource.Animation.right_out);
                fragmentTransaction.Replace(Resource.Id.FragmentContainer, fragment2);
                fragmentTransaction.AddToBackStack("Ajustes");
                fragmentTransaction.Commit();
            }
            else
            {
                try
                {
                    // Cancel only closes the progress dialog and shows the toast; the link data is
                    // kept.
                    Dm.SetDialogProgressBar(false, DialogProgressBar);
                    Toast.MakeText(Activity, GetString(Resource.String.VincDevSaveWifiError), ToastLength.Long).Show();
                }
                catch
                {
                    // ignored
                }
            }
        }

        /// <summary>
        /// Changes the help icon only when the help item exists in the bottom toolbar menu.
        /// </summary>
        void ToggleBadgeHelpItem(bool helpActive)
        {

            if (MainActivity.BottomToolbar.Menu.FindItem(Resource.Id.mHelp) != null)
            {
                if (helpActive)
                {
                    MainActivity.BottomToolbar.Menu.FindItem(Resource.Id.mHelp).SetIcon(Resource.Drawable.ic_help_on);
                }
                else
                {
                    MainActivity.BottomToolbar.Menu.FindItem(Resource.Id.mHelp).SetIcon(Resource.Drawable.ic_help_off);
                }
            }
        }
        /********************* POP UP *************************/
        public void Dispose()
        {
            // The click handlers are removed first, so no click reaches this fragment's handlers
            // after teardown.
            try
            {
                // UI Actions
                BtnConnectAP.Click -= BtnConnectAP_Click;
                BtnVinculation.Click -= BtnVinculation_Click;
                BtnNext.Click -= BtnNext_Click;
                BtnExit.Click -= BtnExit_Click;
            }
            catch
            {
                // ignored
            }

            // The view and dialog references are dropped so this fragment no longer keeps them
            // reachable.
            try
            {
                //Layout UI Elements
                LlyInfo = null;
                LlyContent = null;
                LlyButtons = null;
                ImgArrow = null;
                ImgNumber = null;
                RlTextInfo = null;
                TVStepInfo = null;
                TVInfo = null;
                BtnConnectAP = null;
                BtnVinculation = null;
                BtnExit = null;
                //Utils
                DialogProgressBar = null;
                ProgressRingBar = null;
                CDialog = null;
            }
            catch
            {
                // ignored
            }
            // Java Obj elements
            try
            {
                //Layout UI Elements
                LlyInfo.Dispose();
                LlyContent.Dispose();
                LlyButtons.Dispose();
                ImgArrow.Dispose();
                ImgNumber.Dispose();
                RlTextInfo.Dispose();
                TVStepInfo.Dispose();
                TVInfo.Dispose();
                BtnConnectAP.Dispose();
                BtnVinculation.Dispose();
                BtnExit.Dispose();
                //Utils
                DialogProgressBar.Dispose();
                ProgressRingBar.Dispose();
                CDialog.Dispose();
            }
            catch
            {
                // ignored
            }
            // Requests a full garbage collection after the references are released.
            GC.Collect();
        }
    }
}
