/*
 * Runs one step of the ESP32 pairing wizard. It guides the user from the device access point to
 * the home WiFi, scans that network for devices, requests the control link, and hands the number
 * of devices found to the next wizard fragment. OnResume ties the flow together: flags set by the
 * button handlers (HomeWifiConnectInProgress, InVincProgress, InInternetChecking) decide which
 * connection check runs when the user returns from the system WiFi settings. Registration progress
 * is read from the "NewWindow" shared preferences, which this fragment resets before linking and
 * again when the wizard is left.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.NetworkInformation;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Net.Wifi;
using Android.OS;
using Android.Text.Format;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.Widget;
using AndroidX.Fragment.App;
using Bralalia.Comunicaciones;
using Bralalia.Linkers.Ajustes;
using Bralalia.Linkers.Ajustes.Configurador.Esp32;
using Bralalia.Principal;
using Bralalia.Principal.Utils;
using Core.Communications.Vinculation;
using Core.Environment;
using Core.Errors;
using Core.Union.LinkControl;
using Xamarin.Essentials;
using Fragment = AndroidX.Fragment.App.Fragment;
using FragmentManager = AndroidX.Fragment.App.FragmentManager;
using FragmentTransaction = AndroidX.Fragment.App.FragmentTransaction;

namespace Bralalia.Ajustes.Vinculation
{
    /// <summary>
    /// Instance of the assistant to configure BDSmart devices that have ESP32 microcontroller.
    /// </summary>
    class VincAssistant4ApEsp32 : AndroidX.Fragment.App.Fragment, IToolBarListener
    {
        #region Widget pointers
        public LinearLayout LlyInfo;
        public LinearLayout LlyContent;
        public LinearLayout LlyButtons;
        public AppCompatImageView ImgArrow;
        public AppCompatImageView ImgNumber;
        public RelativeLayout RlTextInfo;
        public TextView TVStepInfo;
        public TextView TVInfo;
        public LinearLayout LinearScanned;
        public TextView TVNumberScanned;
        public AppCompatImageView ImgSecuence;
        public Button BtnConnectAP;
        public Button BtnConnectWifi;
        public Button BtnScan;
        public Button Btn2ndScan;
        public Button BtnReScan;
        public Button BtnVinculation;
        public Button BtnExit;
        #endregion

        #region Class members
        /// <summary>
        /// Set from the IP count after the ping scan succeeds, and passed to the next fragment as
        /// "device_found". A failed scan leaves it unchanged, so the info text then shows the
        /// previous count.
        /// </summary>
        public int DeviceNumberFounded;
        public int DeviceNumberRegistered;
        public ArrayAdapter<string> adapter;
        /// <summary>
        /// Holds the first three octets of the phone's address, with a trailing dot, as produced by
        /// GetIpBase. It is filled only when the phone is on the expected home network, and
        /// Btn2ndScan_Click passes it to the ping scan.
        /// </summary>
        public string IpBase;

        public View rootView;
        /// <summary>
        /// The host activity, cast in Init and again in InitBottomToolBar. The bottom toolbar and
        /// the network status icons are reached through it, so the fragment must be hosted by
        /// DrawerActivityPrincipal or the cast throws.
        /// </summary>
        public DrawerActivityPrincipal MainActivity;

        public AnimationManager Am;
        /// <summary>
        /// Created in InitWidget. Every show, hide and text change of the progress dialog goes
        /// through it, together with DialogProgressBar.
        /// </summary>
        public DialogManager Dm;

        public Android.App.Dialog DialogProgressBar;
        public Android.App.Dialog DialogProgressBarIni;
        public Android.App.AlertDialog.Builder CDialog;

        /// <summary>
        /// Set in OnPause and cleared at the end of OnResume. The network toolbar icons are
        /// therefore refreshed only on a resume that did not follow a pause, such as the first
        /// display, and not on the return from the WiFi settings screen.
        /// </summary>
        public bool FromBackGround;
        /// <summary>
        /// When true, OnResume checks the home network instead of the device access point. It is
        /// set by BtnConnectWifi_Click and by UpdateInitInfoOnScreen(true), and cleared by
        /// CheckHomeWifiConnection once the home SSID matches.
        /// </summary>
        public bool HomeWifiConnectInProgress;
        /// <summary>
        /// Set when the home network or the internet could not be confirmed after linking. While it
        /// is set, every OnResume runs CheckInternetConnection, until that call succeeds and clears
        /// the flag.
        /// </summary>
        public bool InInternetChecking;
        /// <summary>
        /// True while a scan or link request runs. While it is set, OnResume skips both SSID
        /// checks, so they cannot change the buttons in the middle of the operation.
        /// </summary>
        public bool InVincProgress;
        /// <summary>
        /// Status of the help button.
        /// </summary>
        public bool HelpActive;

        private List<string> Ips;
        /// <summary>
        /// Section that is related to the help fragment.
        /// </summary>
        public int HelpSection;
        #endregion

        #region Fragment Lifecycle
        public VincAssistant4ApEsp32()
        {
        }

        /// <summary>
        /// OnCreate is called when a fragment is first created.
        /// </summary>
        /// <param name="savedInstanceState"></param>
        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            Activity.RequestedOrientation = Android.Content.PM.ScreenOrientation.Portrait;
            Activity.Title = GetString(Resource.String.ajustes_CampoVinculacion);
        }

        /// <summary>
        /// OnCreateView is called when a fragment instantiates its user interface.
        /// </summary>
        /// <param name="inflater"></param>
        /// <param name="container"></param>
        /// <param name="savedInstanceState"></param>
        /// <returns></returns>
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            try
            {
                rootView = inflater.Inflate(Resource.Layout.AjustesVincAssistantApEsp32, container, false);
                Activity.Title = GetString(Resource.String.ajustes_CampoVinculacion);
                // Keeps the display awake while the user walks through the pairing steps.
                DeviceDisplay.KeepScreenOn = true;

                Init(rootView);

                // The content height can only be measured after layout. If the view is already
                // attached, a one-shot GlobalLayout handler is added now; otherwise that handler
                // is added from the attach event.
                if (LlyContent.IsAttachedToWindow)
                {
                    LlyContent.ViewTreeObserver.GlobalLayout += OnContentContainerLayout;
                }
                else
                {
                    LlyContent.ViewAttachedToWindow += OnContentAttachedToWindow;
                }

                // The help menu is inflated only when it is missing. The badge then turns red,
                // because Init has just set HelpActive to true.
                InitBottomToolBar(Resource.Menu.toolbar_bottom_menu);
                ToggleBadgeHelpItem(HelpActive);
                
                return rootView;
            }
            catch
            {
                // Any failure while building the view shows a toast with the screen title and
                // returns whatever rootView holds. That may be null if inflation itself failed.
                Toast.MakeText(Activity, GetString(Resource.String.ajustes_CampoVinculacion), ToastLength.Long).Show();
                return rootView;
            }
        }

        /// <summary>
        /// OnStart is called immediately after a fragment is created and after OnResume().
        /// </summary>
        public override void OnStart()
        {
            base.OnStart();
        }

        /// <summary>
        /// OnResume is called immediately after a fragment is created and after OnStart().
        /// </summary>
        public override async void OnResume()
        {
            base.OnResume();

            // Skipped while a scan or link request is in progress. Otherwise
            // HomeWifiConnectInProgress chooses the check: the device access point ("BDSmart")
            // before the first scan, or the home network after the user has been sent to the WiFi
            // settings for it.
            if (!InVincProgress)
            {
                if (!HomeWifiConnectInProgress)
                {
                    CheckBDSmartConnection();
                }
                else
                {
                    CheckHomeWifiConnection();
                }
            }

            // Runs after the SSID checks. While the post-link internet check is still pending,
            // each return to the fragment retries it and may move on to the next wizard fragment.
            if (InInternetChecking)
            {
                await CheckInternetConnection();
            }

            InitAnimationWidget();

            // FromBackGround is true only after OnPause, so returning from the settings screen
            // skips this toolbar refresh. It is cleared below so that the next resume without a
            // pause refreshes again.
            if (!FromBackGround)
            {
                await UpdateNetworkToolbarItems();
            }

            FromBackGround = false;
        }

        /// <summary>
        /// OnPause is called when an activity that is hosting the fragment is being switched out.
        /// At this point the user's final input is saved. OnResume() occurs again afterwards if
        /// the user returns to the activity.
        /// </summary>
        public override void OnPause()
        {
            base.OnPause();
            // Marks that the next OnResume follows a pause, for example after the WiFi settings
            // activity was opened.
            FromBackGround = true;
        }

        /// <summary>
        /// OnStop is called when an activity that is hosting the fragment is stopped.
        /// </summary>
        public override void OnStop()
        {
            base.OnStop();
        }

        /// <summary>
        /// OnDestroy of the fragment.
        /// </summary>
        public override void OnDestroy()
        {
            try
            {
                base.OnDestroy();

                // Releases the wizard flag when the fragment goes away, so the wizard can be
                // started again.
                if (clsEnvironment.WizardSemaphore)
                {
                    clsEnvironment.WizardSemaphore = false;
                }

                // Unhooks the button handlers and drops the widget references held in fields.
                Dispose();
            }
            catch { }
        }
        #endregion

        #region ToolBars
        public void ToolbarBottom_MenuItemClick(object sender, AndroidX.AppCompat.Widget.Toolbar.MenuItemClickEventArgs e)
        {
            // Only the help item is handled here; any other item id is ignored.
            if (e.Item.ItemId == Resource.Id.BottomMenuHelp)
            {
                try
                {
                    FragmentManager fm = Activity.SupportFragmentManager;
                    FragmentTransaction ft = fm.BeginTransaction();
                    // Removing a previous "dialog" fragment in the same transaction keeps a single
                    // help dialog on screen. AddToBackStack(null) makes Back dismiss it.
                    Fragment prev = fm.FindFragmentByTag("dialog");
                    if (prev != null)
                    {
                        ft.Remove(prev);
                    }
                    ft.AddToBackStack(null);
                    // Create and show the dialog.
                    DialogFragmentHelp newFragment = DialogFragmentHelp.NewInstance(null);
                    newFragment.Section = HelpSection;
                    // The help dialog is opened in offline mode, because during pairing the phone
                    // may be on the device access point without internet.
                    newFragment.Offline = true;
                    newFragment.Show(ft, "dialog");

                    // Change bottom toolbar help icon
                    MainActivity.BottomToolbar.Menu.FindItem(Resource.Id.BottomMenuHelp).SetIcon(Resource.Drawable.ic_help_toolbar_filled);
                }
                catch { }
            }
        }
        #endregion

        #region Events
        /// <summary>
        /// Recalculate container height.
        /// </summary>
        /// <param name="sender">The object that has made the event call.</param>
        /// <param name="args"></param>
        private void OnContentContainerLayout(object sender, EventArgs args)
        {
            ViewTreeObserver viewTreeObserver = (ViewTreeObserver)sender;
            // The handler removes itself on the first call, so the height is computed once. The
            // IsAlive check is needed because a dead ViewTreeObserver throws on any use.
            if (viewTreeObserver.IsAlive)
            {
                viewTreeObserver.GlobalLayout -= OnContentContainerLayout;
            }
            
            // Gives the middle container the space left between the step header and the button bar
            // (see ComputeLayoutHeight), then asks for a new layout pass so the height takes
            // effect.
            LlyContent.LayoutParameters.Height = ComputeLayoutHeight();
            LlyContent.RequestLayout();
        }

        /// <summary>
        /// Recalculate container height.
        /// </summary>
        /// <param name="sender">The object that has made the event call.</param>
        /// <param name="args"></param>
        private void OnContentAttachedToWindow(object sender, View.ViewAttachedToWindowEventArgs args)
        {
            View view = args.AttachedView;
            // One-shot handler: it unhooks itself and moves on to waiting for the first global
            // layout of the now attached view.
            view.ViewAttachedToWindow -= OnContentAttachedToWindow;
            view.ViewTreeObserver.GlobalLayout += OnContentContainerLayout;
        }

        /// <summary>
        /// Open the WiFi configuration screen.
        /// </summary>
        /// <param name="sender">The object that has made the event call.</param>
        /// <param name="e"></param>
        private void BtnConnectAP_Click(object sender, EventArgs e)
        {
            // Unlike BtnConnectWifi_Click, this does not set HomeWifiConnectInProgress. When the
            // user comes back, OnResume runs CheckBDSmartConnection again, which shows BtnScan
            // once the phone is on "BDSmart".
            Intent intent = new Intent(Android.Provider.Settings.ActionWifiSettings);
            StartActivity(intent);
        }

        /// <summary>
        /// Init the scanning of ESP32 devices connected to a BDSmart AP.
        /// </summary>
        /// <param name="sender">The object that has made the event call.</param>
        /// <param name="e"></param>
        private async void BtnScan_Click(object sender, EventArgs e)
        {
            try
            {
                // Set first, so that an OnResume during the awaits below does not re-run the SSID
                // checks.
                InVincProgress = true;
                Dm.SetDialogProgressBar(true, DialogProgressBar);

                // Check profiles with 1 second sleep and wifi profile if it is.
                int i = 0; // Counter to init link.
                // The loop reads the profiles, waits one second and increments i, until WiFi
                // appears or i reaches 60. If WiFi is present at the first read, the loop stops
                // with i = 1. If it never appears, the loop stops after 60 seconds with i = 60.
                int ConTypeTimeOut = 60; //One minute time out.
                IEnumerable<ConnectionProfile> MyNewProfile;
                do
                {
                    MyNewProfile = Connectivity.ConnectionProfiles;
                    if (MyNewProfile.Contains(ConnectionProfile.WiFi))
                    {
                        System.Console.WriteLine("Tipo de red: true");
                    }
                    else
                    {
                        System.Console.WriteLine("Tipo de red: false");
                    }

                    System.Console.WriteLine("Iteración: {0}", i);
                    await Task.Delay(1000);
                    i++;
                } while (i != ConTypeTimeOut && !MyNewProfile.Contains(ConnectionProfile.WiFi));

                // Request control link between the mobile device and bdsmart.
                if (i < ConTypeTimeOut)
                {
                    await LinkerUnionEsp32.execute();
                }

                Dm.SetDialogProgressBar(false, DialogProgressBar);

                // Launch an alert dialog to advise user about actions in products to complete scanning'
                CDialog = new Android.App.AlertDialog.Builder(Activity);
                CDialog.SetTitle(GetString(Resource.String.msgDialogTitleInformation));
                CDialog.SetMessage(GetString(Resource.String.VincAssistant_MessageDialog2));
                CDialog.SetCancelable(true);

                CDialog.SetPositiveButton(Resource.String.msgDialogButtonOkGo, async delegate
                {
                    await UpdateInitInfoOnScreen(true);
                });

                CDialog.SetNegativeButton(Resource.String.msgDialogButtonCancel, async delegate
                {
                    await UpdateInitInfoOnScreen(false);
                });

                CDialog.Create().Show();
                // The catch clears the flag too, so OnResume runs the connection checks again
                // after a failure here.
                InVincProgress = false;
            }
            catch (System.Exception ex)
            {
                System.Console.WriteLine(ex.ToString());
                Dm.SetDialogProgressBar(false, DialogProgressBar);
                InVincProgress = false;
                Toast.MakeText(Activity, clsErrorCode.getErrorMessage(751), ToastLength.Long).Show();
            }
        }

        /// <summary>
        /// Open the WiFi configuration screen.
        /// </summary>
        /// <param name="sender">The object that has made the event call.</param>
        /// <param name="e"></param>
        private void BtnConnectWifi_Click(object sender, EventArgs e)
        {
            // Set before leaving, so that the OnResume after the settings screen runs
            // CheckHomeWifiConnection instead of the access point check.
            HomeWifiConnectInProgress = true;

            Intent intent = new Intent(Android.Provider.Settings.ActionWifiSettings);
            StartActivity(intent);
        }

        /// <summary>
        /// Init the scanning in order to found the ESP32 devices connected to the 
        /// WiFi SSID.
        /// </summary>
        /// <param name="sender">The object that has made the event call.</param>
        /// <param name="e"></param>
        private async void Btn2ndScan_Click(object sender, EventArgs e)
        {
            try
            {
                InVincProgress = true;
                Dm.SetDialogProgressBar(true, DialogProgressBar);
                // The one-second pause below runs with the progress text visible, before the scan
                // starts.
                Dm.ChangeDialogProgressText(Resource.Id.DLGCP_Text, GetString(Resource.String.msgDialogScanIps), DialogProgressBar);
                await Task.Delay(1000);

                // The scan runs over the subnet prefix stored in IpBase. When it reports success,
                // the number of IPs kept by clsVAssistant becomes the found-device count.
                if (clsVAssistant.scanPing(IpBase))
                {
                    DeviceNumberFounded = clsVAssistant.GetIps().Count();
                    if (DeviceNumberFounded > 0)
                    {
                        // Devices were found: the scan button is replaced by the rescan button,
                        // and the vinculation button becomes usable.
                        ImgSecuence.Visibility = ViewStates.Gone;
                        Btn2ndScan.Visibility = ViewStates.Gone;
                        BtnReScan.Visibility = ViewStates.Visible;
                        BtnReScan.SetBackgroundResource(Resource.Drawable.boton);
                        SetButtonActive(BtnVinculation, -1);
                        TVInfo.Text = GetString(Resource.String.VincAssistant_MessageDialog5);
                    }
                    else
                    {
                        // Zero devices, or a failed scan, only changes the message. BtnVinculation
                        // stays disabled, so the user can only scan again.
                        ImgSecuence.Visibility = ViewStates.Gone;
                        TVInfo.Text = GetString(Resource.String.VincAssistant_MessageDialog6);
                    }
                }
                else
                {
                    ImgSecuence.Visibility = ViewStates.Gone;
                    TVInfo.Text = GetString(Resource.String.VincAssistant_MessageDialog6);
                }
                // The final text puts the count in front of the chosen message. With 3 devices it
                // reads: MessageDialog2b, then "3", then MessageDialog3b, then the MessageDialog5
                // text.
                TVInfo.Text = GetString(Resource.String.VincAssistant_MessageDialog2b) + " " + DeviceNumberFounded.ToString() + " " + GetString(Resource.String.VincAssistant_MessageDialog3b) + " " + TVInfo.Text;
                LinearScanned.Visibility = ViewStates.Visible;
                Am.InitAnimationFadeInContainer(LinearScanned);
                TVNumberScanned.Text = DeviceNumberFounded.ToString();

                Dm.SetDialogProgressBar(false, DialogProgressBar);
                InVincProgress = false;
            }
            catch (System.Exception ex)
            {
                System.Console.WriteLine(ex.ToString());
                Dm.SetDialogProgressBar(false, DialogProgressBar);
                InVincProgress = false;
                Toast.MakeText(Activity, clsErrorCode.getErrorMessage(751), ToastLength.Long).Show();
            }
        }

        /// <summary>
        /// Close assistant asking about.
        /// </summary>
        /// <param name="sender">The object that has made the event call.</param>
        /// <param name="e"></param>
        private void BtnExit_Click(object sender, EventArgs e)
        {
            // Both dialog answers go to DeleteVinculationData. OK saves and leaves the wizard;
            // Cancel only shows a toast and stays.
            CDialog = new Android.App.AlertDialog.Builder(Activity);
            CDialog.SetTitle(GetString(Resource.String.msgDialogTitleInformation));
            CDialog.SetMessage(GetString(Resource.String.ajustes_message_exit_VincAssistant));
            CDialog.SetCancelable(true);

            CDialog.SetPositiveButton(Resource.String.msgDialogButtonOkGo, async delegate
            {
                await DeleteVinculationData(true);
            });

            CDialog.SetNegativeButton(Resource.String.msgDialogButtonCancel, async delegate
            {
                await DeleteVinculationData(false);
            });

            CDialog.Create().Show();
        }

        /// <summary>
        /// Start the vinculation for each ip that has been scanned.
        /// </summary>
        /// <param name="sender">The object that has made the event call.</param>
        /// <param name="e"></param>
        private async void BtnVinculation_Click(object sender, EventArgs e)
        {
            try
            {
                // The progress dialog stays up through the link request, the SSID check and the
                // registration wait. Each return path below hides it again.
                Dm.SetDialogProgressBar(true, DialogProgressBar);
                Dm.ChangeDialogProgressText(Resource.Id.DLGCP_Text, GetString(Resource.String.msgDialogWaitWifiLinker), DialogProgressBar);
                InVincProgress = true;

                // Delete vinculation register space (Set registry count to 0)
                ISharedPreferencesEditor editor = Android.App.Application.Context.GetSharedPreferences("NewWindow", FileCreationMode.Private).Edit();
                editor.Remove("RegWinNumGlobal");
                editor.Apply();
                editor.PutInt("RegWinNumGlobal", 0);

                editor.Remove("RegWinNum");
                editor.Apply();
                editor.PutInt("RegWinNum", 0);

                await Task.Delay(100);

                // Step 1: Wifi link
                bool RequestUnionState = false;
                ComunicacionesClase.ComprobarComunicaciones();

                // Same one-minute WiFi poll as in BtnScan_Click, without the console output. The
                // link is requested only if WiFi appeared before i reached 60.
                int i = 0; // Inicializar contador para iniciar el enlace.
                int ConTypeTimeOut = 60; //Tiempo de espera de un minuto.
                IEnumerable<ConnectionProfile> MyNewProfile;
                do
                {
                    MyNewProfile = Connectivity.ConnectionProfiles;
                    await Task.Delay(1000);
                    i++;
                } while (i != ConTypeTimeOut && !MyNewProfile.Contains(ConnectionProfile.WiFi));

                // Request control link with the mobile device.
                if (i < ConTypeTimeOut)
                {
                    // localRequest(true) reports whether the control link was obtained. On
                    // failure, RequestUnionState stays false and the error text comes from
                    // LinkerUnionEsp32.Error_Message.
                    RequestUnionState = await LinkerUnionEsp32.localRequest(true);
                }

                if (!RequestUnionState)
                {
                    Dm.SetDialogProgressBar(false, DialogProgressBar);
                    InVincProgress = false;
                    TVInfo.Text = GetString(Resource.String.VincAssistant_MessageDialog7);
                    Toast.MakeText(Activity, LinkerUnionEsp32.Error_Message, ToastLength.Long).Show();
                    return;
                }
                Dm.ChangeDialogProgressText(Resource.Id.DLGCP_Text, GetString(Resource.String.msgDialogWaitWifiCheck), DialogProgressBar);

                // After linking, the phone must be on the home network stored by clsVAssistant. If
                // it is not, the screen goes back to the connect-to-WiFi step and the method
                // returns without waiting for registration.
                if (ComunicacionesClase.SSID != clsVAssistant.GetWifi().SSID)
                {
                    Dm.SetDialogProgressBar(false, DialogProgressBar);
                    // InVincProgress stays true on this path. On return, OnResume therefore skips
                    // the SSID checks and runs only CheckInternetConnection, because this flag is
                    // now set.
                    InInternetChecking = true;
                    TVInfo.Text = GetString(Resource.String.VincAssistant_MessageDialog1);
                    Am.InitAnimationFadeOutContainer(LinearScanned);
                    LinearScanned.Visibility = ViewStates.Gone;
                    ImgSecuence.Visibility = ViewStates.Visible;
                    ImgSecuence.SetImageResource(Resource.Drawable.group_67);

                    SetButtonActive(BtnConnectWifi, -1);
                    SetButtonDisable(BtnVinculation, -1);

                    return;
                }

                InInternetChecking = false;
                Dm.ChangeDialogProgressText(Resource.Id.DLGCP_Text, GetString(Resource.String.msgDialogWaitWatson), DialogProgressBar);

                // Waits up to one second per connected link for the devices to register. A false
                // result lets the user choose between moving on anyway (OK) and staying here
                // (Cancel).
                if (!await TimeToRegDevices())
                {
                    Dm.SetDialogProgressBar(false, DialogProgressBar);

                    // Launch an alert dialog to advise user about actions in products to complete scanning'
                    CDialog = new Android.App.AlertDialog.Builder(Activity);
                    CDialog.SetTitle(GetString(Resource.String.msgDialogTitleInformation));
                    CDialog.SetMessage(GetString(Resource.String.vincAssistant_messageSearcDevices));
                    CDialog.SetCancelable(true);

                    CDialog.SetPositiveButton(Resource.String.msgDialogButtonOkGo, (senderAlert, args) =>
                    {
                        UpdateVincInfoOnScreen(true);
                    });

                    CDialog.SetNegativeButton(Resource.String.msgDialogButtonCancel, (senderAlert, args) =>
                    {
                        UpdateVincInfoOnScreen(false);
                    });

                    CDialog.Create().Show();
                    InVincProgress = false;

                    return;
                }

                Dm.SetDialogProgressBar(false, DialogProgressBar);

                // Registration succeeded: LoadNextAsisstantFragment clears InVincProgress and
                // opens the next wizard step.
                LoadNextAsisstantFragment();
            }
            catch (System.Exception ex)
            {
                System.Console.WriteLine(ex.ToString());
                Dm.SetDialogProgressBar(false, DialogProgressBar);
                InVincProgress = false;
                Toast.MakeText(Activity, clsErrorCode.getErrorMessage(751), ToastLength.Long).Show();
            }
        }
        #endregion

        #region Methods
        public void LoadNextAsisstantFragment()
        {

            // The progress dialog is shown and hidden within this synchronous method, around
            // building the next fragment.
            Dm.SetDialogProgressBar(true, DialogProgressBar);
            Dm.ChangeDialogProgressText(Resource.Id.DLGCP_Text, GetString(Resource.String.msgDialogWaitProducts), DialogProgressBar);

            // Create new fragment and transaction
            Fragment Nextfragment = new VincAssistant5ApEsp32();
            FragmentManager frgmtManager = Activity.SupportFragmentManager;

            // Passes the found-device count to VincAssistant5ApEsp32 under the key "device_found";
            // 0 if no scan has run yet.
            Bundle bundle = new Bundle();
            bundle.PutInt("device_found", DeviceNumberFounded);
            Nextfragment.Arguments = bundle;

            Dm.SetDialogProgressBar(false, DialogProgressBar);

            // Cleared before the transaction. This is the normal way the linking flag ends on a
            // successful path.
            InVincProgress = false;

            // Slides right to left on the way forward and left to right on Back. The
            // "VincAssistant5ApEsp32" back stack name is also one of the names popped when the
            // wizard is exited.
            FragmentTransaction fragmentTransaction = frgmtManager.BeginTransaction();
            fragmentTransaction.SetCustomAnimations(Resource.Animation.slide_in_right, Resource.Animation.slide_out_left, Resource.Animation.slide_in_left, Resource.Animation.slide_out_right);
            fragmentTransaction.Replace(Resource.Id.activity_container, Nextfragment);
            fragmentTransaction.AddToBackStack("VincAssistant5ApEsp32");
            fragmentTransaction.Commit();
        }

        public async Task UpdateNetworkToolbarItems()
        {
            await MainActivity.ConfigureNetworkStatusIconsAsync();
        }

        /// <summary>
        /// Instance all the elements in the fragment.
        /// </summary>
        /// <param name="view"></param>
        private void Init(View view)
        {
            try
            {
                // Widgets are looked up before InitWidget, which uses them, and the click handlers
                // are attached last. Any exception is only logged, which can leave some fields
                // null.
                MainActivity = (DrawerActivityPrincipal)Activity;
                Am = new AnimationManager(Activity);
                // HelpActive true makes OnCreateView show the red help badge on first display.
                HelpActive = true;
                HelpSection = 8;

                LlyInfo = view.FindViewById<LinearLayout>(Resource.Id.LLStep);
                LlyContent = view.FindViewById<LinearLayout>(Resource.Id.LLAssistContent);
                LlyButtons = view.FindViewById<LinearLayout>(Resource.Id.LLAssistButtons);

                ImgArrow = view.FindViewById<AppCompatImageView>(Resource.Id.Img_Arrow);
                ImgNumber = view.FindViewById<AppCompatImageView>(Resource.Id.Img_Number);

                RlTextInfo = view.FindViewById<RelativeLayout>(Resource.Id.RLTextInfo);
                TVStepInfo = view.FindViewById<TextView>(Resource.Id.TV_Step);

                TVInfo = view.FindViewById<TextView>(Resource.Id.TVInfoContent);
                LinearScanned = view.FindViewById<LinearLayout>(Resource.Id.LinearScanned);
                TVNumberScanned = view.FindViewById<TextView>(Resource.Id.TVNumberScanned);
                ImgSecuence = view.FindViewById<AppCompatImageView>(Resource.Id.Img_Lock);


                BtnConnectAP = view.FindViewById<Button>(Resource.Id.Btn_ConnectAP);
                BtnConnectWifi = view.FindViewById<Button>(Resource.Id.Btn_ConnectWifi);
                BtnScan = view.FindViewById<Button>(Resource.Id.Btn_ScanDevices);
                Btn2ndScan = view.FindViewById<Button>(Resource.Id.Btn_2ndScan);
                BtnReScan = view.FindViewById<Button>(Resource.Id.Btn_ScanDevicesAgain);
                BtnVinculation = view.FindViewById<Button>(Resource.Id.Btn_Vinculation);
                BtnExit = view.FindViewById<Button>(Resource.Id.Btn_Exit);

                // Also creates Dm and the progress dialogs, so it must run before any handler or
                // OnResume touches DialogProgressBar.
                InitWidget();

                BtnConnectAP.Click += BtnConnectAP_Click;
                BtnConnectWifi.Click += BtnConnectWifi_Click;
                BtnScan.Click += BtnScan_Click;
                Btn2ndScan.Click += Btn2ndScan_Click;
                // Rescan reuses the second-scan handler, so both buttons run the same ping scan
                // with the same IpBase.
                BtnReScan.Click += Btn2ndScan_Click;
                BtnVinculation.Click += BtnVinculation_Click;
                BtnExit.Click += BtnExit_Click;
            }
            catch (System.Exception ex)
            {
                System.Console.WriteLine(ex.ToString());
            }
        }

        /// <summary>
        /// Initialize only text and visibility of widgets.
        /// </summary>
        public void InitWidget()
        {
            // Shows this screen as step six of the wizard.
            ImgNumber.SetImageResource(Resource.Drawable.number_6);
            TVStepInfo.Text = GetString(Resource.String.VincAssistant_Step6);

            BtnConnectAP.Visibility = ViewStates.Visible;
            BtnConnectAP.SetBackgroundResource(Resource.Drawable.boton);

            BtnScan.Visibility = ViewStates.Gone;
            BtnConnectWifi.Visibility = ViewStates.Gone;
            Btn2ndScan.Visibility = ViewStates.Gone;

            // Vinculation starts dimmed and disabled. Only a scan that finds devices enables it,
            // through SetButtonActive.
            BtnVinculation.Enabled = false;
            BtnVinculation.Alpha = 0.4f;

            // The two progress dialogs are built from the same layout and text. Every call in this
            // fragment shows and hides DialogProgressBar.
            Dm = new DialogManager(Activity);
            DialogProgressBar = Dm.CreateCustomDialogProgressBar(Resource.Layout.activity_progress, Resource.Id.DLGCP_Text, GetString(Resource.String.msgDialogConfigurationLoading), false);
            DialogProgressBarIni = Dm.CreateCustomDialogProgressBar(Resource.Layout.activity_progress, Resource.Id.DLGCP_Text, GetString(Resource.String.msgDialogConfigurationLoading), false);
        }

        /// <summary>
        /// Animate some widgets.
        /// </summary>
        private void InitAnimationWidget()
        {
            try
            {
                // Replays the entry animations on every OnResume, not only on the first display.
                Am.InitAnimationSlideInTop(ImgNumber);
                Am.InitAnimationSlideInTop(ImgArrow);
                Am.InitAnimationFadeInContainer(RlTextInfo);
                Am.InitAnimationFadeInImg(ImgSecuence);
            }
            catch (System.Exception ex)
            {
                System.Console.WriteLine(ex.ToString());
            }

        }

        /// <summary>
        /// Common method to set active a button when it is used.
        /// </summary>
        /// <param name="button">Button that will be updated.</param>
        /// <param name="stringsRef">String reference for the new button text.</param>
        public void SetButtonActive(Button button, int stringsRef = -1)
        {
            // Makes the button visible, enabled, fully opaque and in the normal style. This undoes
            // the 0.4 alpha and gray style set elsewhere.
            button.Visibility = ViewStates.Visible;
            button.Enabled = true;
            button.Alpha = 1;
            button.SetBackgroundResource(Resource.Drawable.boton);

            // -1 means keep the current text; any other value is used as a string resource id.
            if (stringsRef != -1)
            {
                button.Text = GetString(stringsRef);
            }
        }

        /// <summary>
        /// Common method to set disable a button when it is not used.
        /// </summary>
        /// <param name="button">Button that will be updated.</param>
        /// <param name="stringsRef">String reference for the new button text.</param>
        public void SetButtonDisable(Button button, int stringsRef = -1)
        {
            // Only disables the button and grays its style. Visibility and alpha are left as they
            // are, so callers hide the button separately, as in CheckHomeWifiConnection.
            button.Enabled = false;
            button.SetBackgroundResource(Resource.Drawable.boton_gris);

            if (stringsRef != -1)
            {
                button.Text = GetString(stringsRef);
            }
        }

        /// <summary>
        /// Common method to set the button text.
        /// </summary>
        /// <param name="button">Button that will be updated.</param>
        /// <param name="stringsRef">String reference for the new button text.</param>
        public void SetButtonTitle(Button button, int stringsRef)
        {
            // Changes only the text; state and style are left as they are.
            button.Text = GetString(stringsRef);
        }

        /// <summary>
        /// BDSmart Check for AP button.
        /// </summary>
        public void CheckBDSmartConnection()
        {
            // The BDSmart button is offered only when there is a connection and one of the current
            // profiles is WiFi. Otherwise the user is sent to the WiFi settings.
            bool ConnectionStatus = ComunicacionesClase.isConexion();
            ComunicacionesClase.ComprobarComunicaciones();
            IEnumerable<ConnectionProfile> MyNewProfile = Connectivity.ConnectionProfiles;
            if (ConnectionStatus && MyNewProfile.Contains(ConnectionProfile.WiFi))
            {
                // The access point is recognised by this exact SSID. Any other network, including
                // the home one, shows the not-connected message and BtnConnectAP.
                if (ComunicacionesClase.SSID == "BDSmart")
                {
                    TVInfo.Text = GetString(Resource.String.VincAssistant_MessageConnect);
                    ImgSecuence.SetImageResource(Resource.Drawable.group_59);
                    Am.InitAnimationFadeInImg(ImgSecuence);
                    BtnConnectAP.Visibility = ViewStates.Gone;
                    SetButtonActive(BtnScan, -1);
                }
                else
                {
                    ImgSecuence.SetImageResource(Resource.Drawable.group_58);
                    Am.InitAnimationFadeInImg(ImgSecuence);
                    TVInfo.Text = GetString(Resource.String.VincAssistant_MessageNotConnect1);
                    BtnScan.Visibility = ViewStates.Gone;
                    SetButtonActive(BtnConnectAP, -1);
                }
            }
            else
            {
                // No connection, or no WiFi profile: uses the generic not-connected message, which
                // differs from the wrong-network message above.
                ImgSecuence.SetImageResource(Resource.Drawable.group_58);
                Am.InitAnimationFadeInImg(ImgSecuence);
                TVInfo.Text = GetString(Resource.String.VincAssistant_MessageNotConnect);
                BtnScan.Visibility = ViewStates.Gone;
                SetButtonActive(BtnConnectAP, -1);
            }
        }

        /// <summary>
        /// Home Wifi or Bdsmart (without AP) connection button.
        /// </summary>
        public void CheckHomeWifiConnection()
        {
            // The target is the SSID stored by clsVAssistant.GetWifi(), not a fixed name. A
            // connection without a WiFi profile falls to the last branch.
            bool ConnectionStatus = ComunicacionesClase.isConexion();
            ComunicacionesClase.ComprobarComunicaciones();
            IEnumerable<ConnectionProfile> MyNewProfile = Connectivity.ConnectionProfiles;
            if (ConnectionStatus && MyNewProfile.Contains(ConnectionProfile.WiFi))
            {
                string SSID = ComunicacionesClase.SSID;
                if (SSID == clsVAssistant.GetWifi().SSID)
                {
                    // IpBase is captured only here, while the phone is on the expected network.
                    // The ping scan uses it later, even if the phone changes network in between.
                    IpBase = GetIpBase();
                    TVInfo.Text = GetString(Resource.String.VincAssistant_MessageConnect3) + " " + SSID + " " + GetString(Resource.String.VincAssistant_MessageConnect4);
                    ImgSecuence.SetImageResource(Resource.Drawable.group_61);
                    Am.InitAnimationFadeInImg(ImgSecuence);
                    SetButtonDisable(BtnConnectWifi, -1);
                    BtnConnectWifi.Visibility = ViewStates.Gone;
                    SetButtonActive(Btn2ndScan, -1);
                    // Cleared once the match is found, so later resumes go back to the access
                    // point check.
                    HomeWifiConnectInProgress = false;
                }
                else
                {
                    // Wrong network: HomeWifiConnectInProgress stays true, so each return from
                    // settings checks again. The message names the expected SSID.
                    ImgSecuence.SetImageResource(Resource.Drawable.group_67);
                    Am.InitAnimationFadeInImg(ImgSecuence);
                    SetButtonDisable(BtnScan, -1);
                    BtnScan.Visibility = ViewStates.Gone;
                    SetButtonActive(BtnConnectWifi, -1);
                    TVInfo.Text = GetString(Resource.String.VincAssistant_MessageNotConnect3) + " " + clsVAssistant.GetWifi().SSID + ". " + GetString(Resource.String.VincAssistant_MessageNotConnect2);
                }
            }
            else
            {
                // No WiFi at all: same buttons as the wrong-network case, but with the generic
                // not-connected message.
                ImgSecuence.SetImageResource(Resource.Drawable.group_67);
                Am.InitAnimationFadeInImg(ImgSecuence);
                SetButtonDisable(BtnScan, -1);
                BtnScan.Visibility = ViewStates.Gone;
                SetButtonActive(BtnConnectWifi, -1);
                TVInfo.Text = GetString(Resource.String.VincAssistant_MessageNotConnect) + ". " + GetString(Resource.String.VincAssistant_MessageNotConnect2);
            }
        }

        /// <summary>
        /// Check CDialog options for update info on screen.
        /// </summary>
        public async Task UpdateInitInfoOnScreen(bool option)
        {
            // Reached from the scan dialog. OK moves to the home network step; Cancel only updates
            // the text and the help badge.
            if (option)
            {
                try
                {
                    Dm.SetDialogProgressBar(true, DialogProgressBar);
                    Dm.ChangeDialogProgressText(Resource.Id.DLGCP_Text, GetString(Resource.String.msgDialogWaitWifiCheck), DialogProgressBar);
                    await Task.Delay(100);
                    // Set before the check so that, if the phone is not yet on the home network,
                    // later resumes keep checking it until the SSID matches.
                    HomeWifiConnectInProgress = true;
                    CheckHomeWifiConnection();
                    Dm.SetDialogProgressBar(false, DialogProgressBar);
                }
                catch { }
            }
            else
            {
                try
                {
                    Dm.SetDialogProgressBar(true, DialogProgressBar);
                    Dm.ChangeDialogProgressText(Resource.Id.DLGCP_Text, GetString(Resource.String.msgDialogWaitWifiCheck), DialogProgressBar);
                    await Task.Delay(100);
                    // The red help icon points the user to the help dialog when they decline to
                    // continue.
                    ToggleBadgeHelpItem(true);
                    TVInfo.Text = GetString(Resource.String.VincAssistant_MessageNotConnect4);
                    Am.InitAnimationFadeInImg(ImgSecuence);
                    Dm.SetDialogProgressBar(false, DialogProgressBar);
                }
                catch (System.Exception ex)
                {
                    System.Console.WriteLine(ex.Message);
                }
            }
        }

        /// <summary>
        /// Check CDialog options for update vinculation info on screen.
        /// </summary>
        public void UpdateVincInfoOnScreen(bool option)
        {
            // Only OK acts, by opening the next step. Cancel leaves the current screen and buttons
            // unchanged.
            if (option)
            {
                try
                {
                    LoadNextAsisstantFragment();
                }
                catch (System.Exception ex)
                {
                    System.Console.WriteLine(ex.Message);
                }
            }
        }

        /// <summary>
        /// Check internet connection and determine if the action can be continued or if ti is needed to wait another time.
        /// </summary>
        public async Task CheckInternetConnection()
        {
            // The progress dialog covers the ping, which may take some time.
            Dm.SetDialogProgressBar(true, DialogProgressBar);
            Dm.ChangeDialogProgressText(Resource.Id.DLGCP_Text, GetString(Resource.String.msgDialogWaitWifiCheck), DialogProgressBar);
            bool ConnectionStatus = ComunicacionesClase.isConexion();
            // The internet test pings clsEnvironment.Ip_Internet, and the result is awaited before
            // the two results are combined.
            bool ConnectionTestWatson = await ComunicacionesClase.TestPingAsync(clsEnvironment.Ip_Internet);

            // Both values are already computed at this point, so using the non-short-circuit &
            // only combines them.
            if (ConnectionStatus & ConnectionTestWatson)
            {
                InInternetChecking = false;
                Dm.ChangeDialogProgressText(Resource.Id.DLGCP_Text, GetString(Resource.String.msgDialogWaitWatson), DialogProgressBar);

                // Same registration wait and dialog as in BtnVinculation_Click. This is how the
                // flow continues after the user fixed the network.
                if (!await TimeToRegDevices())
                {
                    Dm.SetDialogProgressBar(false, DialogProgressBar);

                    // Launch an alert dialog to advise user about actions in products to complete scanning'
                    CDialog = new Android.App.AlertDialog.Builder(Activity);
                    CDialog.SetTitle(GetString(Resource.String.msgDialogTitleInformation));
                    CDialog.SetMessage(GetString(Resource.String.vincAssistant_messageSearcDevices));
                    CDialog.SetCancelable(true);

                    CDialog.SetPositiveButton(Resource.String.msgDialogButtonOkGo, (senderAlert, args) =>
                    {
                        UpdateVincInfoOnScreen(true);
                    });

                    CDialog.SetNegativeButton(Resource.String.msgDialogButtonCancel, (senderAlert, args) =>
                    {
                        UpdateVincInfoOnScreen(false);
                    });

                    CDialog.Create().Show();
                    // Clears the linking flag, so the next OnResume runs the SSID checks again if
                    // the user stays on this screen.
                    InVincProgress = false;
                }
                else
                {
                    Dm.SetDialogProgressBar(false, DialogProgressBar);
                    LoadNextAsisstantFragment();
                }
            }
            else
            {
                // The flag stays set, so every later OnResume retries this check until both tests
                // pass.
                InInternetChecking = true;
                TVInfo.Text = GetString(Resource.String.VincAssistant_MessageDialog1);
                Dm.SetDialogProgressBar(false, DialogProgressBar);
            }
        }

        /// <summary>
        /// Gets the IP
        /// </summary>
        /// <returns></returns>
        public string GetIpBase()
        {
            // Reads the current WiFi address as dotted text and keeps its first three parts. For a
            // four-part address a.b.c.d the result is "a.b.c.", a prefix for the ping scan.
            string IpBase = "";
            var ip = Formatter.FormatIpAddress(((WifiManager)Activity.GetSystemService(Context.WifiService)).ConnectionInfo.IpAddress);
            string[] FilIp = ip.Split(".", StringSplitOptions.RemoveEmptyEntries);
            int i = 0;
            foreach (var it in FilIp)
            {
                IpBase = IpBase + it + ".";
                // The break happens after the third part is appended: i goes 0, 1, 2, and at i = 2
                // the loop stops. Fewer than three parts yields all of them, each followed by a
                // dot.
                if (i > 1)
                    break;
                i++;
            }
            return IpBase;
        }
        /// <summary>
        /// Test async method invocation.
        /// </summary>
        /// <returns></returns>
        public async Task<bool> ProbeAsync()
        {
            await Task.Run(() =>
            {
                Thread.Sleep(5000);
                Activity.RunOnUiThread(() =>
                {
                    Toast.MakeText(Activity, "Probando el método asíncrono", ToastLength.Long).Show();
                });
            });

            return true;
        }

        /// <summary>
        /// Reset buttons on screen en progress circle.
        /// </summary>
        public void ResetDevicesInfo()
        {
            BtnScan.Visibility = ViewStates.Gone;
            TVInfo.Text = GetString(Resource.String.VincAssistant_MessageConnect2);
            BtnVinculation.SetBackgroundResource(Resource.Drawable.boton_gris);
            BtnVinculation.Enabled = false;
            BtnVinculation.Alpha = 0.4f;
        }

        /// <summary>
        /// Asing a task that determine the number of devices that have been vinculated.
        /// </summary>
        public async Task<bool> TimeToRegDevices()
        {
            // Stays false unless the background task sees a positive RegWinNum. Any exception
            // inside the task is logged and also gives false.
            bool Result = false;

            // Counts only link items whose Connection flag is set. That count is the number of
            // registrations to wait for.
            List<LinkItem> MyLinkItems = LinkerUnionEsp32.LinkControl.get();
            int enOfLinkItems = 0;
            foreach (LinkItem MyLinkItem in MyLinkItems)
            {
                if (MyLinkItem.Connection)
                {
                    enOfLinkItems++;
                }
            }
            int QueriesRegWinNum = enOfLinkItems;

            // The link list is cleared right after counting, so a later call starts from an empty
            // list.
            LinkerUnionEsp32.LinkControl.clear();

            await Task.Run(() =>
            {
                try
                {
                    int timer = 1; //Seconds
                    int i = 0;

                    int RegWinNum = 0;
                    // Shared preferences are read from the background thread, once per second, to
                    // see registrations recorded elsewhere in the app.
                    ISharedPreferences preferences = Android.App.Application.Context.GetSharedPreferences("NewWindow", FileCreationMode.Private);
                    RegWinNum = preferences.GetInt("RegWinNum", 0);
                    // One second per connected device. With 3 connected items, RegWinNum is
                    // checked at most 3 times, with a one-second sleep after each check that does
                    // not match.
                    int TimeOut = QueriesRegWinNum * timer;

                    // The loop stops early as soon as RegWinNum equals the expected count. With 0
                    // connected items it does not run at all, and the value read before the loop
                    // decides the result.
                    for (i = 0; i < TimeOut; i++)
                    {
                        RegWinNum = preferences.GetInt("RegWinNum", 0);
                        if (RegWinNum == QueriesRegWinNum)
                            break;
                        Thread.Sleep(1000);
                    }

                    // Success needs only one registered device, not all of them. With 3 expected
                    // and 1 registered after the timeout, the result is still true.
                    if (RegWinNum > 0) // Si el número de dispositivos registrados en preferences es mayor que 0 entonces...
                    {
                        Result = true;
                    }
                }
                catch (System.Exception ex)
                {
                    System.Console.WriteLine(ex.ToString());
                }
            });

            // Result is written by the task's closure and read only after the await, so it holds
            // the task's final value.
            return Result;
        }

        /// <summary>
        /// Check if the user continue or exit the Wizard.
        /// </summary>
        /// <param name="Option"></param>
        public async Task DeleteVinculationData(bool Option)
        {
            Dm.SetDialogProgressBar(true, DialogProgressBar);
            Dm.ChangeDialogProgressText(Resource.Id.DLGCP_Text, GetString(Resource.String.msgDialogTitleExiting), DialogProgressBar);

            // Removes the bottom toolbar button group for both answers, so after Cancel the help
            // button is no longer there.
            if (MainActivity.BottomToolbar.Menu.FindItem(Resource.Id.BottomMenuHelp) != null)
            {
                MainActivity.BottomToolbar.Menu.RemoveGroup(Resource.Id.BottomGroupButtons);
            }

            // Resetting WizardSemaphore lets the wizard be started again, in the same way as
            // OnDestroy does.
            if (Option)
            {
                if (clsEnvironment.WizardSemaphore)
                    clsEnvironment.WizardSemaphore = false;

                // Each vinculated id is stored together with the saved WiFi through
                // LinkerDeviceWifi before the assistant data is cleared. This runs off the UI
                // thread.
                await Task.Run(() =>
                {
                    List<string> IdWindows = clsVAssistant.GetVinculatedIds();

                    if (clsVAssistant.GetVinculatedIds().Count > 0)
                    {
                        foreach (string IdWindow in IdWindows)
                        {
                            LinkerDeviceWifi.add(clsVAssistant.GetWifi(), IdWindow);
                            System.Console.WriteLine("LA ID WINDOW ES: {0}", IdWindow);
                        }
                    }

                    // Clears the assistant state once the ids have been handed over, so a new
                    // wizard run starts empty.
                    clsVAssistant.clear();
                });

                // Delete vinculation register space (Set registry count to 0)
                ISharedPreferencesEditor editor = Android.App.Application.Context.GetSharedPreferences("NewWindow", FileCreationMode.Private).Edit();
                editor.Remove("RegWinNumGlobal");
                editor.Apply();
                editor.PutInt("RegWinNumGlobal", 0);
                editor.Remove("RegWinNum");
                editor.Apply();
                editor.PutInt("RegWinNum", 0);

                AjustesFragmentPrincipal Nextfragment = new AjustesFragmentPrincipal();
                FragmentManager fragmentManager = Activity.SupportFragmentManager;

                // Pops every wizard step by its back stack name, inclusively, and the settings
                // entry "Ajustes" first, so Back cannot return into the wizard.
                fragmentManager.PopBackStack("Ajustes", Convert.ToInt32(PopBackStackFlags.Inclusive));
                fragmentManager.PopBackStack("VincAssistant1", Convert.ToInt32(PopBackStackFlags.Inclusive));
                fragmentManager.PopBackStack("VincAssistant2", Convert.ToInt32(PopBackStackFlags.Inclusive));
                fragmentManager.PopBackStack("VincAssistant2ApEsp32", Convert.ToInt32(PopBackStackFlags.Inclusive));
                fragmentManager.PopBackStack("VincAssistant3ApEsp32", Convert.ToInt32(PopBackStackFlags.Inclusive));
                fragmentManager.PopBackStack("VincAssistant3bApEsp32", Convert.ToInt32(PopBackStackFlags.Inclusive));
                fragmentManager.PopBackStack("VincAssistant4ApEsp32", Convert.ToInt32(PopBackStackFlags.Inclusive));

                Dm.SetDialogProgressBar(false, DialogProgressBar);

                // Replace me...
                FragmentTransaction fragmentTransaction = fragmentManager.BeginTransaction();
                fragmentTransaction.SetCustomAnimations(Resource.Animation.slide_in_left, Resource.Animation.slide_out_right, Resource.Animation.slide_in_left, Resource.Animation.slide_out_right);
                // The settings screen is placed in FragmentContainer, a different container id
                // from the one LoadNextAsisstantFragment uses. It is pushed again under "Ajustes"
                // so that later pops find it.
                fragmentTransaction.Replace(Resource.Id.FragmentContainer, Nextfragment);
                fragmentTransaction.AddToBackStack("Ajustes");
                fragmentTransaction.Commit();
            }
            else
            {
                try
                {
                    // Cancel only hides the progress dialog and shows a toast. The wizard data and
                    // the screen stay as they were.
                    Dm.SetDialogProgressBar(false, DialogProgressBar);
                    Toast.MakeText(Activity, Resource.String.VincAssistant_MessageDialog3, ToastLength.Long).Show();
                }
                catch { }
            }
        }

        /// <summary>
        /// Subtracts the visible heights of the header and button rows from the parent's visible
        /// height. For example, a parent of 1600 px with a 300 px header and 400 px of buttons
        /// gives 900 px.
        /// </summary>
        public int ComputeLayoutHeight()
        {
            // The cast requires LlyContent's parent in the layout to be a RelativeLayout; any
            // other parent throws here.
            RelativeLayout parent = (RelativeLayout) LlyContent.Parent;
            Rect rect1 = new Rect();
            parent.GetLocalVisibleRect(rect1);
            int totalHeight = rect1.Height();

            Rect rect2 = new Rect();
            LlyInfo.GetLocalVisibleRect(rect2);
            int llyInfoHeight = rect2.Height();

            Rect rect3 = new Rect();
            LlyButtons.GetLocalVisibleRect(rect3);
            int llyButtonsHeight = rect3.Height();

            return totalHeight - llyInfoHeight - llyButtonsHeight;
        }

        private void InitBottomToolBar(int menuId = 0)
        {
            MainActivity = (DrawerActivityPrincipal)Activity;

            // Inflating only when the help item is absent avoids duplicate toolbar items when the
            // fragment is shown again. A menuId of 0 skips inflation.
            if (menuId != 0 && MainActivity.BottomToolbar.Menu.FindItem(Resource.Id.BottomMenuHelp) == null)
            {
                MainActivity.BottomToolbar.InflateMenu(menuId);
            }
        }

        private void ToggleBadgeHelpItem(bool helpActive)
        {
            // Nothing happens if the menu has no help item. True shows the red badge icon, false
            // the plain filled icon.
            if (MainActivity.BottomToolbar.Menu.FindItem(Resource.Id.BottomMenuHelp) != null)
            {
                if (helpActive)
                {
                    MainActivity.BottomToolbar.Menu.FindItem(Resource.Id.BottomMenuHelp).SetIcon(Resource.Drawable.ic_help_toolbar_filled_red);
                }
                else
                {
                    MainActivity.BottomToolbar.Menu.FindItem(Resource.Id.BottomMenuHelp).SetIcon(Resource.Drawable.ic_help_toolbar_filled);
                }
            }
        }

        public void Dispose()
        {
            // Cleared so that a recreated instance does not skip the toolbar refresh.
            FromBackGround = false;

            try
            {
                // Unhooks the click handlers attached in Init. Each try block swallows its own
                // errors, so a failure in one step does not stop the next.
                BtnConnectAP.Click -= BtnConnectAP_Click;
                BtnConnectWifi.Click -= BtnConnectWifi_Click;
                BtnScan.Click -= BtnScan_Click;
                Btn2ndScan.Click -= Btn2ndScan_Click;
                BtnVinculation.Click -= BtnVinculation_Click;
                BtnExit.Click -= BtnExit_Click;
            }
            catch { }

            try
            {
                LlyInfo = null;
                LlyContent = null;
                LlyButtons = null;
                ImgArrow = null;
                ImgNumber = null;
                RlTextInfo = null;
                TVStepInfo = null;
                TVInfo = null;
                LinearScanned = null;
                TVNumberScanned = null;
                ImgSecuence = null;
                BtnConnectAP = null;
                BtnConnectWifi = null;
                BtnScan = null;
                Btn2ndScan = null;
                BtnVinculation = null;
                BtnExit = null;
                DialogProgressBar = null;
                DialogProgressBarIni = null;
                CDialog = null;
            }
            catch { }

            try
            {
                LlyInfo.Dispose();
                LlyContent.Dispose();
                LlyButtons.Dispose();
                ImgArrow.Dispose();
                ImgNumber.Dispose();
                RlTextInfo.Dispose();
                TVStepInfo.Dispose();
                TVInfo.Dispose();
                LinearScanned.Dispose();
                TVNumberScanned.Dispose();
                ImgSecuence.Dispose();
                BtnConnectAP.Dispose();
                BtnConnectWifi.Dispose();
                BtnScan.Dispose();
                Btn2ndScan.Dispose();
                BtnVinculation.Dispose();
                BtnExit.Dispose();
                DialogProgressBar.Dispose();
                DialogProgressBarIni.Dispose();
                CDialog.Dispose();
            }
            catch { }

            try
            {
                // Asks the runtime for a full garbage collection after the references above are
                // released.
                System.GC.Collect();
            }
            catch { }
        }
        #endregion
    }
}
