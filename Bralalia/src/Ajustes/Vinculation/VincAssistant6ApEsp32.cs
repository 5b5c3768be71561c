/*
 * Runs the final step of a device-linking wizard, showing how many devices were registered against
 * how many were found and letting the user finish. On each resume it first rechecks the Wi-Fi link
 * if a reconnect is pending. It then refreshes the registration count from the "NewWindow" shared
 * preferences, and refreshes the network toolbar icons unless it is returning from background. The
 * End button checks that the phone is on the Wi-Fi network stored in clsVAssistant; if not, it
 * swaps to a button that opens the system Wi-Fi settings and flags the pending reconnect. Once the
 * networks match, FinishAssistant pairs every stored linked id with that Wi-Fi, clears the wizard
 * data, unwinds the wizard back stack and shows the main windows fragment.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Renderscripts;
using Android.Views;
using Android.Widget;
using AndroidX.Fragment.App;
using AndroidX.AppCompat.Widget;
using Core.Communications.Vinculation;
using Bralalia.Comunicaciones;
using Bralalia.Linkers.Ajustes;
using Bralalia.Principal.Utils;
using Xamarin.Essentials;
using Android.Text;
using Core.Communications;
using Bralalia.Ventanas;
using Core.Environment;
using Fragment = AndroidX.Fragment.App.Fragment;
using FragmentManager = AndroidX.Fragment.App.FragmentManager;
using FragmentTransaction = AndroidX.Fragment.App.FragmentTransaction;

namespace Bralalia.Ajustes.Vinculation
{

    /// <summary>
    /// Wizard step fragment; it also implements IToolBarListener so the bottom toolbar's help item
    /// can report clicks to it.
    /// </summary>
    public class VincAssistant6ApEsp32 : Fragment, IToolBarListener
    {
        public View rootview;
        public LinearLayout LlyInfo, LlyContent, LlyButtons;
        public AppCompatImageView ImgArrow, ImgNumber;
        public RelativeLayout RlTextInfo;
        public TextView TVStepInfo, TVInfo;
        public AppCompatImageView ImgSecuence;
        public Button BtnEnd, BtnConnectWifi;
        public DrawerActivityPrincipal MainActivity;
        public AnimationManager Am;
        public DialogManager Dm;
        public Dialog DialogProgressBar, ProgressRingBar;
        /// <summary>
        /// Device count read from the "device_count" fragment argument; SetActiveDevices shows it
        /// as the total next to the registered count.
        /// </summary>
        public int DeviceNumberFounded;
        /// <summary>
        /// FromBackGround is set by OnPause and cleared at the end of OnResume.
        /// WifiConnectInProgress is set when End finds the wrong or no Wi-Fi and cleared when
        /// CheckVinculationWifiConnection sees a match. OneDevice switches the icon and makes
        /// SetActiveDevices report 1 instead of the stored global count.
        /// </summary>
        public bool FromBackGround, WifiConnectInProgress, HelpActive, OneDevice;
        private Activity activity;

    /// <summary>
    /// Android recreates fragments through a public parameterless constructor, so this one must
    /// stay.
    /// </summary>
    public VincAssistant6ApEsp32() { }

    public VincAssistant6ApEsp32(Activity activity)
    {
        this.activity = activity;
    }

        /// <summary>
        /// Inflates the layout, reads the arguments, and binds views and handlers through Init. It
        /// then defers the content height calculation until a real layout pass, because the visible
        /// rectangles are empty before that. On any exception it logs and returns whatever rootview
        /// holds, possibly null.
        /// </summary>
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            try
            {
            rootview = inflater.Inflate(Resource.Layout.VincAssistant6ApEsp32, container, false);
            Activity.Title = GetString(Resource.String.vinc_assistant_6_title_app_bar);
            HasOptionsMenu = true;
            if (Arguments != null)
            {
                DeviceNumberFounded = Arguments.GetInt("device_count");
            }
            Init(rootview);
            // If the view is already attached, the layout listener is hooked at once; otherwise it
            // is hooked from the attach event so it is never registered on a detached view tree.
            if (LlyContent.IsAttachedToWindow)
            {
                LlyContent.ViewTreeObserver.GlobalLayout += OnContentContainerLayout;
            }
            else
            {
                LlyContent.ViewAttachedToWindow += OnContentAttachedToWindow;
            }
            // The help menu is inflated only if it is missing; HelpActive is false after Init, so
            // the plain help icon is set.
            InitBottomToolBar(Resource.Menu.help_toolbar_item);
            ToggleBadgeHelpItem(HelpActive);
            return rootview;
            }
        catch (Exception e)
        {
            Console.WriteLine(e.ToString());
            return rootview;
        }
    }

    /// <summary>
    /// The order matters: a pending Wi-Fi check runs first so the buttons reflect a return from the
    /// settings screen. Next the count refresh blocks about six seconds behind the ring dialog. The
    /// toolbar icons are refreshed only when no OnPause preceded this resume.
    /// </summary>
    public override async void OnResume()
        {
            base.OnResume();
            if (WifiConnectInProgress)
                CheckVinculationWifiConnection();
            await SetActiveDevices();
            if (!FromBackGround)
                await UpdateNetworkToolbarItems();
            // Reset here so only the resume that follows a pause is treated as coming from
            // background.
            FromBackGround = false;
        }


        /// <summary>
        /// Marks that the next OnResume follows a pause, which makes it skip the network toolbar
        /// refresh.
        /// </summary>
        public override void OnPause()
        {
            base.OnPause();
            FromBackGround = true;
        }

        /// <summary>
        /// Releases the global wizard semaphore so another wizard run can start, then unhooks
        /// handlers via Dispose; all exceptions are swallowed.
        /// </summary>
        public override void OnDestroy()
        {
        try
        {
            base.OnDestroy();
            if (clsEnvironment.WizardSemaphore)
                clsEnvironment.WizardSemaphore = false;
            Dispose();
        }
        catch { }
    }


    /// <summary>
    /// Only the help item reacts, by showing a long toast; toast failures are ignored.
    /// </summary>
    public void ToolbarBottom_MenuItemClick(object sender, AndroidX.AppCompat.Widget.Toolbar.MenuItemClickEventArgs e)
        {
            if (e.Item.ItemId == Resource.Id.action_help)
            {
                try
                {
                    Android.Widget.Toast toast = Android.Widget.Toast.MakeText(this.Activity, GetString(Resource.String.settings_test_window_toolbar_action_help_toast), Android.Widget.ToastLength.Long);
                    toast.Show();
                }
                catch { }
            }
    }

    /// <summary>
    /// One-shot layout callback: it unsubscribes itself, guarded by IsAlive because a dead
    /// ViewTreeObserver throws on use, then sizes LlyContent to fill the remaining space.
    /// </summary>
    private void OnContentContainerLayout(object sender, EventArgs args)
        {
            if (((ViewTreeObserver)sender).IsAlive)
            {
                ((ViewTreeObserver)sender).GlobalLayout -= OnContentContainerLayout;
            }
            // Example: parent visible height 1600, LlyInfo 400 and LlyButtons 300 give LlyContent
            // a height of 900.
            LlyContent.LayoutParameters.Height = ComputeLayoutHeight();
            LlyContent.RequestLayout();
        }
        /// <summary>
        /// Swaps the attach listener for a layout listener on the now-attached view, so the height
        /// is computed after the first real layout.
        /// </summary>
        private void OnContentAttachedToWindow(object sender, Android.Views.View.ViewAttachedToWindowEventArgs args)
        {
            View attachedView = args.AttachedView;
            attachedView.ViewAttachedToWindow -= OnContentAttachedToWindow;
            attachedView.ViewTreeObserver.GlobalLayout += OnContentContainerLayout;
        }

        /// <summary>
        /// Opens the system Wi-Fi settings; when the user comes back, OnResume runs
        /// CheckVinculationWifiConnection because WifiConnectInProgress is set.
        /// </summary>
        private void BtnConectWifi_Click(object sender, EventArgs e)
        {
            StartActivity(new Intent(Android.Provider.Settings.ActionWifiSettings));
        }

    /// <summary>
    /// Shows the wait dialog, removes the help toolbar group, and waits five seconds before
    /// checking connectivity. If the phone is on the wizard's Wi-Fi it finishes; in every other
    /// case it enables the connect button, disables End and closes the dialog.
    /// </summary>
    private async void BtnEnd_Click(object sender, EventArgs e)
        {
        try
        {
            Dm.SetDialogProgressBar(true, DialogProgressBar);
            if (MainActivity.BottomToolbar.Menu.FindItem(Resource.Id.action_help) != null)
            {
                MainActivity.BottomToolbar.Menu.RemoveGroup(Resource.Id.toggle_group);
            }
            await Task.Delay(5000);

            // isConexion is captured before ComprobarComunicaciones refreshes
            // ComunicacionesClase.SSID, which the comparison below reads.
            bool ConexionPermitida = ComunicacionesClase.isConexion();
            ComunicacionesClase.ComprobarComunicaciones();
            var profiles = Connectivity.ConnectionProfiles;
            // Both conditions are required: the permission flag and a Wi-Fi profile among the
            // Xamarin.Essentials connection profiles.
            if (ConexionPermitida && profiles.Contains(ConnectionProfile.WiFi))
            {
                // Mismatched SSID: the user must switch network, so End is disabled and the
                // connect button takes over until the recheck in OnResume.
                if (ComunicacionesClase.SSID != clsVAssistant.GetWifi().SSID)
                {
                    WifiConnectInProgress = true;
                    SetButtonActive(BtnConnectWifi);
                    SetButtonDisable(BtnEnd);
                    Dm.SetDialogProgressBar(false, DialogProgressBar);
                    return;
                }
                else
                {
                    Dm.SetDialogProgressBar(false, DialogProgressBar);
                    await FinishAssistant();
                }
            }
            else
            {
                // No Wi-Fi or no permitted connection: same button swap as a wrong SSID.
                WifiConnectInProgress = true;
                SetButtonActive(BtnConnectWifi);
                SetButtonDisable(BtnEnd);
                Dm.SetDialogProgressBar(false, DialogProgressBar);
            }
        }
        catch (Exception e1) { Console.WriteLine(e1.ToString()); }
    }

    /// <summary>
    /// Clears the wizard semaphore and the help group, then links devices on a background thread.
    /// It also resets the "NewWindow" counters and replaces the whole wizard stack with the main
    /// windows fragment. Exceptions are only logged, so a failure can leave the wait dialog shown.
    /// </summary>
    public async Task FinishAssistant()
    {
        try
        {
            Dm.SetDialogProgressBar(true, DialogProgressBar);
            if (clsEnvironment.WizardSemaphore)
                clsEnvironment.WizardSemaphore = false;
            if (MainActivity.BottomToolbar.Menu.FindItem(Resource.Id.action_help) != null)
            {
                MainActivity.BottomToolbar.Menu.RemoveGroup(Resource.Id.toggle_group);
            }
            await Task.Delay(5000);
            // Each stored linked id is paired with the wizard's Wi-Fi through
            // LinkerDeviceWifi.add; with an empty list nothing is added, but clsVAssistant is
            // still cleared so no wizard data carries into a later run.
            await Task.Run(() =>
            {
                List<String> listaIdsVinculados = clsVAssistant.GetVinculatedIds();
                if (clsVAssistant.GetVinculatedIds().Count > 0)
                {
                    foreach (String vinculatedIds in listaIdsVinculados)
                    {
                        LinkerDeviceWifi.add(clsVAssistant.GetWifi(), vinculatedIds);
                        Console.WriteLine("LA ID WINDOW ES: {0}", vinculatedIds);
                    }
                }
                clsVAssistant.clear();
            });
            // Removes RegWinNumGlobal and RegWinNum, each removal applied at once; RegWinNumGlobal
            // is the counter SetActiveDevices reads for the registered total.
            ISharedPreferencesEditor prefsEditor = Android.App.Application.Context.GetSharedPreferences("NewWindow", FileCreationMode.Private).Edit();
            prefsEditor.Remove("RegWinNumGlobal");
            prefsEditor.Apply();
            prefsEditor.PutInt("RegWinNumGlobal", 0);
            prefsEditor.Remove("RegWinNum");
            prefsEditor.Apply();
            prefsEditor.PutInt("RegWinNum", 0);
            Fragment fragnav = new VentanasFragmentPrincipal();
            FragmentManager fm2 = Activity.SupportFragmentManager;
            // Each named entry is popped inclusively, removing that entry and everything above it,
            // so all wizard steps, Ajustes and the old Main leave the stack in one pass.
            fm2.PopBackStack("Ajustes", Convert.ToInt32(PopBackStackFlags.Inclusive));
            fm2.PopBackStack("VincAssistant1", Convert.ToInt32(PopBackStackFlags.Inclusive));
            fm2.PopBackStack("VincAssistant2", Convert.ToInt32(PopBackStackFlags.Inclusive));
            fm2.PopBackStack("VincAssistant2ApEsp32", Convert.ToInt32(PopBackStackFlags.Inclusive));
            fm2.PopBackStack("VincAssistant3ApEsp32", Convert.ToInt32(PopBackStackFlags.Inclusive));
            fm2.PopBackStack("VincAssistant3bApEsp32", Convert.ToInt32(PopBackStackFlags.Inclusive));
            fm2.PopBackStack("VincAssistant4ApEsp32", Convert.ToInt32(PopBackStackFlags.Inclusive));
            fm2.PopBackStack("VincAssistant5ApEsp32", Convert.ToInt32(PopBackStackFlags.Inclusive));
            fm2.PopBackStack("VincAssistant6ApEsp32", Convert.ToInt32(PopBackStackFlags.Inclusive));
            fm2.PopBackStack("Main", Convert.ToInt32(PopBackStackFlags.Inclusive));
            FragmentTransaction fm = fm2.BeginTransaction();
            Dm.SetDialogProgressBar(false, DialogProgressBar);
            // The same animation pair is used for enter/exit and pop enter/pop exit.
            fm.SetCustomAnimations(Resource.Animation.no_animation_push_right_to_left, Resource.Animation.no_animation_push_right_to_left_out, Resource.Animation.no_animation_push_right_to_left, Resource.Animation.no_animation_push_right_to_left_out);
            fm.Replace(Resource.Id.FragmentContainer, fragnav);
            // Added under "Main" so the next finish, which pops "Main" inclusively, removes this
            // entry too and keeps a single main entry.
            fm.AddToBackStack("Main");
            fm.Commit();
        }
        catch (Exception e) { Console.WriteLine(e.ToString()); }
    }

    public async Task UpdateNetworkToolbarItems()
        {
            await MainActivity.ConfigureNetworkStatusIconsAsync();
        }

        /// <summary>
        /// Must run before OnResume uses Dm and the dialogs, since InitWidget creates them; the
        /// click handlers added here are removed in Dispose.
        /// </summary>
        private void Init(View view)
        {
            MainActivity = (DrawerActivityPrincipal)Activity;
            Am = new AnimationManager(Activity);
            HelpActive = false;
            LlyInfo = view.FindViewById<LinearLayout>(Resource.Id.LlyInfo);
            LlyContent = view.FindViewById<LinearLayout>(Resource.Id.LlyContent);
            LlyButtons = view.FindViewById<LinearLayout>(Resource.Id.LlyButtons);
            ImgArrow = view.FindViewById<AppCompatImageView>(Resource.Id.ImgArrow);
            ImgNumber = view.FindViewById<AppCompatImageView>(Resource.Id.ImgNumber);
            RlTextInfo = view.FindViewById<RelativeLayout>(Resource.Id.RlTextInfo);
            TVStepInfo = view.FindViewById<TextView>(Resource.Id.TVStepInfo);
            TVInfo = view.FindViewById<TextView>(Resource.Id.TVInfo);
            ImgSecuence = view.FindViewById<AppCompatImageView>(Resource.Id.ImgSecuence);
            BtnConnectWifi = view.FindViewById<Button>(Resource.Id.BtnConnectWifi);
            BtnEnd = view.FindViewById<Button>(Resource.Id.BtnEnd);
            InitWidget();
            BtnEnd.Click += BtnEnd_Click;
            BtnConnectWifi.Click += BtnConectWifi_Click;
        }

        /// <summary>
        /// Sets the icon and initial texts, enables End, and creates the DialogManager with two
        /// dialogs from the same layout. Only DialogProgressBar gets the wait text in CAPBDLblInfo,
        /// which CheckVinculationWifiConnection later replaces.
        /// </summary>
        public void InitWidget()
        {
            if (OneDevice)
            {
                ImgNumber.SetImageResource(Resource.Drawable.icon_ap_int);
            }
            else
            {
                ImgNumber.SetImageResource(Resource.Drawable.icon_multiple_device);
            }
            TVStepInfo.Text = GetString(Resource.String.vinc_assistant_6_info_step);
            TVInfo.Text = GetString(Resource.String.vinc_assistant_6_info_text_init);
            BtnEnd.Enabled = true;
            BtnEnd.SetBackgroundResource(Resource.Drawable.CustomButton);
            BtnEnd.Alpha = 1f;
            Dm = new DialogManager(Activity);
            DialogProgressBar = Dm.CreateCustomDialogProgressBar(Resource.Layout.CustomAlertProgressBarDialog, Resource.Id.CAPBDLblInfo, GetString(Resource.String.dialog_mensaje_por_favor_espere), false);
            ProgressRingBar = Dm.CreateDialogProgressBar(Resource.Layout.CustomAlertProgressBarDialog, false);
        }

        /// <summary>
        /// Starts the entrance animations through AnimationManager: slide-in for the two images,
        /// fade for the text container and pop-up for the sequence image.
        /// </summary>
        public void InitAnimationWidget()
        {
            Am.InitAnimationSlideInTop(ImgNumber);
            Am.InitAnimationSlideInTop(ImgArrow);
            Am.InitAnimationFadeInContainer(RlTextInfo);
            Am.InitAnimationPopUp(ImgSecuence);
        }

        /// <summary>
        /// Makes the button visible, enabled, opaque and styled; the default stringsRef of -1 keeps
        /// the current text.
        /// </summary>
        public void SetButtonActive(Button button, int stringsRef = -1)
        {
            button.Visibility = Android.Views.ViewStates.Visible;
            button.Enabled = true;
            button.Alpha = 1f;
            button.SetBackgroundResource(Resource.Drawable.CustomButton);
            if (stringsRef != -1)
            {
                button.Text = GetString(stringsRef);
            }
        }

        /// <summary>
        /// Only disables and restyles the button; visibility and alpha stay as they were.
        /// </summary>
        public void SetButtonDisable(Button button, int stringsRef = -1)
        {
            button.Enabled = false;
            button.SetBackgroundResource(Resource.Drawable.CustomButtonDisable);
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
        /// Uses locally visible rectangles, so each height is what is on screen now; a partly
        /// hidden view yields a smaller height and a larger result.
        /// </summary>
        public int ComputeLayoutHeight()
        {
            //Get parent heigth
            RelativeLayout parent = (RelativeLayout)LlyContent.Parent;
            Rect rectangle1 = new Rect();
            parent.GetLocalVisibleRect(rectangle1);
            int parentHeigth = rectangle1.Height();
            //LlyInfo heigth
            Rect rectangle2 = new Rect();
            LlyInfo.GetLocalVisibleRect(rectangle2);
            int LlyInfoHeigth = rectangle2.Height(); ;
            //LlyButtons heigth
            Rect rectangle3 = new Rect();
            LlyButtons.GetLocalVisibleRect(rectangle3);
            int LlyButtonsHeigth = rectangle3.Height(); ;

            return parentHeigth - LlyInfoHeigth - LlyButtonsHeigth;
        }

        /// <summary>
        /// Shows the ring dialog, sleeps six seconds on a worker thread, then reads the registered
        /// count and posts the text to the UI thread. Example: RegWinNumGlobal 2 and
        /// DeviceNumberFounded 3 produce the info text with 2 and 3 between the localized parts.
        /// Exceptions are logged and the dialog is still closed.
        /// </summary>
        public async Task SetActiveDevices()
        {
            Dm.SetDialogProgressBar(true, ProgressRingBar);
            await Task.Run(() =>
            {
                try
                {
                    Thread.Sleep(6000);
                    ISharedPreferences prefWindow = Android.App.Application.Context.GetSharedPreferences("NewWindow", FileCreationMode.Private);
                    ISharedPreferencesEditor prefWindowEditor = prefWindow.Edit();
                    int RegWinNumber = 0;
                    if (OneDevice)
                    {
                        RegWinNumber = 1;
                    }
                    else
                    {
                        RegWinNumber = prefWindow.GetInt("RegWinNumGlobal", 0);
                    }
                    // TextView updates must happen on the UI thread, hence RunOnUiThread from
                    // inside the worker.
                    Activity.RunOnUiThread(() =>
                    {
                        //Actualización del texto de vinculaciones realizadas
                        TVInfo.Text = GetString(Resource.String.vinc_assistant_6_info_text) + " " + RegWinNumber.ToString() + " " + GetString(Resource.String.vinc_assistant_6_info_text_2) + " " + DeviceNumberFounded.ToString() +" " + GetString(Resource.String.vinc_assistant_6_info_text_end);
                    });
                }
                catch (Exception e)
                {
                    Console.WriteLine(e.ToString());
                }
            });

            Dm.SetDialogProgressBar(false, ProgressRingBar);
        }

        /// <summary>
        /// Runs synchronously on the UI thread. On an SSID match it hides the connect button,
        /// enables End and clears the pending flag. On a mismatch it leaves the buttons alone so
        /// the user can retry from the settings screen.
        /// </summary>
        public void CheckVinculationWifiConnection()
        {
            Dm.SetDialogProgressBar(true, DialogProgressBar);
            // Replaces the dialog's label with the Wi-Fi wait message; the dialog keeps this text
            // for later uses.
            Dm.ChangeDialogProgressText(Resource.Id.CAPBDLblInfo, GetString(Resource.String.esp_toast_wait_wifi), DialogProgressBar);
            ComunicacionesClase.ComprobarComunicaciones();
            if (ComunicacionesClase.SSID == clsVAssistant.GetWifi().SSID)
            {
                BtnConnectWifi.Visibility = Android.Views.ViewStates.Gone;
                SetButtonActive(BtnEnd);
                WifiConnectInProgress = false;
            }
            Dm.SetDialogProgressBar(false, DialogProgressBar);
        }

        /// <summary>
        /// Inflates the menu only when the help item is absent, because each inflation would append
        /// duplicate items to the shared activity toolbar.
        /// </summary>
        private void InitBottomToolBar(int menuId = 0)
        {
            MainActivity = (DrawerActivityPrincipal)Activity;
            if (menuId != 0 && MainActivity.BottomToolbar.Menu.FindItem(Resource.Id.action_help) == null)
            {
                MainActivity.BottomToolbar.InflateMenu(menuId);
            }
        }

        /// <summary>
        /// Chooses the badged or plain help icon; it does nothing if the help item is not present.
        /// </summary>
        private void ToggleBadgeHelpItem(bool helpActive)
        {
            if (MainActivity.BottomToolbar.Menu.FindItem(Resource.Id.action_help) != null)
            {
                if (helpActive)
                {
                    MainActivity.BottomToolbar.Menu.FindItem(Resource.Id.action_help).SetIcon(Resource.Drawable.helpmenubadge);
                }
                else
                {
                    MainActivity.BottomToolbar.Menu.FindItem(Resource.Id.action_help).SetIcon(Resource.Drawable.helpmenu);
                }
            }
        }

        /// <summary>
        /// Unhooks the click handlers added in Init, then drops the view and dialog references and
        /// requests a garbage collection; each stage has its own try so one failure does not skip
        /// the others.
        /// </summary>
        public void Dispose()
        {
            try
            {
                BtnConnectWifi.Click -= BtnConectWifi_Click;
                BtnEnd.Click -= BtnEnd_Click;
            }
            catch { }

            try
            {
                LlyInfo = null; LlyContent = null; LlyButtons = null;
                ImgArrow = null; ImgNumber = null;
                RlTextInfo = null;
                TVStepInfo = null; TVInfo = null;
                BtnEnd = null; BtnConnectWifi = null;
                DialogProgressBar = null; ProgressRingBar = null;
            }
            catch { }

            try
            {
                LlyInfo?.Dispose(); LlyContent?.Dispose(); LlyButtons?.Dispose();
                ImgArrow?.Dispose(); ImgNumber?.Dispose();
                RlTextInfo?.Dispose();
                TVStepInfo?.Dispose(); TVInfo?.Dispose();
                BtnEnd?.Dispose(); BtnConnectWifi?.Dispose();
                DialogProgressBar?.Dispose(); ProgressRingBar?.Dispose();
            }
            catch { }
            GC.Collect();
        }

    }
}
