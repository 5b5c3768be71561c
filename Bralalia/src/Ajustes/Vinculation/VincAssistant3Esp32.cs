/*
 * Runs the third step of a linking wizard for ESP32 devices. On each resume it checks whether the
 * phone is on the Wi-Fi network stored by clsVAssistant, and only then offers a scan. The scan
 * goes through LinkerUnionEsp32.execute and the local DeviceDatabase. Registration calls
 * LinkerUnionEsp32.localRequest, waits on the "NewWindow" SharedPreferences counter in
 * TimeToRegDevices, then opens VincAssistant4Esp32. The exit dialog either commits the linked ids
 * and returns to the settings screen, or only dismisses the progress dialog. Init must run before
 * everything else because it creates the AnimationManager, the DialogManager and the dialogs that
 * the click handlers use.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.Widget;
using AndroidX.Fragment.App;
using Bralalia.Linkers.Ajustes;
using Bralalia.Linkers.Ajustes.Configurador.Esp32;
using Core.Communications.Vinculation;
using Core.Environment;
using Modelo.Device;
using Application = Android.App.Application;
using Fragment = AndroidX.Fragment.App.Fragment;
using FragmentManager = AndroidX.Fragment.App.FragmentManager;
using FragmentTransaction = AndroidX.Fragment.App.FragmentTransaction;

using AlertDialog = Android.App.AlertDialog;

using Xamarin.Essentials;
using Core.Errors;

namespace Bralalia.Ajustes.Vinculation
{
    /// <summary>
    /// Fragment that implements IToolBarListener, sharing InVincProgress and FromBackGround between
    /// its lifecycle callbacks and its async click handlers.
    /// </summary>
    class VincAssistant3Esp32 : Fragment, IToolBarListener
    {
        #region :: Variables ::

        public LinearLayout LlyInfo;
        public LinearLayout LlyContent;
        public LinearLayout LlyButtons;
        public LinearLayout LlScanned;
        public AppCompatImageView ImgArrow;
        public AppCompatImageView ImgNumber;
        public RelativeLayout RlTextInfo;
        public TextView TVStepInfo;
        public TextView TVInfo;
        public LinearLayout LinearScanned;
        public TextView TVNumberScanned;
        public AppCompatImageView ImgSecuence;
        public Button BtnConnectWifi;
        public Button Btn2ndScan;
        public Button BtnReScan;
        public Button BtnVinculation;
        public Button BtnExit;
        /// <summary>
        /// Stays null until SetDevicesInfo runs. BtnVinculation is enabled only in the branch that
        /// found devices, so BtnVinculation_Click can read Count.
        /// </summary>
        public List<DeviceTable> DevicesList;
        public View rootView;
        public DrawerActivityPrincipal MainActivity;
        public Bralalia.Principal.Utils.AnimationManager Am;
        public Bralalia.Principal.Utils.DialogManager Dm;
        public Dialog DialogProgressBar;
        public Dialog MyAlertDialog;
        public Dialog ProgressRingBar;
        public AlertDialog.Builder CDialog;
        /// <summary>
        /// Set in OnPause and cleared at the end of OnResume, so a resume straight after a pause
        /// skips the network toolbar refresh.
        /// </summary>
        public bool FromBackGround;
        public bool HomeWifiConnectInProgress = false;
        /// <summary>
        /// True while registration runs, so OnResume does not call CheckHomeWifiConnection and
        /// rewrite TVInfo and the buttons mid-flow.
        /// </summary>
        public bool InVincProgress = false;
        /// <summary>
        /// Set to true in Init and passed to ToggleBadgeHelpItem to choose which help icon is
        /// shown.
        /// </summary>
        public bool HelpActive;
        #endregion



        #region :: Override methods ::

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // Locks the wizard to portrait while this step is shown.
            Activity.RequestedOrientation = Android.Content.PM.ScreenOrientation.Portrait;
            Activity.Title = GetString(Resource.String.vinc_titulo);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            try
            {
                rootView = inflater.Inflate(Resource.Layout.fragment_vinc_assistant_3_esp32, container, false);
                Activity.Title = GetString(Resource.String.vinc_titulo);
                // Keeps the display awake during scans and the registration wait, which can last
                // several seconds.
                Xamarin.Essentials.DeviceDisplay.KeepScreenOn = true;

                
                    Init(rootView);
                    // ComputeLayoutHeight needs real visible rects. If the view is already
                    // attached it hooks GlobalLayout now; otherwise it waits for attachment first
                    // and hooks GlobalLayout then.
                    if (LlyContent.IsAttachedToWindow)
                    {
                        LlyContent.ViewTreeObserver.GlobalLayout += OnContentContainerLayout;
                    }
                    else
                    {
                        LlyContent.ViewAttachedToWindow += OnContentAttachedToWindow;
                    }
                    // Inflates the help menu only when it is missing, so coming back to this step
                    // does not add it twice.
                    InitBottomToolBar(Resource.Menu.help_nav_menu);
                    ToggleBadgeHelpItem(HelpActive);





                return rootView;
            }
            catch
            {
                // If Inflate itself threw, rootView keeps whatever value it had before, which is
                // null on a first creation.
                Toast.MakeText(Activity, Resource.String.vinc_titulo, ToastLength.Short).Show();
                return rootView;
            }
        }

        public override void OnStart()
        {
            base.OnStart();
        }

        public override async void OnResume()
        {
            base.OnResume();

            // Returning from the system Wi-Fi settings opened by BtnConnectWifi also lands here,
            // so the network is checked again. The check is skipped while registration is running.
            if (!(InVincProgress))
            {
                CheckHomeWifiConnection();
            }

            // Animations replay on every resume, including after returning from Wi-Fi settings.
            InitAnimationWidget();
            if (!(FromBackGround))
            {
                await UpdateNetworkToolbarItems();

            }

            FromBackGround = false;
        }

        public override void OnPause()
        {
            base.OnPause();

            FromBackGround = true;
        }

        public override void OnStop()
        {
            base.OnStop();
        }

        public override void OnDestroy()
        {
            try
            {
                base.OnDestroy();

                // Releases the shared wizard flag when the fragment is destroyed, whether the
                // wizard finished or not.
                if (clsEnvironment.WizardSemaphore)
                {
                    clsEnvironment.WizardSemaphore = false;
                }

                // Any exception from the teardown is swallowed, so destruction never fails because
                // of it.
                Dispose();
            }
            catch
            {
            }
        }

        #endregion

        // Toolbar Bottom item click
        public void ToolbarBottom_MenuItemClick(object sender, AndroidX.AppCompat.Widget.Toolbar.MenuItemClickEventArgs e)
        {
            // Only the help item is handled; other toolbar items are ignored.
            if (e.Item.ItemId == Resource.Id.helpActionMenu)
            {
                try
                {
                    FragmentManager ft = Activity.SupportFragmentManager;
                    FragmentTransaction transaction = ft.BeginTransaction();
                    // Removing an existing "dialog" fragment in the same transaction keeps a
                    // single help dialog on screen.
                    Fragment prev = ft.FindFragmentByTag("dialog");
                    if (prev != null)
                    {
                        // Se hacer el Pop de la ventana
                        transaction.Remove(prev);
                    }
                    transaction.AddToBackStack(null);
                    Principal.Utils.DialogFragmentHelp dialogHelp = Principal.Utils.DialogFragmentHelp.NewInstance(null);
                    dialogHelp.Section = 7;
                    // Showing the dialog with the transaction commits it and adds it to the back
                    // stack, so Back closes the help first.
                    dialogHelp.Show(transaction, "dialog");

                    // Cambio del icono por el relleno de color
                    MainActivity.BottomToolbar.Menu.FindItem(Resource.Id.helpActionMenu).SetIcon(Resource.Drawable.help_100_white);
                }
                catch
                {

                }
            }





        }

        #region :: VAShared Methods ::
        /// <summary>
        /// Runs once: it unsubscribes itself and then sizes the content container.
        /// </summary>
        private void OnContentContainerLayout(object sender, EventArgs args)
        {
            // Removing a listener from an observer that is no longer alive throws on Android, so
            // the removal is guarded.
            if (((ViewTreeObserver)sender).IsAlive)
            {
                ((ViewTreeObserver)sender).GlobalLayout -= OnContentContainerLayout;
            }
            // Example: a 1200 px visible container, a 300 px info header and a 200 px button bar
            // give a content height of 700 px.
            LlyContent.LayoutParameters.Height = ComputeLayoutHeight();
            LlyContent.RequestLayout();
        }

        /// <summary>
        /// Moves the hook from attachment to the first global layout, since sizes are not known at
        /// attach time.
        /// </summary>
        private void OnContentAttachedToWindow(object sender, View.ViewAttachedToWindowEventArgs args)
        {
            View v = args.AttachedView;
            v.ViewAttachedToWindow -= OnContentAttachedToWindow;
            v.ViewTreeObserver.GlobalLayout += OnContentContainerLayout;
        }

        private void BtnConnectWifi_Click(object sender, EventArgs e)
        {
            // Opens the system Wi-Fi settings; the OnResume that follows re-runs
            // CheckHomeWifiConnection.
            StartActivity(new Intent(Android.Provider.Settings.ActionWifiSettings));
        }

        /// <summary>
        /// Shared by Btn2ndScan and BtnReScan, so both run the same scan.
        /// </summary>
        private async void Btn2ndScan_Click(object sender, EventArgs e)
        {
            await SetDevicesInfo();

        }

        private void BtnExit_Click(object sender, EventArgs e)
        {
            // The dialog is cancelable, so dismissing it with Back runs neither handler and
            // nothing is deleted.
            CDialog = new AlertDialog.Builder(Activity);
            CDialog.SetTitle(Resource.String.vinc_abort_title);
            CDialog.SetMessage(Resource.String.vinc_abort_info);
            CDialog.SetCancelable(true);
            CDialog.SetPositiveButton(Resource.String.vinc_abort_ok, async (senderAlert, args) =>
            {
                // Confirm runs the full teardown, returns to the settings screen and discards this
                // fragment.
                await DeleteVinculationData(true);
            });
            CDialog.SetNegativeButton(Resource.String.vinc_abort_cancel, async (senderAlert, args) =>
            {
                // Cancel still goes through DeleteVinculationData, which for false only closes the
                // progress dialog and shows a toast.
                await DeleteVinculationData(false);
            });
            Dialog diag = CDialog.Create();
            diag.Show();
        }

        private async void BtnVinculation_Click(object sender, EventArgs e)
        {
            try
            {
                // Set before any await so an OnResume during the network calls leaves the screen
                // alone.
                InVincProgress = true;

                Dm.SetDialogProgressBar(true, DialogProgressBar);
                Dm.ChangeDialogProgressText(Resource.Id.progressBarDialogTV, GetString(Resource.String.vinc_regid), DialogProgressBar);


                // Inicializacion numero de ventana de vinculacion
                ISharedPreferencesEditor editor = Application.Context.GetSharedPreferences("NewWindow", FileCreationMode.Private).Edit();
                // Removing the keys makes later GetInt reads with default 0 return 0, so
                // TimeToRegDevices starts counting from zero.
                editor.Remove("RegWinNumGlobal");
                editor.Apply();
                editor.PutInt("RegWinNumGlobal", 0);
                editor.Remove("RegWinNum");
                editor.Apply();
                editor.PutInt("RegWinNum", 0);

                // On failure the step stays here: it shows the timeout text and the linker's error
                // message, and the user can retry.
                if (!await LinkerUnionEsp32.localRequest(false))
                {
                    Dm.SetDialogProgressBar(false, DialogProgressBar);

                    InVincProgress = false;
                    TVInfo.Text = GetString(Resource.String.vinc_wifiClient_timeout);
                    Toast.MakeText(Activity, LinkerUnionEsp32.Error_Message, ToastLength.Short).Show();
                }
                else
                {
                    // Registration must finish or time out before moving on, because
                    // VincAssistant4Esp32 is created right after.
                    await TimeToRegDevices();


                    Fragment fragment = new VincAssistant4Esp32();
                    FragmentTransaction fm = Activity.SupportFragmentManager.BeginTransaction();

                    Bundle arguments = new Bundle();
                    // Passes the count found by the last scan to the next step as "device_count".
                    arguments.PutInt("device_count", DevicesList.Count);
                    fragment.Arguments = arguments;

                    // The progress dialog is closed and the flag cleared before the transaction,
                    // so the next step starts without a modal.
                    Dm.SetDialogProgressBar(false, DialogProgressBar);

                    InVincProgress = false;

                    fm.SetCustomAnimations(Resource.Animation.zoom_change_forward_in, Resource.Animation.zoom_change_forward_out, Resource.Animation.zoom_change_back_in, Resource.Animation.zoom_change_back_out);
                    fm.Replace(Resource.Id.contentFrame, fragment);
                    // Adds a named back-stack entry "VincAssistant4Esp32".
                    fm.AddToBackStack("VincAssistant4Esp32");
                    fm.Commit();
                }
            }
            catch (Exception ex)
            {
                // Any failure is only logged; the dialog is closed and the flag cleared so the
                // screen can be used again.
                System.Console.WriteLine(ex.ToString());
                Dm.SetDialogProgressBar(false, DialogProgressBar);
                InVincProgress = false;
            }



        }

        #endregion


        public async Task UpdateNetworkToolbarItems()
        {
            // Delegates to the host activity, which must be a DrawerActivityPrincipal; Init casts
            // Activity to it.
            await MainActivity.ConfigureNetworkStatusIconsAsync();

        }
        /// <summary>
        /// Maps views, creates the managers and dialogs through InitWidget, and wires click
        /// handlers. Exceptions are only logged, which leaves later fields null.
        /// </summary>
        private void Init(View view)
        {
            try
            {
                // MainActivity
                MainActivity = (DrawerActivityPrincipal)Activity;

                // Declaración del AnimationManager
                Am = new Bralalia.Principal.Utils.AnimationManager(Activity);

                // Inicializacion Valores por defecto
                HelpActive = true;

                // Mapping
                LlyInfo = view.FindViewById<LinearLayout>(Resource.Id.llyinfo);
                // LlyContent's parent must be a RelativeLayout, because ComputeLayoutHeight casts
                // it to one.
                LlyContent = view.FindViewById<LinearLayout>(Resource.Id.linearInfoContainer);
                LlyButtons = view.FindViewById<LinearLayout>(Resource.Id.llyButtons);
                LlScanned = view.FindViewById<LinearLayout>(Resource.Id.llscan);
                ImgArrow = view.FindViewById<AppCompatImageView>(Resource.Id.imgArrow);
                ImgNumber = view.FindViewById<AppCompatImageView>(Resource.Id.imgNumber);
                RlTextInfo = view.FindViewById<RelativeLayout>(Resource.Id.rlTextInfo);
                TVStepInfo = view.FindViewById<TextView>(Resource.Id.txtNumber);
                TVInfo = view.FindViewById<TextView>(Resource.Id.mesInfo);
                // Uses the same resource id as LlScanned, so both fields refer to one view;
                // InitWidget and SetDevicesInfo work through this one.
                LinearScanned = view.FindViewById<LinearLayout>(Resource.Id.llscan);
                TVNumberScanned = view.FindViewById<TextView>(Resource.Id.tvNBD);
                ImgSecuence = view.FindViewById<AppCompatImageView>(Resource.Id.imgSecuence);
                BtnConnectWifi = view.FindViewById<Button>(Resource.Id.btnconciencia);
                Btn2ndScan = view.FindViewById<Button>(Resource.Id.btndesv);

                // Re-scan button that has no state handling of its own here and reuses the scan
                // handler.
                BtnReScan = view.FindViewById<Button>(Resource.Id.btnientorno);

                BtnVinculation = view.FindViewById<Button>(Resource.Id.btnviniedo);
                BtnExit = view.FindViewById<Button>(Resource.Id.btnexit);

                // Widget inicializado con 1 paso
                InitWidget();

                BtnConnectWifi.Click += BtnConnectWifi_Click;
                Btn2ndScan.Click += Btn2ndScan_Click;
                BtnReScan.Click += Btn2ndScan_Click;
                BtnVinculation.Click += BtnVinculation_Click;
                BtnExit.Click += BtnExit_Click;



            }
            catch (Exception e)
            {
                System.Console.WriteLine(e.ToString());
            }
        }

        // Inicializacion del widget en el primer paso
        public void InitWidget()
        {
            // Shows the step-1 badge and text, whatever step this fragment represents.
            ImgNumber.SetImageResource(Resource.Drawable.numeral_1_bralalia_blue);
            TVStepInfo.Text = GetString(Resource.String.vinc_step_1);

            Btn2ndScan.Visibility = ViewStates.Gone;
            LinearScanned.Visibility = ViewStates.Gone;


            // Registration stays disabled until SetDevicesInfo finds at least one device.
            BtnVinculation.Enabled = false;
            BtnVinculation.Alpha = 0.4f;

            // Inicialización DialogManager
            Dm = new Principal.Utils.DialogManager(Activity);

            // One shared progress dialog serves scan, registration and deletion; callers change
            // its text with ChangeDialogProgressText.
            DialogProgressBar = Dm.CreateCustomDialogProgressBar(Resource.Layout.progress_bar_dialog, Resource.Id.progressBarDialogTV, GetString(Resource.String.vinc_scanned_progresbar_info), false);

            // Shown by SetDevicesInfo when a scan finds no devices.
            MyAlertDialog = Dm.CreateMyAlertDialog(GetString(Resource.String.vinc_scanned_alert_info));

            ProgressRingBar = Dm.CreateDialogProgressBar(Resource.Layout.progress_bar_dialog, false);
        }

        // Inicializacion de las animaciones
        private void InitAnimationWidget()
        {
            try
            {
                // Replays the entry animations on the step badge, arrow, text block and sequence
                // image.
                Am.InitAnimationSlideInTop(ImgNumber);
                Am.InitAnimationSlideInTop(ImgArrow);
                Am.InitAnimationFadeInContainer(RlTextInfo);
                Am.InitAnimationFadeInImg(ImgSecuence);
            }
            catch (Exception e)
            {
                System.Console.WriteLine(e.ToString());
            }

        }

        // Botones activos (color verde)
        public void SetButtonActive(Button button, int stringsRef = -1)
        {
            // Also makes the button visible, unlike SetButtonDisable, which leaves visibility and
            // alpha unchanged.
            button.Visibility = ViewStates.Visible;
            button.Enabled = true;
            button.Alpha = 1.0f;
            button.SetBackgroundResource(Resource.Drawable.roundedbutton_c);

            // -1 means keep the current text.
            if (stringsRef != -1)
            {
                button.Text = GetString(stringsRef);
            }
        }

        // Botones inactivos (color gris)
        public void SetButtonDisable(Button button, int stringsRef = -1)
        {
            // A disabled button keeps its alpha, so callers that need it hidden set Visibility
            // themselves.
            button.Enabled = false;
            button.SetBackgroundResource(Resource.Drawable.roundedbutton_gray);
            if (stringsRef != -1)
            {
                button.Text = GetString(stringsRef);
            }

        }

        // Cambio del button
        public void SetButtonTitle(Button button, int stringsRef)
        {
            button.Text = GetString(stringsRef);
        }

        // Control del estado de la conexión de la APP
        // En caso afirmativo activa el boton 2nd scan y en caso negativo ofrece la posibilidad de abrir ajustes ip
        public void CheckHomeWifiConnection()
        {
            // The app must report a connection and Connectivity must list a Wi-Fi profile; mobile
            // data alone falls through to the not-connected branch.
            bool conexion = Comunicaciones.ComunicacionesClase.isConexion();

            Comunicaciones.ComunicacionesClase.ComprobarComunicaciones();

            var profiles = Connectivity.ConnectionProfiles;

            if (conexion && profiles.Contains(ConnectionProfile.WiFi))
            {

                // The current SSID must equal the SSID stored by the wizard in clsVAssistant
                // before scanning is allowed.
                string homewifi = Comunicaciones.ComunicacionesClase.SSID;

                // Si estás en la red buena
                if (homewifi == clsVAssistant.GetWifi().SSID)
                {
                    // On the right network the connect button is disabled and hidden, and only the
                    // scan button stays active.
                    TVInfo.Text = GetString(Resource.String.vinc_conn_wifi_ok_1) + " " + homewifi + " " + GetString(Resource.String.vinc_conn_wifi_ok_2);
                    ImgSecuence.SetImageResource(Resource.Drawable.secuence_4);
                    Am.InitAnimationFadeInImg(ImgSecuence);

                    SetButtonDisable(BtnConnectWifi);
                    BtnConnectWifi.Visibility = ViewStates.Gone;
                    SetButtonActive(Btn2ndScan);
                }
                else
                {
                    // On a different Wi-Fi network the scan is hidden and the user is sent to
                    // Wi-Fi settings.
                    ImgSecuence.SetImageResource(Resource.Drawable.secuence_2);
                    Am.InitAnimationFadeInImg(ImgSecuence);

                    // The message names the expected SSID so the user knows which network to join.
                    TVInfo.Text = GetString(Resource.String.vinc_conn_wifi_dif_nok) + " " + clsVAssistant.GetWifi().SSID + ". " + GetString(Resource.String.vinc_conn_wifi_dif_nok_2);

                    Btn2ndScan.Visibility = ViewStates.Gone;
                    SetButtonActive(BtnConnectWifi);
                }
            }
            else
            {
                // With no Wi-Fi at all the screen shows the same image and buttons as the
                // wrong-network case, but a different message.
                ImgSecuence.SetImageResource(Resource.Drawable.secuence_2);
                Am.InitAnimationFadeInImg(ImgSecuence);

                TVInfo.Text = GetString(Resource.String.vinc_conn_wifi_nok_1) + " " + clsVAssistant.GetWifi().SSID + ".";

                Btn2ndScan.Visibility = ViewStates.Gone;
                SetButtonActive(BtnConnectWifi);

            }

        }


        // Obtención del número de dispositivos vinculados y muestra listado
        public async Task SetDevicesInfo()
        {
            try
            {
                bool req;
                // Stays empty unless devices were found, so the suffix is appended only in that
                // case.
                string VinculationString = "";

                Dm.SetDialogProgressBar(true, DialogProgressBar);



                // The progress dialog covers only this network call; the database read below runs
                // without it.
                req = await LinkerUnionEsp32.execute();

                Dm.SetDialogProgressBar(false, DialogProgressBar);


                if (req)
                {

                    // The count comes from the local device table for clsEnvironment.Home, read
                    // after execute returns.
                    SQLite.TableQuery<DeviceTable> deviceTable = DeviceDatabase.GetDatabase().getHome(clsEnvironment.Home);
                    DevicesList = deviceTable.ToList();

                    if (DevicesList.Count > 0)
                    {
                        ImgSecuence.Visibility = ViewStates.Gone;
                        Btn2ndScan.Visibility = ViewStates.Gone;
                        LinearScanned.Visibility = ViewStates.Visible;
                        Am.InitAnimationFadeInContainer(LinearScanned);
                        TVNumberScanned.Text = DevicesList.Count.ToString();
                        // The only place that enables BtnVinculation, which is why the button
                        // depends on a successful scan.
                        SetButtonActive(BtnVinculation);
                        VinculationString = GetString(Resource.String.vinc_viniedo_3_vinc);
                    }
                    else
                    {
                        // The list is replaced with a new empty one so the count text below reads
                        // 0 and the button stays disabled.
                        DevicesList = new List<DeviceTable>();
                        ImgSecuence.Visibility = ViewStates.Gone;
                        LinearScanned.Visibility = ViewStates.Visible;
                        Am.InitAnimationFadeInContainer(LinearScanned);
                    }
                }
                else
                {
                    // A failed request is shown like an empty result, with a count of 0.
                    DevicesList = new List<DeviceTable>();
                    ImgSecuence.Visibility = ViewStates.Gone;
                    LinearScanned.Visibility = ViewStates.Visible;
                    Am.InitAnimationFadeInContainer(LinearScanned);

                }

                // Example: with 3 devices the text is vinc_viniedo_1, " 3 ", vinc_viniedo_2,
                // vinc_viniedo_3_vinc and a newline.
                TVInfo.Text = GetString(Resource.String.vinc_viniedo_1) + " " + DevicesList.Count.ToString() + " " + GetString(Resource.String.vinc_viniedo_2) + VinculationString + "\n";



                if (DevicesList.Count == 0)
                {
                    // Waits two seconds after the count is shown, then opens the alert and appends
                    // the follow-up request.
                    await Task.Delay(2000);
                    Dm.SetMyAlertDialog(true, MyAlertDialog);
                    TVInfo.Text += " " + GetString(Resource.String.vinc_viniedo_request4);
                }
            }
            catch (Exception e)
            {
                System.Console.WriteLine(e.ToString());
                // Any exception is logged and reported to the user through the message for error
                // code 751.
                Toast.MakeText(Activity, clsErrorCode.getErrorMessage(751), ToastLength.Short).Show();
            }

        }

        /// <summary>
        /// Sleeps five seconds on a pool thread, posts a toast back to the UI thread and returns
        /// true.
        /// </summary>
        public async Task<bool> ProbeAsync()
        {

            // Ejecuta dentro del métododo async un listener
            await Task.Run(() =>
            {
                System.Threading.Thread.Sleep(5000);
                Activity.RunOnUiThread(() =>
                {
                    Toast.MakeText(Activity, "Probando el método asíncrono", ToastLength.Short).Show();
                });
                });

            return true;
        }


        /// <summary>
        /// Counts the link items with Connection set as the number of registrations expected. It
        /// then polls "RegWinNum" about once a second until that number is reached or the time
        /// budget runs out.
        /// </summary>
        public async Task TimeToRegDevices()
        {
            List<Core.Union.LinkControl.LinkItem> itemList = LinkerUnionEsp32.LinkControl.get();
            int connLI = 0;
            foreach (Core.Union.LinkControl.LinkItem item in itemList)
            {
                if (item.Connection == true)
                {
                    connLI++;
                }
            }

            // Captured before LinkControl is cleared, because the clear empties the list the count
            // came from.
            int QueriesRegWinNum = connLI;

            // Limpiamos
            LinkerUnionEsp32.LinkControl.clear();

            // The polling loop runs on a pool thread so Thread.Sleep does not block the UI.
            await Task.Run(() =>
            {
                try
                {

                    int segUnit = 1;
                    int counter = 0;
                    int RegWinNumBckup;

                    ISharedPreferences prefs = Application.Context.GetSharedPreferences("NewWindow", FileCreationMode.Private);
                    RegWinNumBckup = prefs.GetInt("RegWinNum", 0);
                    // The budget is one second per missing registration. Example: 4 expected with
                    // 1 already counted gives 3 seconds. If the stored count is above the expected
                    // one, time is negative and the loop does not run.
                    int time = (QueriesRegWinNum - RegWinNumBckup) * segUnit;
                    // Zero means nothing is missing; one second is still granted before moving on.
                    if (time == 0) time = segUnit;  // Esta linea es por si se recibe el mismo NREQ dos veces
                    while ((counter < time))
                    {
                        // Preferences are read again on each pass because the counter is updated
                        // from elsewhere while this loop waits.
                        prefs = Application.Context.GetSharedPreferences("NewWindow", FileCreationMode.Private);
                        RegWinNumBckup = prefs.GetInt("RegWinNum", 0);
                        if (RegWinNumBckup == QueriesRegWinNum)
                        {
                            // Ends the wait as soon as the stored counter equals the expected
                            // number.
                            break;  // Parada para que se espere hasta que llegue el último windowID.
                        }
                        System.Threading.Thread.Sleep(1000);
                        counter++;
                    }
                }
                catch (Exception e)
                {
                    System.Console.WriteLine(e.ToString());
                }
            });
        }


    
        /// <summary>
        /// Option true commits the linked ids against the wizard's Wi-Fi and resets the wizard
        /// state. It then unwinds the wizard back stack and shows AjustesFragmentPrincipal. Option
        /// false only closes the progress dialog and shows a toast.
        /// </summary>
        public async Task DeleteVinculationData(bool Option)
        {
            Dm.SetDialogProgressBar(true, DialogProgressBar);
            Dm.ChangeDialogProgressText(Resource.Id.progressBarDialogTV, GetString(Resource.String.vinc_delete_progresbar_info), DialogProgressBar);

            // The maintenance group is removed only when the help menu item is present.
            if (MainActivity.BottomToolbar.Menu.FindItem(Resource.Id.helpActionMenu) != null)
            {
                MainActivity.BottomToolbar.Menu.RemoveGroup(Resource.Id.maintenanceGroup);
            }

            if (Option)
            {
                if (clsEnvironment.WizardSemaphore)
                {
                    clsEnvironment.WizardSemaphore = false;
                }


                // The per-id registration and the clear run off the UI thread; the fragment change
                // waits until they finish.
                await Task.Run(() =>
                {

                List<string> vinculated_ids = clsVAssistant.GetVinculatedIds();

                    // Each linked id is paired with the wizard's stored Wi-Fi before clsVAssistant
                    // is cleared.
                    if (clsVAssistant.GetVinculatedIds().Count > 0)
                    {
                        for (int j = 0; j < vinculated_ids.Count; j++)
                        {
                            LinkerDeviceWifi.add(clsVAssistant.GetWifi(), vinculated_ids[j]);
                            System.Console.WriteLine("LA ID WINDOW ES: {0}", vinculated_ids[j]);
                        }
                    }

                    // Clearing comes after the loop, because the loop reads the ids and the Wi-Fi
                    // from clsVAssistant.
                    clsVAssistant.clear();

                });

                // Eliminación SharedPreference NREQ
                Android.Content.ISharedPreferencesEditor editor3 = Application.Context.GetSharedPreferences("NewWindow", FileCreationMode.Private).Edit();
                // Removes the registration counters, the same keys BtnVinculation_Click resets, so
                // the next wizard run reads 0.
                editor3.Remove("RegWinNumGlobal");
                editor3.Apply();
                editor3.PutInt("RegWinNumGlobal", 0);

                editor3.Remove("RegWinNum");
                editor3.Apply();
                editor3.PutInt("RegWinNum", 0);

                AjustesFragmentPrincipal fragment = new AjustesFragmentPrincipal();





                FragmentManager fm = Activity.SupportFragmentManager;

                // Each pop is inclusive, so the named entry and everything above it leave the back
                // stack; popping "Ajustes" first also removes the wizard steps added after it.
                fm.PopBackStack("Ajustes", System.Convert.ToInt32(PopBackStackFlags.Inclusive));
                fm.PopBackStack("VincAssistant1", System.Convert.ToInt32(PopBackStackFlags.Inclusive));
                fm.PopBackStack("VincAssistant2", System.Convert.ToInt32(PopBackStackFlags.Inclusive));
                fm.PopBackStack("VincAssistant3Esp32", System.Convert.ToInt32(PopBackStackFlags.Inclusive));


                Dm.SetDialogProgressBar(false, DialogProgressBar);

                FragmentTransaction transaction = fm.BeginTransaction();

                // Uses the back animations for both directions, so this reads as a return rather
                // than a new screen.
                transaction.SetCustomAnimations(Resource.Animation.zoom_change_back_in, Resource.Animation.zoom_change_back_out, Resource.Animation.zoom_change_back_in, Resource.Animation.zoom_change_back_out);

                transaction.Replace(Resource.Id.FragmentContainer, fragment);
                // Re-adds an "Ajustes" entry, so a later abort can pop back to it again.
                transaction.AddToBackStack("Ajustes");
                transaction.Commit();
            }
            else
            {
                try
                {
                    // Cancel path: nothing is deleted. UI errors are swallowed, for example if the
                    // fragment has already detached.
                    Dm.SetDialogProgressBar(false, DialogProgressBar);
                    Toast.MakeText(Activity, Resource.String.vinc_c_delete, ToastLength.Short).Show();
                }
                catch
                {

                }

            }
        }

        /// <summary>
        /// Cálculo de la altura para el contenedor de la información
        /// </summary>
        /// <returns></returns>
        public int ComputeLayoutHeight()
        {
            // The space available for content is the parent's visible height minus the visible
            // heights of the info header and the button bar.
            RelativeLayout containerView = (RelativeLayout)LlyContent.Parent;

            Rect containerRect = new Rect();
            containerView.GetLocalVisibleRect(containerRect);
            var containerH = containerRect.Height();  // Devuelve lo que debe medir el contenedor del texto

            Rect lylistRect = new Rect();
            LlyInfo.GetLocalVisibleRect(lylistRect);
            var lylistH = lylistRect.Height();

            Rect bottonContainerRect = new Rect();
            LlyButtons.GetLocalVisibleRect(bottonContainerRect);
            var bottonContainerH = bottonContainerRect.Height();

            // Can be zero or negative if the header and buttons fill the parent; the result is
            // assigned to the height without clamping.
            return containerH - lylistH - bottonContainerH;
        }



        /// <summary>
        /// Also sets MainActivity, so the toolbar methods below can run even if Init failed before
        /// its own cast.
        /// </summary>
        private void InitBottomToolBar(int menuId = 0)
        {
            MainActivity = (DrawerActivityPrincipal)Activity;

            // Inflacion del menu de ayuda
            if (menuId != 0 && MainActivity.BottomToolbar.Menu.FindItem(Resource.Id.helpActionMenu) == null)
            {
                // Inflates only when menuId is non-zero and the help item is not already there.
                MainActivity.BottomToolbar.InflateMenu(menuId);
            }
        }

        private void ToggleBadgeHelpItem(bool helpActive)
        {
            // Both icon variants are applied only when the help item exists; otherwise nothing
            // changes.
            if (MainActivity.BottomToolbar.Menu.FindItem(Resource.Id.helpActionMenu) != null)
            {
                if (helpActive)
                {
                    MainActivity.BottomToolbar.Menu.FindItem(Resource.Id.helpActionMenu).SetIcon(Resource.Drawable.help_100_white_show);
                }
                else
                {
                    MainActivity.BottomToolbar.Menu.FindItem(Resource.Id.helpActionMenu).SetIcon(Resource.Drawable.help_100_white);
                }

            }
        }




        #region :: Dispose ::
        /// <summary>
        /// Destruye todos los argumentos del Fragment
        /// </summary>
        public void Dispose()
        {
            // Resets the background flag first so this runs even if a later step throws.
            FromBackGround = false;

            try
            {
                // Eliminación de todos los eventos
                BtnConnectWifi.Click -= BtnConnectWifi_Click;
                // Each step is wrapped separately so a failure in one does not skip the next.
                Btn2ndScan.Click -= Btn2ndScan_Click;
                BtnVinculation.Click -= BtnVinculation_Click;
                BtnExit.Click -= BtnExit_Click;

            }
            catch
            {

            }

            try
            {
                // Eliminación de variables
                LlyInfo = null;
                // Drops the references to the views and dialogs so the fragment no longer holds
                // them.
                LlyContent = null;
                LlyButtons = null;
                LlScanned = null;
                ImgArrow = null;
                ImgNumber = null;
                RlTextInfo = null;
                TVStepInfo = null;
                TVInfo = null;
                LinearScanned = null;
                TVNumberScanned = null;
                ImgSecuence = null;
                BtnConnectWifi = null;
                Btn2ndScan = null;
                BtnVinculation = null;
                BtnExit = null;
                DialogProgressBar = null;
                MyAlertDialog = null;
                ProgressRingBar = null;
                CDialog = null;

            }
            catch
            {

            }
            try
            {
                // Se elimina la cabecera
                LlyInfo.Dispose();
                LlyContent.Dispose();
                LlyButtons.Dispose();
                LlScanned.Dispose();
                ImgArrow.Dispose();
                ImgNumber.Dispose();
                RlTextInfo.Dispose();
                TVStepInfo.Dispose();
                TVInfo.Dispose();
                LinearScanned.Dispose();
                TVNumberScanned.Dispose();
                ImgSecuence.Dispose();
                BtnConnectWifi.Dispose();
                Btn2ndScan.Dispose();
                BtnVinculation.Dispose();
                BtnExit.Dispose();
                DialogProgressBar.Dispose();
                MyAlertDialog.Dispose();
                ProgressRingBar.Dispose();
                CDialog.Dispose();
            }
            catch
            {

            }

            try
            {
                // Forces a full garbage collection after the references are dropped.
                System.GC.Collect();

            }
            catch
            {

            }

        }
        #endregion

    }

}
