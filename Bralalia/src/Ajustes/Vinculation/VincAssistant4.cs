/*
 * Runs the fourth step of a device-linking wizard as an AndroidX fragment. It checks whether the
 * phone is on the device's own Wi-Fi and sends the home network's SSID and passphrase through
 * LinkerUnion.startUnion. It then polls the "NewWindow" shared preferences for a registration
 * count before moving to VincAssistant5. OnCreateView calls Init, which must run first because it
 * sets MainActivity, Dm, the views and the network callback that every other method uses. OnResume
 * then re-runs the connection or notification checks, driven by the InVincProcess,
 * InNotificationChecking and FromBackGround flags. Long waits poll in one-second or three-second
 * steps behind the DialogProgressBar dialog, and views are updated through RunOnUiThread when work
 * runs on pool threads.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;

using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using System.Collections.Generic;
using Android.Graphics;
using AndroidX.AppCompat.Widget;
using AndroidX.Fragment.App;
using Bralalia.Linkers.Ajustes;
using Bralalia.Principal.Utils;
using Core.Communications.Vinculation;
using Bralalia.Ajustes.Configurador;
using Bralalia.Comunicaciones;

using Android.Net.Wifi;

using Android.Net;

using Fragment = AndroidX.Fragment.App.Fragment;
using FragmentManager = AndroidX.Fragment.App.FragmentManager;
using FragmentTransaction = AndroidX.Fragment.App.FragmentTransaction;

namespace Bralalia.Ajustes.Vinculation
{
    /// <summary>
    /// Wizard step fragment; it also acts as the bottom-toolbar listener so the help item can open
    /// the offline help dialog.
    /// </summary>
    public class VincAssistant4 : AndroidX.Fragment.App.Fragment, IToolBarListener
    {
        /// <summary>
        /// Layout inflated in OnCreateView and returned to the fragment manager.
        /// </summary>
        public View rootview;

        public LinearLayout LlyInfo;
        public LinearLayout LlyContent;
        public LinearLayout LlyButtons;
        public AndroidX.AppCompat.Widget.AppCompatImageView ImgArrow;

        // Views
        public AndroidX.AppCompat.Widget.AppCompatImageView ImgNumber;
        public RelativeLayout RlTextInfo;
        public TextView TVStepInfo;
        public TextView TVInfo;
        
        public AndroidX.AppCompat.Widget.AppCompatImageView ImgSuccess;
        
        public Button BtnConnectAP;
        public Button BtnVinculation;
        
        public Button BtnNext;
        public Button BtnExit;

        /// <summary>
        /// Created in Init; replays the slide and fade entry animations on every resume.
        /// </summary>
        public AnimationManager Am;
        /// <summary>
        /// Created in InitWidget; every show, hide and text change of DialogProgressBar goes
        /// through this manager.
        /// </summary>
        public DialogManager Dm;

        // Progress Dialog etc
        public Dialog DialogProgressBar;
        public Dialog ProgressRingBar;
        /// <summary>
        /// Builder for the exit confirmation; kept in a field so Dispose can release it.
        /// </summary>
        public AlertDialog.Builder CDialog;

        /// <summary>
        /// Shared by all instances and looked up once from the application context when the type is
        /// first used.
        /// </summary>
        public static WifiManager WifiManager { get;  } = (WifiManager)Application.Context.GetSystemService("wifi");

        /// <summary>
        /// Set in OnPause and cleared at the end of OnResume; while true, that resume skips
        /// refreshing the network toolbar icons.
        /// </summary>
        public bool FromBackGround;
        /// <summary>
        /// Set by Init and by the connect button, and cleared by CheckBDCompactConnection once it
        /// has shown a result.
        /// </summary>
        public bool BdCompactConnectInProgress;
        /// <summary>
        /// True while the union request and its follow-up run; OnResume skips
        /// CheckBDCompactConnection while it is set, so returning from the settings screen does not
        /// reset the buttons mid-process.
        /// </summary>
        public bool InVincProcess;
        /// <summary>
        /// Set by ConnectToWifi and cleared by CheckNotification once internet is found; while
        /// true, each OnResume runs CheckNotification.
        /// </summary>
        public bool InNotificationChecking;

        public System.Threading.CancellationTokenSource cts;

        Activity activity;

        /// <summary>
        /// Host activity cast in Init and InitBottomToolBar; the bottom toolbar and network status
        /// icons are reached through it.
        /// </summary>
        public DrawerActivityPrincipal MainActivity;

        /// <summary>
        /// Chooses the help icon variant in ToggleBadgeHelpItem; Init resets it to false.
        /// </summary>
        public bool HelpActive;

        /// <summary>
        /// Static so the nested NetworkCallback can bind the process without an instance reference;
        /// RequestNetwork overwrites it with the activity's service.
        /// </summary>
        public static ConnectivityManager connectivityManager { get; set; } = (ConnectivityManager)Android.App.Application.Context.GetSystemService("connectivity");

        public VincAssistant4()
        {
            
        }

        public VincAssistant4(Activity activity)
        {
            this.activity = activity;
        }


        

        /// <summary>
        /// Inflates the layout and wires everything through Init. It then arranges for LlyContent's
        /// height to be fixed after the first layout and makes sure the help item is on the bottom
        /// toolbar. Any exception, including a host activity that is not a DrawerActivityPrincipal,
        /// falls back to the base implementation's view.
        /// </summary>
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            try
            {
                rootview = inflater.Inflate(Resource.Layout.fragment_vinc_assistant_4, container, false);
                Activity.Title = GetString(Resource.String.Device_Config_Title);
                HasOptionsMenu = true;
                Init(rootview);

                // ComputeLayoutHeight reads visible rectangles, which only hold real sizes after
                // layout, so the height is set from the first global layout pass. If the view is
                // not yet attached, the layout listener is added once it is.
                if (LlyContent.IsAttachedToWindow)
                {
                    LlyContent.ViewTreeObserver.GlobalLayout += OnContentContainerLayout;
                }
                else
                {
                    // Defer initial content layout calculation until contents
                    // are attached to the window.
                    LlyContent.ViewAttachedToWindow += OnContentAttachedToWindow;
                }

                // Inflating only when HelpItem is missing keeps repeated creation of this fragment
                // from adding a second help item.
                if (MainActivity.BottomToolbar.Menu.FindItem(Resource.Id.HelpItem) == null)
                {
                    InitBottomToolBar(Resource.Menu.navigation_bar_help_item);
                }
                // HelpActive was just reset to false by Init, so this shows the plain help icon.
                ToggleBadgeHelpItem(HelpActive);

                return rootview;
            }
            catch
            {
                return base.OnCreateView(inflater, container, savedInstanceState);
            }
        }

        /// <summary>
        /// Async void lifecycle override; the checks are awaited in order. First the entry
        /// animations run, then the device-connection check unless linking is under way, then the
        /// pending notification check, and finally the toolbar refresh unless the fragment is
        /// coming back from the background.
        /// </summary>
        public override async void OnResume()
        {
            base.OnResume();

            InitAnimationWidget();

            // Check if is BDC Connected
            if (!InVincProcess)
            {
                // Runs on the UI thread after the await because the lifecycle call started there,
                // which matters since CheckBDCompactConnection sets views directly.
                await CheckBDCompactConnection();
            }

            if (InNotificationChecking)
            {
                await CheckNotification();
            }

            if (!FromBackGround)
            {
                await UpdateNetworkToolbarItems();
            }
            // Cleared after the checks so only the resume right after a pause skips the toolbar
            // refresh.
            FromBackGround = false;
        }

        public override void OnPause()
        {
            base.OnPause();

            FromBackGround = true;
        }

        /// <summary>
        /// Clears the static WizardSemaphore flag when it is set and then releases views and
        /// handlers through Dispose. An exception from either step is swallowed so teardown never
        /// throws.
        /// </summary>
        public override void OnDestroy()
        {
            try
            {
                base.OnDestroy();
                if (Core.Environment.clsEnvironment.WizardSemaphore)
                {
                    Core.Environment.clsEnvironment.WizardSemaphore = false;
                }
                Dispose();
            }
            catch { }
        }

        /// <summary>
        /// Opens DialogFragmentHelp for section 9 in offline mode under the tag "dialog". Any
        /// earlier dialog with that tag is removed in the same transaction, and the back-stack
        /// entry lets Back close it. Afterwards the help icon is set back to its plain form.
        /// </summary>
        public void ToolbarBottom_MenuItemClick(object sender, AndroidX.AppCompat.Widget.Toolbar.MenuItemClickEventArgs e)
        {
            if (e.Item.ItemId == Resource.Id.HelpItem)
            {
                try
                {
                    // Invocación del Fragment con los párrafos e infografía
                    AndroidX.Fragment.App.FragmentManager ft = this.Activity.SupportFragmentManager;
                    //GENERAMOS UNA TRANSACCION     
                    AndroidX.Fragment.App.FragmentTransaction Transaction = ft.BeginTransaction();
                    AndroidX.Fragment.App.Fragment prev = ft.FindFragmentByTag("dialog");
                    if (prev != null)
                    {
                        // SI EXISTE ANTERIORMENTE, LO ELIMINAMOS Y PROSEGUIMOS...  
                        Transaction.Remove(prev);
                    }
                    Transaction.AddToBackStack(null);
                    DialogFragmentHelp frag = DialogFragmentHelp.NewInstance(null);
                    frag.Section = 9;
                    frag.Offline = true; // true offline t.ex en la vinculación
                    frag.Show(Transaction, "dialog");
                    MainActivity.BottomToolbar.Menu.FindItem(Resource.Id.HelpItem).SetIcon(Resource.Drawable.bottom_ic_help);    //cambiamos el icono   
                }
                catch { }                
            }
        }
        /// <summary>
        /// One-shot layout handler that sizes LlyContent to fill the space left between the info
        /// block and the button row.
        /// </summary>
        private void OnContentContainerLayout(object sender, EventArgs args)
        {
            // Compute expected height of the
            // content container.
            var viewTreeObserver = (ViewTreeObserver)sender;

            // A ViewTreeObserver that is no longer alive throws on any call, so removal is
            // attempted only on a live one. Unsubscribing first keeps the RequestLayout below from
            // running this handler again.
            if (viewTreeObserver.IsAlive)
            {
                // Remove the event handler before calling ComputeLayoutHeight().
                viewTreeObserver.GlobalLayout -= OnContentContainerLayout;
            }
            LlyContent.LayoutParameters.Height = ComputeLayoutHeight();
            LlyContent.RequestLayout();
        }
        /// <summary>
        /// One-shot attach handler that hands over to OnContentContainerLayout once the view has a
        /// window.
        /// </summary>
        private void OnContentAttachedToWindow(object sender, View.ViewAttachedToWindowEventArgs args)
        {
            // The content view is now attached to the window, so
            // listen for its layout.
            var view = args.AttachedView;

            // Remove the event handler before listening for the layout.
            view.ViewAttachedToWindow -= OnContentAttachedToWindow;

            view.ViewTreeObserver.GlobalLayout += OnContentContainerLayout;
        }



        /// <summary>
        /// Sends the user to the system Wi-Fi settings to join the device network; on return,
        /// OnResume runs CheckBDCompactConnection to read the new state.
        /// </summary>
        private void BtnConnectAP_Click(object sender, EventArgs e)
        {
            BdCompactConnectInProgress = true;
            StartActivity(new Intent(Android.Provider.Settings.ActionWifiSettings));
        }

        /// <summary>
        /// Asks before leaving. Confirming tears down the linking data and returns to settings;
        /// declining calls DeleteVinculationData(false), which only hides the progress dialog and
        /// shows a toast.
        /// </summary>
        private void BtnExit_Click(object sender, EventArgs e)
        {
            CDialog = new AlertDialog.Builder(Activity);
            CDialog.SetTitle(GetString(Resource.String.ExitQuestion));
            CDialog.SetMessage(GetString(Resource.String.ExitEnviroment));
            CDialog.SetCancelable(true);

            CDialog.SetPositiveButton(Resource.String.ConfirmSalir, async (senderAlert, args) =>
            {
                await DeleteVinculationData(true);
            });

            CDialog.SetNegativeButton(Resource.String.CancelSalir, async (senderAlert, args) =>
            {
                await DeleteVinculationData(false);
            });

            Dialog dialog = CDialog.Create();
            dialog.Show();
        }

        /// <summary>
        /// Moves straight to step five with the same slide animations and back-stack name that
        /// FinishVinculation uses.
        /// </summary>
        private void BtnNext_Click(object sender, EventArgs e)
        {
            Fragment fragment = new VincAssistant5();
            FragmentTransaction manager = Activity.SupportFragmentManager.BeginTransaction();
            manager.SetCustomAnimations(Resource.Animation.fragment_slide_in_right, Resource.Animation.fragment_slide_out_left, Resource.Animation.fragment_slide_in_left, Resource.Animation.fragment_slide_out_right);
            manager.Replace(Resource.Id.content_frame, fragment);
            manager.AddToBackStack("VincAssistant5");
            manager.Commit();
        }

        /// <summary>
        /// Starts the union. It clears the registration counters, waits up to 60 seconds for a
        /// Wi-Fi profile and sends the credentials on a pool thread. What follows depends on the
        /// result and the device type: the finishing path, an 8-second wait ending in a retry
        /// prompt, or an immediate retry prompt.
        /// </summary>
        private async void BtnVinculation_Click(object sender, EventArgs e)
        {
            // Removing RegWinNum means GetInt returns its default of 0, so TimeToRegDevices, which
            // waits for a value above 0, only reacts to registrations made after this press.
            Android.Content.ISharedPreferencesEditor editor = Android.App.Application.Context.GetSharedPreferences("NewWindow", FileCreationMode.Private).Edit();
            editor.Remove("RegWinNumGlobal");
            editor.Apply();
            editor.PutInt("RegWinNumGlobal", 0);
            editor.Remove("RegWinNum");
            editor.Apply();
            editor.PutInt("RegWinNum", 0);

            // The grey check marks the result as pending until startUnion answers.
            ImgSuccess.SetImageResource(Resource.Drawable.check_grey);
            Dm.SetDialogProgressBar(true, DialogProgressBar);
            Dm.ChangeDialogProgressText(Resource.Id.msgTextProgress, GetString(Resource.String.Info_ConectionWindow), DialogProgressBar);
            // The short delay lets the progress dialog draw before the polling loop starts.
            await Task.Delay(100);

            int Eje = 0;
            int ConTypeTimeOut = 60;
            IEnumerable<ConnectionProfile> MyNewProfile;

            // Profiles are read before each 1-second delay. Wi-Fi on the first read ends the loop
            // with Eje at 1; no Wi-Fi runs 60 passes, about 60 seconds, leaving Eje at 60.
            do
            {
                MyNewProfile = Connectivity.ConnectionProfiles;
                await Task.Delay(1000);
                Eje++;

            } while (Eje != ConTypeTimeOut && !MyNewProfile.Contains(ConnectionProfile.WiFi));

            Dm.SetDialogProgressBar(false, DialogProgressBar);

            // Eje below 60 means the loop ended because Wi-Fi showed up; if Wi-Fi first appears on
            // the 60th read, Eje is 60 and the else branch runs.
            if (Eje < ConTypeTimeOut)
            {
                try
                {
                    InVincProcess = true;
                    bool RequestResult = false;
                    Dm.SetDialogProgressBar(true, DialogProgressBar);
                    await Task.Delay(100);
                    // startUnion runs on a pool thread, so every view change inside this block is
                    // posted with RunOnUiThread.
                    await Task.Run(async () =>
                    {
                        // The window, SSID and passphrase were stored in clsConfigurador by
                        // CheckBDCompactConnection when it accepted the current network.
                        RequestResult = LinkerUnion.startUnion(clsConfigurador.ConnectedWindow, clsConfigurador.Ssid, clsConfigurador.Psk);

                        if (RequestResult)
                        {
                            // Per the inline labels, type 1 is the BDC device and any other value
                            // the SSL device. The two types take opposite branches for the same
                            // startUnion result.
                            if (clsVAssistant.deviceType() == 1)        //BDC
                            {
                                Activity.RunOnUiThread(() =>
                                {
                                    // Cambiar imagen cuadro.
                                    ImgSuccess.SetImageResource(Resource.Drawable.check);
                                    Dm.ChangeDialogProgressText(Resource.Id.msgTextProgress, GetString(Resource.String.Registring), DialogProgressBar);
                                    Toast.MakeText(Activity, GetString(Resource.String.ConnectedWth) + " BralaLia Compact", ToastLength.Long).Show();
                                });
                                // For type 1 with a true result, the success state stays visible
                                // for 8 seconds and is then replaced by the failure message and a
                                // Try Again button.
                                await Task.Delay(8000);
                                Activity.RunOnUiThread(() =>
                                {
                                    // Cambiar imagen cuadro.
                                    ImgSuccess.SetImageResource(Resource.Drawable.ic_warning);
                                    TVInfo.Text = GetString(Resource.String.Info_VinculationFail);
                                    SetButtonTitle(BtnVinculation, Resource.String.Button_TryAgain);
                                    Dm.SetDialogProgressBar(false, DialogProgressBar);
                                });
                            }
                            else        //SSL
                            {
                                Activity.RunOnUiThread(() =>
                                {
                                    // Cambiar imagen cuadro.
                                    ImgSuccess.SetImageResource(Resource.Drawable.check);
                                    Dm.ChangeDialogProgressText(Resource.Id.msgTextProgress, GetString(Resource.String.Registring), DialogProgressBar);
                                    Toast.MakeText(Activity, GetString(Resource.String.ConnectedWth) + " BralaLia Compact SSL", ToastLength.Long).Show();
                                    Dm.ChangeDialogProgressText(Resource.Id.msgTextProgress, GetString(Resource.String.Verifying_Connection), DialogProgressBar);
                                });

                                // Waits up to five pings, about 15 seconds, for internet;
                                // FinishVinculation then runs whatever the answer was.
                                await CheckInternetConnectionState();
                                //Eliminar Progress bar.
                                Activity.RunOnUiThread(() =>
                                {
                                    Dm.SetDialogProgressBar(false, DialogProgressBar);
                                });

                                await FinishVinculation();
                            }                   
                        }
                        else
                        {
                            // Cleared so a later OnResume runs CheckBDCompactConnection again.
                            InVincProcess = false;
                            if (clsVAssistant.deviceType() == 1)        //BDC
                            {
                                Activity.RunOnUiThread(() =>
                                {
                                    // Cambiar imagen cuadro.
                                    ImgSuccess.SetImageResource(Resource.Drawable.check);
                                    Dm.ChangeDialogProgressText(Resource.Id.msgTextProgress, GetString(Resource.String.Registring), DialogProgressBar);
                                    Toast.MakeText(Activity, GetString(Resource.String.ConnectedWth) + " BralaLia Compact", ToastLength.Long).Show();
                                    //Cambiar Mensaje
                                    Dm.ChangeDialogProgressText(Resource.Id.msgTextProgress, GetString(Resource.String.Verifying_Connection), DialogProgressBar);
                                });
                                // For type 1 a false result leads into the same internet wait and
                                // finishing path that the SSL branch takes on a true result.
                                await CheckInternetConnectionState();
                                //Eliminar Progress bar.
                                Activity.RunOnUiThread(() =>
                                {
                                    Dm.SetDialogProgressBar(false, DialogProgressBar);
                                });

                                await FinishVinculation();
                            }
                            else        //SSL
                            {
                                Activity.RunOnUiThread(() =>
                                {
                                    // Cambiar imagen cuadro.
                                    ImgSuccess.SetImageResource(Resource.Drawable.ic_warning);
                                    TVInfo.Text = GetString(Resource.String.Info_VinculationFail_SSL);
                                    SetButtonTitle(BtnVinculation, Resource.String.Button_TryAgain);
                                    Dm.SetDialogProgressBar(false, DialogProgressBar);
                                });
                            }
                        }

                    });
                }
                catch
                {
                    // Any exception from the union block, including from startUnion, shows the SSL
                    // failure text with a Try Again button and an error toast.
                    InVincProcess = false;
                    Activity.RunOnUiThread(() =>
                    {
                        // Cambiar imagen cuadro.
                        ImgSuccess.SetImageResource(Resource.Drawable.ic_warning);
                        TVInfo.Text = GetString(Resource.String.Info_VinculationFail_SSL);
                        SetButtonTitle(BtnVinculation, Resource.String.Button_TryAgain);
                        Dm.SetDialogProgressBar(false, DialogProgressBar);
                        Toast.MakeText(Activity, GetString(Resource.String.VinculationError), ToastLength.Long).Show();
                    });
                }
            }
            else
            {
                // No Wi-Fi within the 60 seconds, so the connection check runs again and refreshes
                // the status and buttons.
                await CheckBDCompactConnection();
            }
        }

        /// <summary>
        /// Waits up to 50 seconds for a registration count in shared preferences and advances to
        /// step 5 if one arrives. Otherwise it checks for internet: with none, it toggles Wi-Fi
        /// once on older Android and tries again, else asks the user to reconnect; with internet,
        /// it waits another 20 seconds before giving up with a "not received" message.
        /// </summary>
        public async Task FinishVinculation(bool WifiToggled = false)
        {
            this.Activity.RunOnUiThread(() =>
            {
                Dm.SetDialogProgressBar(true, DialogProgressBar);
                Dm.ChangeDialogProgressText(Resource.Id.msgTextProgress, GetString(Resource.String.Finishing_Vinculation), DialogProgressBar);
            });

            await Task.Delay(100);
            // TimeToRegDevices checks once per second, so this waits up to about 50 seconds for
            // RegWinNum to rise above 0.
            if (await TimeToRegDevices(50))
            {
                this.Activity.RunOnUiThread(() =>
                {
                    Dm.ChangeDialogProgressText(Resource.Id.msgTextProgress, GetString(Resource.String.Register_completed), DialogProgressBar);
                });
                
                // Leaves the completed message on screen for 2 seconds before the fragment is
                // replaced.
                await Task.Delay(2000);
                Fragment fragment = new VincAssistant5();
                FragmentManager manager = Activity.SupportFragmentManager;
                // Cleared before navigating, so returning here through Back lets OnResume check
                // the connection again.
                InVincProcess = false;
                this.Activity.RunOnUiThread(() =>
                {
                    Dm.SetDialogProgressBar(false, DialogProgressBar);
                });

                FragmentTransaction fragmentTransaction = manager.BeginTransaction();
                fragmentTransaction.SetCustomAnimations(Resource.Animation.fragment_slide_in_right, Resource.Animation.fragment_slide_out_left, Resource.Animation.fragment_slide_in_left, Resource.Animation.fragment_slide_out_right);
                fragmentTransaction.Replace(Resource.Id.content_frame, fragment);
                fragmentTransaction.AddToBackStack("VincAssistant5");
                fragmentTransaction.Commit();
            }
            else
            {
                // Up to five pings about 3 seconds apart, roughly 15 seconds, before internet is
                // treated as missing.
                if (!await CheckInternetConnectionState())
                {
                    // API level 29 is where SetWifiEnabled stops working for ordinary apps. Below
                    // 29, Wi-Fi is cycled off for 2 seconds and back on, once, and the method then
                    // calls itself; if that fails too, the user is asked to reconnect.
                    if ((int)Build.VERSION.SdkInt < 29 && !WifiToggled)
                    {
                        WifiManager Wm = (WifiManager)Context.GetSystemService(Context.WifiService);
                        Wm.SetWifiEnabled(false);
                        await Task.Delay(2000);
                        Wm.SetWifiEnabled(true);

                        Activity.RunOnUiThread(() =>
                        {
                            Dm.SetDialogProgressBar(false, DialogProgressBar);
                        });

                        // The recursive call passes WifiToggled as true, so Wi-Fi is cycled at
                        // most once per finishing attempt.
                        await FinishVinculation(true);
                    }
                    else
                    {
                        Activity.RunOnUiThread(() =>
                        {
                            Dm.SetDialogProgressBar(false, DialogProgressBar);
                        });

                        // On API 29 and later the app cannot switch Wi-Fi itself (and below it the
                        // one toggle did not help), so the user is sent to pick the home network
                        // by hand. ConnectToWifi sets InNotificationChecking, which makes the next
                        // OnResume run CheckNotification.
                        await ConnectToWifi(
                            clsVAssistant.GetWifi().SSID,
                            clsVAssistant.GetWifi().Pass);
                    }
                }
                else
                {
                    //Comprobar notificación
                    if (await TimeToRegDevices(20))
                    {
                        this.Activity.RunOnUiThread(() =>
                        {
                            Dm.ChangeDialogProgressText(Resource.Id.msgTextProgress, GetString(Resource.String.Register_completed), DialogProgressBar);
                        });

                        await Task.Delay(2000);
                        Fragment fragment = new VincAssistant5();
                        FragmentManager manager = Activity.SupportFragmentManager;
                        InVincProcess = false;
                        this.Activity.RunOnUiThread(() =>
                        {
                            Dm.SetDialogProgressBar(false, DialogProgressBar);
                        });

                        FragmentTransaction fragmentTransaction = manager.BeginTransaction();
                        fragmentTransaction.SetCustomAnimations(Resource.Animation.fragment_slide_in_right, Resource.Animation.fragment_slide_out_left, Resource.Animation.fragment_slide_in_left, Resource.Animation.fragment_slide_out_right);
                        fragmentTransaction.Replace(Resource.Id.content_frame, fragment);
                        fragmentTransaction.AddToBackStack("VincAssistant5");
                        fragmentTransaction.Commit();
                    }
                    else
                    {
                        // The question-mark icon and the disabled link button show that no
                        // registration count arrived within either wait.
                        this.Activity.RunOnUiThread(() =>
                        {
                            // Cambiar imagen cuadro.
                            ImgSuccess.SetImageResource(Resource.Drawable.check_question);
                            TVInfo.Text = GetString(Resource.String.RegNotReceived);
                            SetButtonDisable(BtnVinculation);
                            Dm.SetDialogProgressBar(false, DialogProgressBar);
                            System.Console.WriteLine("No llegó la notificación");
                        });
                    }
                }
            }
        }


        /// <summary>
        /// Polls on a pool thread, re-reading RegWinNum from the "NewWindow" preferences once per
        /// second for up to myTimeout checks. It returns true at the first value above 0. For
        /// example, with myTimeout 50 and the value set 12.5 seconds in, the check at 13 seconds
        /// sees it. With no value it returns false after 50 checks, about 50 seconds. A myTimeout
        /// of 0 or less returns false at once.
        /// </summary>
        public async Task<bool> TimeToRegDevices(int myTimeout)
        {
            bool Register = false;
            await Task.Run(() =>
            {
                try
                {
                    int Timeout = myTimeout;
                    int ConTimeOut = 0;
                    ISharedPreferences prefs = Android.App.Application.Context.GetSharedPreferences(
                        "NewWindow", FileCreationMode.Private);

                    while (ConTimeOut < Timeout)
                    {
                        if (prefs.GetInt("RegWinNum", 0) > 0)
                        {
                            Register = true;
                            break;
                        }

                        System.Threading.Thread.Sleep(1000);
                        ConTimeOut++;
                    }
                    System.Console.WriteLine("CHecking de registo terminado");
                }
                catch (Exception e)
                {
                    // An exception ends the polling early and is only logged; the result keeps
                    // whatever value it had, normally false.
                    System.Console.WriteLine(e);
                }
            });
            return Register;
        }

        public void RemoveWifi()
        {
        }

        /// <summary>
        /// Delegates to the host activity to redraw the network status icons on the toolbar.
        /// </summary>
        public async Task UpdateNetworkToolbarItems()
        {
            await MainActivity.ConfigureNetworkStatusIconsAsync();
        }

        /// <summary>
        /// Resets the state flags, looks up every view, builds the dialogs through InitWidget,
        /// wires the four buttons and creates the callback that RequestNetwork registers. The cast
        /// to DrawerActivityPrincipal throws if the fragment is hosted elsewhere, which
        /// OnCreateView catches.
        /// </summary>
        private void Init(View view)
        {
            this.MainActivity = (DrawerActivityPrincipal)Activity;
            this.Am = new AnimationManager(Activity);
            this.HelpActive = false;
            this.FromBackGround = false;
            this.BdCompactConnectInProgress = true;
            this.InVincProcess = false;
            this.InNotificationChecking = false;

            LlyInfo = view.FindViewById<LinearLayout>(Resource.Id.LlyInfo);
            LlyContent = view.FindViewById<LinearLayout>(Resource.Id.LlyContent);
            LlyButtons = view.FindViewById<LinearLayout>(Resource.Id.LlyButtons);
            ImgArrow = view.FindViewById<AndroidX.AppCompat.Widget.AppCompatImageView>(Resource.Id.ImgArrow);
            ImgNumber = view.FindViewById<AndroidX.AppCompat.Widget.AppCompatImageView>(Resource.Id.ImgNumber);
            RlTextInfo = view.FindViewById<RelativeLayout>(Resource.Id.RlTextInfo);
            TVStepInfo = view.FindViewById<TextView>(Resource.Id.TvStepInfo);
            TVInfo = view.FindViewById<TextView>(Resource.Id.TvInfo);
            ImgSuccess = view.FindViewById<AndroidX.AppCompat.Widget.AppCompatImageView>(Resource.Id.ImgSuccess);
            BtnConnectAP = view.FindViewById<Button>(Resource.Id.BtnConnectAP);
            BtnVinculation = view.FindViewById<Button>(Resource.Id.BtnVinculation);
            BtnNext = view.FindViewById<Button>(Resource.Id.BtnNext);
            BtnExit = view.FindViewById<Button>(Resource.Id.BtnExit);

            // Must follow the view lookups, since InitWidget sets ImgNumber, TVStepInfo, TVInfo
            // and BtnConnectAP.
            InitWidget();

            BtnVinculation.Click += BtnVinculation_Click;
            BtnConnectAP.Click += BtnConnectAP_Click;
            BtnNext.Click += BtnNext_Click;
            BtnExit.Click += BtnExit_Click;


            // When a requested network becomes available, the process is bound to it so later
            // traffic uses it and the finishing step starts. When the request fails, the Wi-Fi
            // state is checked again. The nested class also binds in OnAvailable before invoking
            // this delegate.
            _callback = new NetworkCallback
            {
                NetworkAvailable = async (Network network) =>
                {

                Toast.MakeText(Activity, GetString(Resource.String.net_available), ToastLength.Long).Show();
                try
                {
                    connectivityManager.BindProcessToNetwork(network);
                }
                catch(Exception e)
                {
                        System.Console.WriteLine("ERROR Unable to Bind process to network {0}", e.Message);
                    }
                await FinishVinculation();
                },
                NetworkUnavailable = async () =>
                {
                    Toast.MakeText(Activity, GetString(Resource.String.net_unavailable), ToastLength.Long).Show();

                    // Revisar si se conectó al wifi
                    await CheckWifiConnection();
                }
            };
        }

        /// <summary>
        /// Shows the step-four image and the "looking for device" texts with the connect button
        /// enabled. It then creates Dm and the two progress dialogs; DialogProgressBar, with its
        /// msgTextProgress text, is the one every later step drives.
        /// </summary>
        public void InitWidget()
        {
            // Imagen cuadro de confirmación.
            ImgNumber.SetImageResource(Resource.Drawable.index_4);

            TVStepInfo.Text = GetString(Resource.String.ConnectBralaliaToWifi);
            TVInfo.Text = GetString(Resource.String.LookingForBralalia);

            // Iniciar Botones
            SetButtonActive(BtnConnectAP);

            Dm = new DialogManager(Activity);
            DialogProgressBar = Dm.CreateCustomDialogProgressBar(Resource.Layout.dialog_progress_layout, Resource.Id.msgTextProgress, GetString(Resource.String.Info_ConectionWindow), false);
            ProgressRingBar = Dm.CreateDialogProgressBar(Resource.Layout.dialog_progress_layout, false);
        }

        public void InitAnimationWidget()
        {
            Am.InitAnimationSlideInTop(ImgNumber);
            Am.InitAnimationSlideInTop(ImgArrow);
            Am.InitAnimationFadeInContainer(RlTextInfo);
        }

        /// <summary>
        /// A stringsRef of -1 keeps the button's current text; any other value replaces it with
        /// that string resource.
        /// </summary>
        public void SetButtonActive(Button button, int stringsRef = -1)
        {
            button.Visibility = ViewStates.Visible;
            button.Enabled = true;
            button.Alpha = 1;
            button.SetBackgroundResource(Resource.Drawable.btn_round_button_active);

            if (stringsRef != -1)
            {
                button.Text = GetString(stringsRef);
            }
        }
        /// <summary>
        /// Unlike SetButtonActive, this leaves visibility and alpha as they are and only disables
        /// the button and swaps its background.
        /// </summary>
        public void SetButtonDisable(Button button, int stringsRef = -1)
        {
            button.Enabled = false;
            button.SetBackgroundResource(Resource.Drawable.btn_round_button_inactive);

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
        /// Height for LlyContent is the parent's visible height minus the visible heights of
        /// LlyInfo and LlyButtons. For example, 1600 minus 300 minus 200 gives 1100 pixels. The
        /// parent cast assumes a RelativeLayout and throws otherwise.
        /// </summary>
        public int ComputeLayoutHeight()
        {
            Rect rectMatchParent = new Rect();
            
            ((RelativeLayout)LlyContent.Parent).GetLocalVisibleRect(rectMatchParent);
            int heightMatchParent = rectMatchParent.Height();
            Rect rectWrapContent1 = new Rect();

            LlyInfo.GetLocalVisibleRect(rectWrapContent1);
            int heightWrapContent1 = rectWrapContent1.Height();
            Rect rectWrapContent2 = new Rect();

            LlyButtons.GetLocalVisibleRect(rectWrapContent2);
            int heightWrapContent2 = rectWrapContent2.Height();

            int resultHeight = heightMatchParent - heightWrapContent1 - heightWrapContent2;

            
            return resultHeight;
        }

        /// <summary>
        /// Refreshes the current SSID and decides whether the phone is on the device's network. On
        /// Wi-Fi, the status text, icon and buttons are set for the device type. Without Wi-Fi, it
        /// polls up to 60 seconds and, if Wi-Fi never appears, starts over. If Wi-Fi appears
        /// earlier, the progress is hidden without setting a status until the next call.
        /// </summary>
        public async Task CheckBDCompactConnection()
        {
            Dm.SetDialogProgressBar(true, DialogProgressBar);
            Dm.ChangeDialogProgressText(Resource.Id.msgTextProgress, GetString(Resource.String.Verifying_Connection), DialogProgressBar);
            await Task.Delay(100);

            // Primero actualizamos el SSID a la red actual en uso
            ComunicacionesClase.ComprobarComunicaciones();
            string SSID = ComunicacionesClase.SSID;

            //Comprobar tipo de conexión para verificar que esté conectado por WiFi
            if (Connectivity.ConnectionProfiles.Contains(ConnectionProfile.WiFi))
            {
                //WiFi activo
                if (clsConfigurador.getConnectedExpress(SSID))
                {
                    // Cambiar imagen cuadro.
                    if (clsVAssistant.deviceType() == 1)
                    {
                        TVInfo.Text = GetString(Resource.String.BDCCorrectly);
                    }
                    else
                    {
                        TVInfo.Text = GetString(Resource.String.BDSSLorrectly);
                    }

                    ImgSuccess.SetImageResource(Resource.Drawable.ic_uncheck);

                    // Cambiar estado botón conexión y vinculación.
                    BtnConnectAP.Visibility = ViewStates.Gone;
                    SetButtonActive(BtnVinculation);

                    // Seteamos el SSID al objeto
                    clsConfigurador.Connected = true;
                    clsConfigurador.setPsk(clsVAssistant.GetWifi().Pass);
                    clsConfigurador.setSsid(clsVAssistant.GetWifi().SSID);

                    clsConfigurador.addConnected();
                    BdCompactConnectInProgress = false;
                }
                else
                {
                    //Mostrar Informe
                    if (clsVAssistant.deviceType() == 1)
                    {
                        TVInfo.Text = GetString(Resource.String.NotConnectedBDC);
                        ImgSuccess.SetImageResource(Resource.Drawable.ic_wifi_error);
                        SetButtonActive(BtnConnectAP);
                        SetButtonDisable(BtnVinculation);
                    }
                    else
                    {
                        TVInfo.Text = GetString(Resource.String.NotConnectedBDS);
                        ImgSuccess.SetImageResource(Resource.Drawable.ic_ssl_warning);
                        SetButtonActive(BtnConnectAP);
                        SetButtonDisable(BtnVinculation);
                    }

                    BdCompactConnectInProgress = false;
                }
                Dm.SetDialogProgressBar(false, DialogProgressBar);
            }
            else
            {
                //No WiFi
                int Eje = 0;
                int ConTypeTimeOut = 60;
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

                    System.Console.WriteLine("Iteración: {0}", Eje);
                    await Task.Delay(1000);
                    Eje++;

                } while (Eje != ConTypeTimeOut && !MyNewProfile.Contains(ConnectionProfile.WiFi));

                // Only reached at the limit; the recursive call repeats the whole check, including
                // another 60-second poll if Wi-Fi is still off.
                if (Eje == ConTypeTimeOut)
                {
                    await CheckBDCompactConnection();
                }

                Dm.SetDialogProgressBar(false, DialogProgressBar);
            }
        }

        /// <summary>
        /// Runs when a requested network turns out to be unavailable. If the phone is on Wi-Fi but
        /// not the device network, it compares the SSID with the home network. A different SSID
        /// shows the connect-to-Wi-Fi prompt, while the home SSID goes straight to
        /// FinishVinculation. Without Wi-Fi it polls up to 60 seconds and starts over at the limit.
        /// </summary>
        public async Task CheckWifiConnection()
        {
            Dm.SetDialogProgressBar(true, DialogProgressBar);
            await Task.Delay(100);

            // Primero actualizamos el SSID a la red actual en uso
            ComunicacionesClase.ComprobarComunicaciones();
            string SSID = ComunicacionesClase.SSID;

            //Comprobar tipo de conexión para verificar que esté conectado por WiFi
            if (Connectivity.ConnectionProfiles.Contains(ConnectionProfile.WiFi))
            {
                //WiFi activo
                if (!clsConfigurador.getConnectedExpress(SSID))
                {
                    //Mostrar Informe
                    if (SSID != clsVAssistant.GetWifi().SSID)
                    {
                        TVInfo.Text = GetString(Resource.String.NotConnectedBDC);
                        ImgSuccess.SetImageResource(Resource.Drawable.ic_wifi_search);
                        SetButtonActive(BtnConnectAP);
                        SetButtonTitle(BtnConnectAP, Resource.String.Button_ConnectWifi);
                        SetButtonDisable(BtnVinculation);
                        Dm.SetDialogProgressBar(false, DialogProgressBar);
                    }
                    else
                    {
                        Dm.SetDialogProgressBar(false, DialogProgressBar);
                        await FinishVinculation();
                    }
                    
                }
            }
            else
            {
                int Eje = 0;
                int ConTypeTimeOut = 60;
                IEnumerable<ConnectionProfile> MyNewProfile;

                do
                {
                    MyNewProfile = Connectivity.ConnectionProfiles;
                    await Task.Delay(1000);
                    Eje++;

                } while (Eje != ConTypeTimeOut && !MyNewProfile.Contains(ConnectionProfile.WiFi));

                if (Eje == ConTypeTimeOut)
                {
                    await CheckWifiConnection();
                }

                Dm.SetDialogProgressBar(false, DialogProgressBar);
            }
        }

        /// <summary>
        /// Pings the configured internet address up to five times with a 3-second pause after each
        /// try, including a successful one. A first-try success returns true after about 3 seconds,
        /// and five failures return false after about 15 seconds plus ping time.
        /// </summary>
        public async Task<bool> CheckInternetConnectionState()
        {
            bool result = false;
            int Eje = 0;
            int ConTypeTimeOut = 5;
            bool res;

            do
            {
                res = await ComunicacionesClase.TestPingAsync(Core.Environment.clsEnvironment.Ip_Internet);

                await Task.Delay(3000);
                Eje++;
            } while (Eje != ConTypeTimeOut && !res);

            if (res)
            {

                // Se detecto conexión de internet.
                result = true;
            }

            return result;
        }

        /// <summary>
        /// Runs from OnResume while InNotificationChecking is set. With internet it clears the flag
        /// and runs the finishing step. Without internet it shows the reconnect prompt again, which
        /// keeps the flag set for the next resume.
        /// </summary>
        public async Task CheckNotification()
        {
            Activity.RunOnUiThread(() =>
            {
                Dm.SetDialogProgressBar(true, DialogProgressBar);
                Dm.ChangeDialogProgressText(Resource.Id.msgTextProgress, GetString(Resource.String.Verifying_Connection), DialogProgressBar);
            });

            bool checkInternetConnection = await CheckInternetConnectionState();

            Activity.RunOnUiThread(() =>
            {
                Dm.SetDialogProgressBar(false, DialogProgressBar);
            });

            // Si no hay conexión de internet.
            if (!checkInternetConnection)
            {
                await ConnectToWifi(
                    Core.Communications.Vinculation.clsVAssistant.GetWifi().SSID,
                    Core.Communications.Vinculation.clsVAssistant.GetWifi().Pass);
            }
            else
            {
                //Comprobar notificación
                InNotificationChecking = false;
                await FinishVinculation();
            }
        }

        /// <summary>
        /// Sets InNotificationChecking before anything else, so the resume that follows the user's
        /// trip to Wi-Fi settings runs CheckNotification. It then swaps the brief progress dialog
        /// for the reconnect prompt naming the home SSID.
        /// </summary>
        private async System.Threading.Tasks.Task ConnectToWifi(string ssid, string psk, bool previouslyConnected = true)
        {
            InNotificationChecking = true;
            this.Activity.RunOnUiThread(() =>
            {
                Dm.SetDialogProgressBar(true, DialogProgressBar);
                Dm.ChangeDialogProgressText(Resource.Id.msgTextProgress, GetString(Resource.String.Verifying_Connection), DialogProgressBar);
            });
            await Task.Delay(100);


            this.Activity.RunOnUiThread(() =>
            {
                Dm.SetDialogProgressBar(false, DialogProgressBar);
                PopUpConnectDialog(ssid);
            });
        }

        /// <summary>
        /// The SSID is appended directly to the RegCloseWifi text. The positive button opens the
        /// Wi-Fi settings; dismissing the dialog instead leaves InNotificationChecking set for the
        /// next resume.
        /// </summary>
        public void PopUpConnectDialog(string wifiSsid)
        {
            AlertDialog.Builder builder = new AlertDialog.Builder(Activity);
            builder.SetTitle(GetString(Resource.String.ExitQuestion));
            builder.SetMessage(GetString(Resource.String.RegCloseWifi) + wifiSsid);
            builder.SetCancelable(true);

            builder.SetPositiveButton(GetString(Resource.String.WF_DL_PB), (senderAlert, args) =>
            {
                ConnectDeviceWifi();
            });

            Dialog dialog = builder.Create();
            dialog.Show();
        }

        

        public void ConnectDeviceWifi()
        {
            try
            {
                StartActivity(new Intent(Android.Provider.Settings.ActionWifiSettings));
            }
            catch { }
        }

        /// <summary>
        /// Builds a Wi-Fi network request for the given SSID and WPA2 passphrase through
        /// WifiNetworkSpecifier, which Android offers from API 29. The result is reported through
        /// _callback. Android rejects registering the same callback object twice, so a callback
        /// that was already requested is unregistered first.
        /// </summary>
        void RequestNetwork(string ssid, string psk)
        {
            WifiNetworkSpecifier specifier =
                  new WifiNetworkSpecifier.Builder()
                      .SetSsid(ssid)
                      .SetWpa2Passphrase(psk)
                      .Build();

            NetworkRequest request =
                new NetworkRequest.Builder()
                    .AddTransportType(TransportType.Wifi)
                    .SetNetworkSpecifier(specifier)
                    .Build();
            connectivityManager = this.Activity.GetSystemService("connectivity") as ConnectivityManager;

            if (_requested)
            {
                connectivityManager.UnregisterNetworkCallback(_callback);
            }

            connectivityManager.RequestNetwork(request, _callback);
            _requested = true;
        }

        /// <summary>
        /// Adapts ConnectivityManager's callback methods to the two delegates set in Init. Binding
        /// the process in OnAvailable sends this app's sockets over the new network even if it has
        /// no internet route.
        /// </summary>
        private class NetworkCallback : ConnectivityManager.NetworkCallback
        {


            public Action<Network> NetworkAvailable { get; set; }

            public Action NetworkUnavailable { get; set; }

            public override void OnAvailable(Network network)
            {
                base.OnAvailable(network);

                try
                {
                    VincAssistant4.connectivityManager.BindProcessToNetwork(network);
                }
                catch (Exception e)
                {
                    System.Console.WriteLine("ERROR Unable to Bind process to network {0}", e.Message);
                }

                if(NetworkAvailable != null)
                {
                    NetworkAvailable(network);
                }
            }

            public override void OnUnavailable()
            {
                base.OnUnavailable();

                if(NetworkUnavailable != null)
                {
                    NetworkUnavailable();
                }
            }
        }

        /// <summary>
        /// Created in Init and reused for every RequestNetwork call.
        /// </summary>
        NetworkCallback _callback;
        /// <summary>
        /// Records that _callback is registered, so the next request unregisters it first.
        /// </summary>
        bool _requested;


        /// <summary>
        /// With Option true, it releases the wizard state and leaves for settings. It removes the
        /// help group, clears the semaphore and calls LinkerDeviceWifi.add with the home network
        /// for each linked id, per the inline comment to free the device. Then it clears the
        /// assistant data, removes the registration counters and pops the wizard's back-stack
        /// entries. With Option false it only hides the progress dialog and tells the user linking
        /// continues.
        /// </summary>
        public async Task DeleteVinculationData(bool Option)
        {
            Dm.SetDialogProgressBar(true, DialogProgressBar);
            Dm.ChangeDialogProgressText(Resource.Id.msgTextProgress, GetString(Resource.String.WizardEnvironment), DialogProgressBar);

            //Eliminamos el apartado de ayudas del BottomToolBar
            if (MainActivity.BottomToolbar.Menu.FindItem(Resource.Id.HelpItem) != null)
            {
                MainActivity.BottomToolbar.Menu.RemoveGroup(Resource.Id.HelpContainer);
            }           

            if (Option)
            {
                if (Core.Environment.clsEnvironment.WizardSemaphore)
                {
                    Core.Environment.clsEnvironment.WizardSemaphore = false;
                }

                // The per-id device calls run on a pool thread, and the awaited task is done
                // before the preferences and back stack are touched.
                await Task.Run(() =>
                {
                    // Si se quiere eliminar se debe desvincular para que el BDC quede disponible
                    List<string> ListWindowsID = Core.Communications.Vinculation.clsVAssistant.GetVinculatedIds();
                    if (Core.Communications.Vinculation.clsVAssistant.GetVinculatedIds().Count > 0)
                    {
                        foreach (string _id in ListWindowsID)
                        {
                            LinkerDeviceWifi.add(Core.Communications.Vinculation.clsVAssistant.GetWifi(), _id);
                            System.Console.WriteLine("LA ID WINDOW ES: {0}", _id);
                        }
                    }
                    clsVAssistant.clear();
                });

                ISharedPreferencesEditor editor = Android.App.Application.Context.GetSharedPreferences("NewWindow", FileCreationMode.Private).Edit();
                editor.Remove("RegWinNumGlobal");
                editor.Apply();
                editor.PutInt("RegWinNumGlobal", 0);
                editor.Remove("RegWinNum");
                editor.Apply();
                editor.PutInt("RegWinNum", 0);

                // Invocación del Fragment para volver a Ajustes
                AjustesFragmentPrincipal Ajustes = new AjustesFragmentPrincipal();
                FragmentManager Manager = Activity.SupportFragmentManager;
                // Each named pop is queued and removes that entry and everything above it; they
                // run before the replace transaction committed below.
                Manager.PopBackStack("Ajustes", Convert.ToInt32(PopBackStackFlags.Inclusive));
                Manager.PopBackStack("VincAssistant1", Convert.ToInt32(PopBackStackFlags.Inclusive));
                Manager.PopBackStack("VincAssistant2", Convert.ToInt32(PopBackStackFlags.Inclusive));
                Manager.PopBackStack("VincAssistant3", Convert.ToInt32(PopBackStackFlags.Inclusive));
                Manager.PopBackStack("VincAssistant4", Convert.ToInt32(PopBackStackFlags.Inclusive));
                Dm.SetDialogProgressBar(false, DialogProgressBar);
                FragmentTransaction fragmentTransaction = Manager.BeginTransaction();
                fragmentTransaction.SetCustomAnimations(Resource.Animation.fragment_slide_in_left, Resource.Animation.fragment_slide_out_right, Resource.Animation.fragment_slide_in_left, Resource.Animation.fragment_slide_out_right);
                // Settings replaces the FragmentContainer view and is recorded as "Ajustes", the
                // name the first pop above looks for the next time.
                fragmentTransaction.Replace(Resource.Id.FragmentContainer, Ajustes);
                fragmentTransaction.AddToBackStack("Ajustes");
                fragmentTransaction.Commit();
            }
            else
            {
                try
                {
                    Dm.SetDialogProgressBar(false, DialogProgressBar);
                    Toast.MakeText(Activity, GetString(Resource.String.VinculationProcessContinue), ToastLength.Long).Show();
                }
                catch { }
            }
        }

        /// <summary>
        /// Re-reads the host activity and inflates the menu only when an id is given and the help
        /// item is absent, so the item is never added twice.
        /// </summary>
        private void InitBottomToolBar(int menuId = 0)
        {
            this.MainActivity = (DrawerActivityPrincipal)Activity;

            //EL grupo ya ha sido insertado
            if (menuId != 0 && MainActivity.BottomToolbar.Menu.FindItem(Resource.Id.HelpItem) == null)
            {
                //El grupo no esta insertado insertamos
                MainActivity.BottomToolbar.InflateMenu(menuId);                
            }            
        }
        /// <summary>
        /// Does nothing when the help item is not on the toolbar; otherwise the on icon marks help
        /// as active.
        /// </summary>
        private void ToggleBadgeHelpItem(bool helpActive)
        {
            //cambiar el icono de ayuda cuando se estan mostrando los items           
            if (MainActivity.BottomToolbar.Menu.FindItem(Resource.Id.HelpItem) != null)
            {
                if (helpActive)
                {
                    MainActivity.BottomToolbar.Menu.FindItem(Resource.Id.HelpItem).SetIcon(Resource.Drawable.bottom_ic_help_on);    //cambiamos el icono   
                }                    
                else
                {
                    MainActivity.BottomToolbar.Menu.FindItem(Resource.Id.HelpItem).SetIcon(Resource.Drawable.bottom_ic_help);    //cambiamos el icono   
                }                    
            }
        }
        /// <summary>
        /// Unsubscribes the four click handlers so the buttons stop referring to this fragment,
        /// then drops and releases the view and dialog references and forces a collection. Each
        /// block has its own catch, so a failure in one does not skip the next.
        /// </summary>
        public void Dispose()
        {
            try
            {
                BtnConnectAP.Click -= BtnConnectAP_Click;
                BtnVinculation.Click -= BtnVinculation_Click;
                BtnNext.Click -= BtnNext_Click;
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
                BtnConnectAP = null;
                BtnVinculation = null;
                BtnNext = null;
                BtnExit = null;

                DialogProgressBar = null;
                ProgressRingBar = null;
                CDialog = null;
                cts = null;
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
                BtnConnectAP.Dispose();
                BtnVinculation.Dispose();
                BtnNext.Dispose();
                BtnExit.Dispose();
                DialogProgressBar.Dispose();
                ProgressRingBar.Dispose();
                CDialog.Dispose();
                cts.Dispose();
            }
            catch { }

            GC.Collect();
        }
    }
}
