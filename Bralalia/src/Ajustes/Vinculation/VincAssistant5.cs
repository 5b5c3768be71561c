/*
 * Final step of a device-linking wizard: it checks that the phone is back on the wizard's Wi-Fi
 * network, then saves every linked id against that network and returns to the main windows screen.
 * OnCreateView finds the views, wires the buttons and sizes the content area once layout is known.
 * Each OnResume re-runs the entry animations and, if the user went to Wi-Fi settings, rechecks the
 * SSID. It then waits and reports whether windows were found, using the "RegWinNum" count in the
 * "NewWindow" preferences. BtnEnd_Click and CheckVinculationWifiConnection share the
 * WifiConnectInProgress flag to decide whether the user may finish or must reconnect first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.Widget;
using AndroidX.Fragment.App;
using Xamarin.Essentials;

using Core.Communications.Vinculation;
using Bralalia.Comunicaciones;
using Bralalia.Linkers.Ajustes;
using Bralalia.Principal.Utils;
using Bralalia.Ventanas;

using Core.Environment;
using Core.Union.LinkControl;

namespace Bralalia.Ajustes.Vinculation
{
    public class VincAssistant5 : AndroidX.Fragment.App.Fragment, IToolBarListener
    {
        public LinearLayout LlyInfo, LlyContent, LlyButtons;
        public AndroidX.AppCompat.Widget.AppCompatImageView ImgArrow, ImgNumber;
        public RelativeLayout RlTextInfo;
        public TextView TVStepInfo, TVInfo;
        public AndroidX.AppCompat.Widget.AppCompatImageView ImgSecuence;
        public Button BtnEnd, BtnConnectWifi;

        View rootview;

        //Clases 
        public DrawerActivityPrincipal MainActivity;
        public AnimationManager Am;
        public DialogManager Dm;

        // Interface
        public Dialog DialogProgressBar;
        public Dialog ProgressRingBar;
        bool HelpActive;
        /// <summary>
        /// Set when the user is sent to Wi-Fi settings or finishing finds the wrong network;
        /// OnResume then rechecks the SSID. Cleared once the SSID matches or the wizard finishes.
        /// </summary>
        public bool WifiConnectInProgress;
        /// <summary>
        /// When true, the next OnResume skips refreshing the network status icons, and OnResume
        /// then resets it to false.
        /// </summary>
        public bool FromBackGround;

        // EINK //
        public List<LinkItem> ListLinkItems;

        public VincAssistant5() : base()
        {
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            try {
                // The view is inflated with attachToRoot false, so LlyContent is normally not yet
                // attached when the check below runs.
                rootview = inflater.Inflate(Resource.Layout.mod_vincassistant5_main_eink, container, false);
                Activity.Title = GetString(Resource.String.preference_wizard_title);
                HasOptionsMenu = true;
                // init must run before the toolbar checks below, because it assigns MainActivity.
                init(rootview);

                // The height can only be computed after layout. If the container is already
                // attached, wait for the next global layout; otherwise wait for attachment first,
                // which in turn registers the layout listener.
                if (LlyContent.IsAttachedToWindow)
                {
                    LlyContent.ViewTreeObserver.GlobalLayout += OnContentContainerLayout;
                }
                else
                {
                    LlyContent.ViewAttachedToWindow += OnContentAttachedToWindow;
                }

                // The help item marks whether the wizard menu is already inflated, which avoids
                // adding a second copy when this step is recreated.
                if (MainActivity.BottomToolbar.Menu.FindItem(Resource.Id.foot_menu_help) == null)
                {
                    InitBottomToolBar(Resource.Menu.toolbar_bottom_menu_wizard);
                }

                ToggleBadgeHelpItem(HelpActive);
                return rootview;
            } catch (Exception e) {
                Console.WriteLine(e.ToString());
                return rootview;
            }
        }

        /// <summary>
        /// async void, so the awaits below run after Android considers the resume finished; the
        /// six-second wait in SetActiveDevices does not block the UI thread.
        /// </summary>
        public override async void OnResume()
        {
            base.OnResume();
            InitAnimationWidget();

            // True when the user comes back from the Wi-Fi settings opened by BtnConectWifi_Click,
            // or after a failed finish attempt.
            if (WifiConnectInProgress)
            {
                CheckVinculationWifiConnection();
            }

            await SetActiveDevices();

            if (!FromBackGround)
            {
                await UpdateNetworkToolbarItems();
            }

            FromBackGround = false;
        }

        public override void OnPause()
        {
            base.OnPause();
        }

        public override void OnDestroy()
        {
            base.OnDestroy();
            // Releases the global wizard flag in case the fragment is destroyed without reaching
            // FinishAssistant, and stops forcing the screen on.
            if (clsEnvironment.WizardSemaphore)
            {
                clsEnvironment.WizardSemaphore = false;
            }

            DeviceDisplay.KeepScreenOn = false;
        }
    
        public void ToolbarBottom_MenuItemClick(object sender, AndroidX.AppCompat.Widget.Toolbar.MenuItemClickEventArgs e)
        {
            if (e.Item.ItemId == Resource.Id.foot_menu_help)
            {
                try {
                    Toast.MakeText(Activity, GetString(Resource.String.need_help_info), ToastLength.Long).Show();
                } catch { }
            }
        }

        void OnContentContainerLayout(object sender, EventArgs args)
        {
            // The handler removes itself so that the RequestLayout below, which triggers another
            // global layout, does not run it again in a loop. IsAlive is checked because a dead
            // observer cannot be modified.
            if (((ViewTreeObserver)sender).IsAlive)
            {
                ((ViewTreeObserver)sender).GlobalLayout -= OnContentContainerLayout;
            }

            LlyContent.LayoutParameters.Height = ComputeLayoutHeight();
            LlyContent.RequestLayout();
        }

        void OnContentAttachedToWindow(object sender, View.ViewAttachedToWindowEventArgs args)
        {
            // Moves from the attach event to the layout event. Unsubscribing here makes the attach
            // handler run once even if the view is detached and attached again.
            View v = args.AttachedView;
            v.ViewAttachedToWindow -= OnContentAttachedToWindow;
            v.ViewTreeObserver.GlobalLayout += OnContentContainerLayout;
        }

        void BtnConectWifi_Click(object sender, EventArgs e)
        {
            WifiConnectInProgress = true;
            // Opens the system Wi-Fi settings. The flag set above makes OnResume check the
            // connection when the user returns.
            StartActivity(new Intent(Android.Provider.Settings.ActionWifiSettings));
        }

        async void BtnEnd_Click(object sender, EventArgs e)
        {
            try
            {
                // Shows the connecting dialog and removes the wizard toolbar items before waiting
                // five seconds, which gives the network time to settle.
                Dm.SetDialogProgressBar(true, DialogProgressBar);
                
                if (MainActivity.BottomToolbar.Menu.FindItem(Resource.Id.foot_menu_help) != null)
                {
                    MainActivity.BottomToolbar.Menu.RemoveGroup(Resource.Id.bottom_group);
                }

                await Task.Delay(TimeSpan.FromMilliseconds(5000));

                // The assistant finishes only when there is a connection, one profile is Wi-Fi and
                // the current SSID equals the one stored by the wizard. Any other case re-enables
                // the Wi-Fi button and disables End so the user must reconnect.
                bool IsConnected = ComunicacionesClase.isConexion();
                ComunicacionesClase.ComprobarComunicaciones();
                var profiles = Connectivity.ConnectionProfiles;
                if (IsConnected && profiles.Contains(ConnectionProfile.WiFi))
                {
                    if (ComunicacionesClase.SSID != clsVAssistant.GetWifi().SSID)
                    {
                        WifiConnectInProgress = true;
                        SetButtonActive(BtnConnectWifi);
                        SetButtonDisable(BtnEnd);

                        Dm.SetDialogProgressBar(false, DialogProgressBar);
                    }
                    else
                    {
                        await FinishAssistant();
                    }
                }
                else
                {
                    WifiConnectInProgress = true;
                    SetButtonActive(BtnConnectWifi);
                    SetButtonDisable(BtnEnd);

                    Dm.SetDialogProgressBar(false, DialogProgressBar);
                }
            }
            catch (Exception et)
            {
                Console.WriteLine(et.ToString());
            }
        }

        /// <summary>
        /// Ends the wizard: clears the global flag and toolbar group, links each id to the stored
        /// Wi-Fi, then clears the assistant state. It then resets the window counters and replaces
        /// the wizard's back stack with the main windows fragment.
        /// </summary>
        public async Task FinishAssistant()
        {
            if (clsEnvironment.WizardSemaphore)
            {
                clsEnvironment.WizardSemaphore = false;
            }

            if (MainActivity.BottomToolbar.Menu.FindItem(Resource.Id.foot_menu_help) != null)
            {
                MainActivity.BottomToolbar.Menu.RemoveGroup(Resource.Id.bottom_group);
            }

            WifiConnectInProgress = false;

            // EXRACT AND ADD //
            await Task.Run(() =>
            {
                // Runs on a worker thread so the linking does not block the UI. The assistant is
                // cleared only after every id has been added.
                foreach(string id in clsVAssistant.GetVinculatedIds())
                {
                    LinkerDeviceWifi.add(clsVAssistant.GetWifi(), id);
                    Console.WriteLine("LA ID WINDOW ES: {0}", id);
                }
                clsVAssistant.clear(); 
                return;
            });

            // SHARED PREFERENCES //
            ISharedPreferences prefWindow = Application.Context.GetSharedPreferences("NewWindow", FileCreationMode.Private);
            ISharedPreferencesEditor prefWindowEditor = prefWindow.Edit();

            // Removing the keys means later reads that default to 0, such as in SetActiveDevices,
            // see no registered windows from this session.
            prefWindowEditor.Remove("RegWinNumGlobal");
            prefWindowEditor.Apply();
            prefWindowEditor.PutInt("RegWinNumGlobal", 0);

            prefWindowEditor.Remove("RegWinNum");
            prefWindowEditor.Apply();
            prefWindowEditor.PutInt("RegWinNum", 0);

            // OPEN MAIN WINDOW //
            AndroidX.Fragment.App.Fragment fragment = new VentanasFragmentPrincipal();
            AndroidX.Fragment.App.FragmentManager fragmentManager = Activity.SupportFragmentManager;           
            // Each call pops the named entry and everything above it, which clears settings and
            // all wizard steps. The new main fragment is then pushed under the "Main" name.
            fragmentManager.PopBackStack("Ajustes", Convert.ToInt32(PopBackStackFlags.Inclusive));
            fragmentManager.PopBackStack("VincAssistant1", Convert.ToInt32(PopBackStackFlags.Inclusive));
            fragmentManager.PopBackStack("VincAssistant2", Convert.ToInt32(PopBackStackFlags.Inclusive));
            fragmentManager.PopBackStack("VincAssistant3", Convert.ToInt32(PopBackStackFlags.Inclusive));
            fragmentManager.PopBackStack("VincAssistant4", Convert.ToInt32(PopBackStackFlags.Inclusive));
            fragmentManager.PopBackStack("VincAssistant5", Convert.ToInt32(PopBackStackFlags.Inclusive));
            fragmentManager.PopBackStack("Main", Convert.ToInt32(PopBackStackFlags.Inclusive));

            AndroidX.Fragment.App.FragmentTransaction fm = fragmentManager.BeginTransaction();
            Dm.SetDialogProgressBar(false, DialogProgressBar);

            fm.Replace(Resource.Id.FragmentContainer, fragment);
            fm.AddToBackStack("Main");
            fm.Commit();
        }
        
        public async Task UpdateNetworkToolbarItems()
        {
            await MainActivity.ConfigureNetworkStatusIconsAsync();
        }

        private void InitBottomToolBar(int menuId = 0)
        {
            // Sets MainActivity again, so this works even if init has not yet run.
            MainActivity = (DrawerActivityPrincipal)Activity;

            // A menuId of 0 means no menu to inflate. The help-item check keeps the menu from
            // being inflated twice.
            if (menuId != 0 && MainActivity.BottomToolbar.Menu.FindItem(Resource.Id.foot_menu_help) == null)
            {
                MainActivity.BottomToolbar.InflateMenu(menuId);
            }
        }

        private void init(View view)
        {
            // Activity must be DrawerActivityPrincipal; the cast throws otherwise. OnCreateView
            // then catches the error and returns the partly built view.
            MainActivity = (DrawerActivityPrincipal)Activity;
            Am = new AnimationManager(Activity);
            HelpActive = false;

            // FORMAT //
            LlyInfo = view.FindViewById<LinearLayout>(Resource.Id.mod_vincassistant5_info_container);
            LlyContent = view.FindViewById<LinearLayout>(Resource.Id.mod_vincassistant5_window_container);
            LlyButtons = view.FindViewById<LinearLayout>(Resource.Id.mod_vincassistant5_button_container);

            ImgArrow = view.FindViewById<AppCompatImageView>(Resource.Id.mod_vincassistant5_arrow);
            ImgNumber = view.FindViewById<AppCompatImageView>(Resource.Id.mod_vincassistant5_number);

            RlTextInfo = view.FindViewById<RelativeLayout>(Resource.Id.mod_vincassistant5_text_container);
            TVStepInfo = view.FindViewById<TextView>(Resource.Id.mod_vincassistant5_step_text);
            TVInfo = view.FindViewById<TextView>(Resource.Id.mod_vincassistant5_text);

            ImgSecuence = view.FindViewById<AppCompatImageView>(Resource.Id.mod_vincassistant5_secuence);
            BtnConnectWifi = view.FindViewById<Button>(Resource.Id.mod_vincassistant5_back_wifi);
            BtnEnd = view.FindViewById<Button>(Resource.Id.mod_vincassistant5_next);

            // InitWidget uses the views found above and creates Dm and both dialogs, which the
            // click handlers, OnResume and CheckVinculationWifiConnection all rely on.
            InitWidget();

            // Dispose unsubscribes these same handlers.
            BtnEnd.Click += BtnEnd_Click;
            BtnConnectWifi.Click += BtnConectWifi_Click;
        }

        public void InitWidget()
        {
            ImgNumber.SetImageResource(Resource.Drawable.mod_ajustes_vinc_assistant_5);
            TVStepInfo.Text = GetString(Resource.String.vinc_map_window_infoplace);
            TVInfo.Text = GetString(Resource.String.vinc_assitant_resume_text);
            SetButtonActive(BtnEnd);

            // Dialog Manager //
            Dm = new DialogManager(Activity);
            // DialogProgressBar has a text field that CheckVinculationWifiConnection changes.
            // ProgressRingBar is a plain spinner used while SetActiveDevices waits.
            DialogProgressBar = Dm.CreateCustomDialogProgressBar(Resource.Layout.mod_custom_dialog_progesss_bar_cercle, Resource.Id.custom_dialog_progress_text_infoplace, GetString(Resource.String.connecting_bralalia_windows), false);
            ProgressRingBar = Dm.CreateDialogProgressBar(Resource.Layout.mod_custom_dialog_progesss_cercle, false);
        }

        private void InitAnimationWidget()
        {
            // Errors are only logged, so a failed animation does not block the step.
            try {
                Am.InitAnimationSlideInTop(ImgNumber);
                Am.InitAnimationSlideInTop(ImgArrow);
                Am.InitAnimationFadeInContainer(RlTextInfo);                
                Am.InitAnimationPopUp(ImgSecuence);
            } catch (Exception e) {
                Console.WriteLine(e.ToString());
            }
        }

        // BUTTONS //
        public void SetButtonActive(Button button, int stringsRef = -1)
        {
            // Unlike SetButtonDisable, this also makes the button visible and fully opaque, which
            // undoes the Gone state set in CheckVinculationWifiConnection.
            button.Visibility = ViewStates.Visible;
            button.Enabled = true;
            button.Alpha = 1;
            button.SetBackgroundResource(Resource.Drawable.btn_default_dark);

            // -1 means keep the current text; any other value is a string resource id.
            if (stringsRef != -1)
            {
                button.Text = GetString(stringsRef);
            }
        }

        public void SetButtonDisable(Button button, int stringsRef = -1)
        {
            // Only disables the button and changes its background; visibility and alpha stay as
            // they were.
            button.Enabled = false;
            button.SetBackgroundResource(Resource.Drawable.btn_disable_dark);

            if (stringsRef != -1)
            {
                button.Text = GetString(stringsRef);
            }
        }

        public void SetButtonTitle(Button button, int stringsRef)
        {
            button.Text = GetString(stringsRef);
        }

        // HEIGHT CONTENT //
        public int ComputeLayoutHeight()
        {
            // Assumes LlyContent sits directly in a RelativeLayout. The content gets whatever
            // visible height the info and button containers leave; for example, 1800 − 400 − 200
            // gives 1400 pixels.
            RelativeLayout RlMain = (RelativeLayout)LlyContent.Parent;

            Rect localVisibleMainRect = new Rect();
            RlMain.GetLocalVisibleRect(localVisibleMainRect);
            int heightMain = localVisibleMainRect.Height();

            Rect localVisibleInfoRect = new Rect();
            LlyInfo.GetLocalVisibleRect(localVisibleInfoRect);
            int heightInfo = localVisibleInfoRect.Height();

            Rect localVisibleBtnRect = new Rect();
            LlyButtons.GetLocalVisibleRect(localVisibleBtnRect);
            int heightBtn = localVisibleBtnRect.Height();

            return heightMain - heightInfo - heightBtn;
        }

        public async Task SetActiveDevices()
        {
            // Shows the spinner, waits six seconds on a worker thread, then sets the info text
            // from the stored window count. A count above 0 gives the "found" text; 0 or a missing
            // key gives the "not found" text.
            Dm.SetDialogProgressBar(true, ProgressRingBar);

            await Task.Run(() =>
            {
                try{
                System.Threading.Thread.Sleep(6000);
                ISharedPreferences
                    prefWindow = Application.Context.GetSharedPreferences("NewWindow", FileCreationMode.Private);
                ISharedPreferencesEditor prefWindowEditor = prefWindow.Edit();

                if (prefWindow.GetInt("RegWinNum", 0) > 0)
                {
                    // Text views may only be changed on the UI thread, hence RunOnUiThread from
                    // inside Task.Run.
                    Activity.RunOnUiThread(() => {
                        TVInfo.Text = GetString(Resource.String.vinc_assitant_resume_text_found);});
                }
                else
                {
                    Activity.RunOnUiThread(() => {
                        TVInfo.Text = GetString(Resource.String.vinc_assitant_resume_text_notfound);});
                }
                } catch (Exception e) {
                    Console.WriteLine(e.ToString()); 
                }
            });
            Dm.SetDialogProgressBar(false, ProgressRingBar);
        }

        /// <summary>
        /// Runs on the UI thread. If the current SSID matches the wizard's network, the Wi-Fi
        /// button is hidden, End is enabled and the flag is cleared. Otherwise nothing changes, so
        /// the user can try again.
        /// </summary>
        public void CheckVinculationWifiConnection()
        {
            Dm.SetDialogProgressBar(true, DialogProgressBar);   
            Dm.ChangeDialogProgressText(Resource.Id.custom_dialog_progress_text_infoplace, GetString(Resource.String.connecting_info_bralalia_windows), DialogProgressBar);
            
            ComunicacionesClase.ComprobarComunicaciones();
            if (ComunicacionesClase.SSID == clsVAssistant.GetWifi().SSID)
            {
                BtnConnectWifi.Visibility = ViewStates.Gone;
                SetButtonActive(BtnEnd);
                WifiConnectInProgress = false;
            }

            Dm.SetDialogProgressBar(false, DialogProgressBar);
        }

        // MOCK //
        public void RandonRegisterdWindows()
        {
            ISharedPreferences prefWindow = Application.Context.GetSharedPreferences("NewWindow", FileCreationMode.Private);
            ISharedPreferencesEditor prefEditor = prefWindow.Edit();

            // Adds 0 or 1 to RegWinNum each round and saves it, sleeping three seconds between
            // rounds until the count reaches 6. A starting count of 6 or more runs one round with
            // no sleep. It blocks the calling thread throughout.
            prefEditor.PutBoolean("IsRegistered", true);
            int WinNumber = prefWindow.GetInt("RegWinNum", 0);
            do
            {
                Random r = new Random();
                int c = r.Next(0, 2);

                WinNumber = WinNumber + c;
                prefEditor.PutInt("RegWinNum", WinNumber);

                prefEditor.Apply();
                if (WinNumber < 6)
                {
                    System.Threading.Thread.Sleep(3000);
                }
            }
            while (WinNumber < 6);
        }

        /// <summary>
        /// Waits five seconds off the UI thread, shows a toast on the UI thread, then returns true.
        /// </summary>
        public async Task<bool> ProbeAsync()
        {
            await Task.Run(() =>
            {
                System.Threading.Thread.Sleep(5000);
                Activity.RunOnUiThread(() => { Toast.MakeText(Activity, "Probando el método asíncrono", ToastLength.Long).Show(); });
                return;
            });

            return true;
        }
        
        /// <summary>
        /// Does nothing if the wizard menu has not been inflated. Otherwise it switches between the
        /// highlighted and normal help icons.
        /// </summary>
        private void ToggleBadgeHelpItem(bool helpActive)
        {
            if (MainActivity.BottomToolbar.Menu.FindItem(Resource.Id.foot_menu_help) != null)
            {
                if (helpActive)
                {
                    MainActivity.BottomToolbar.Menu.FindItem(Resource.Id.foot_menu_help).SetIcon(Resource.Drawable.ic_help_highlight_darkmode);
                }
                else
                {
                    MainActivity.BottomToolbar.Menu.FindItem(Resource.Id.foot_menu_help).SetIcon(Resource.Drawable.ic_help_darkmode);
                }
            }
        }

        public void Dispose()
        {
            // Calls the base Dispose(bool) first, then unhooks events and disposes views and
            // dialogs. Each step has its own try, so one null or already disposed object does not
            // stop the rest.
            Dispose(true);

            // EVENTS //
            try
            {
                BtnEnd.Click -= BtnEnd_Click;
                BtnConnectWifi.Click -= BtnConectWifi_Click;
            }
            catch { }

            // OBJECT //
            try { LlyInfo.Dispose(); } catch { }
            try { LlyContent.Dispose(); } catch { }
            try { LlyButtons.Dispose(); } catch { }

            try { ImgArrow.Dispose(); } catch { }
            try { ImgNumber.Dispose(); } catch { }
            try { RlTextInfo.Dispose(); } catch { }

            try { TVStepInfo.Dispose(); } catch { }
            try { TVInfo.Dispose(); } catch { }

            try { BtnConnectWifi.Dispose(); } catch { }
            try { BtnEnd.Dispose(); } catch { }

            try { DialogProgressBar.Dispose(); } catch { }
            try { ProgressRingBar.Dispose(); } catch { }

            // VARS //
            try { LlyInfo = null; } catch { }
            try { LlyContent = null; } catch { }
            try { LlyButtons = null; } catch { }

            try { ImgArrow = null; } catch { }
            try { ImgNumber = null; } catch { }
            try { RlTextInfo = null; } catch { }

            try { TVStepInfo = null; } catch { }
            try { TVInfo = null; } catch { }

            try { BtnConnectWifi = null; } catch { }
            try { BtnEnd = null; } catch { }

            try { DialogProgressBar = null; } catch { }
            try { ProgressRingBar = null; } catch { }

            // Fields are set to null before collecting, so the released views and dialogs are no
            // longer referenced from this fragment.
            GC.Collect();
            GC.SuppressFinalize(this);
        }
    }
}
