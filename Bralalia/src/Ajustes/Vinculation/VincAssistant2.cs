/*
 * Runs step two of a device-linking wizard: it lists the Wi-Fi networks stored for the current
 * home, lets the user pick one, and then opens the next screen, which depends on the device type.
 * OnCreateView inflates the layout, binds the widgets through Init, fills the RecyclerView through
 * InitAdapterList and, once layout has happened, resizes the middle content area. Each OnResume
 * runs SetWifiInformation, which checks the stored homes, the phone's Wi-Fi connection and its
 * SSID to choose a message and a button that lets the user correct the problem, while OnPause
 * resets those widgets so the next check starts from a blank state. Picking a row hands the
 * network to clsVAssistant and enables Next. clsEnvironment.WizardSemaphore is raised in Init and
 * lowered on exit or destroy.
 */
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.Widget;
using AndroidX.Fragment.App;
using AndroidX.RecyclerView.Widget;
using Bralalia.Ajustes.Wifi;
using Bralalia.Comunicaciones;
using Bralalia.Principal.Utils;
using Bralalia.Viviendas;
using Core.Communications.Vinculation;
using Core.Environment;
using Modelo.Viviendas;
using Modelo.Wifi;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Essentials;
using Fragment = AndroidX.Fragment.App.Fragment;
using FragmentManager = AndroidX.Fragment.App.FragmentManager;
using FragmentTransaction = AndroidX.Fragment.App.FragmentTransaction;

namespace Bralalia.Ajustes.Vinculation
{
    /// <summary>
    /// Fragment for the second wizard screen; it also acts as the IToolBarListener that receives
    /// clicks on the main activity's bottom toolbar, where it opens the help dialog.
    /// </summary>
    public class VincAssistant2 : AndroidX.Fragment.App.Fragment, IToolBarListener
    {
        #region Atributos y Propiedades

        public View rootview;

        /// <summary>
        /// Networks shown in the RecyclerView; InitAdapterList replaces it with the database rows
        /// for clsEnvironment.Home, or with a single placeholder row when there are none.
        /// </summary>
        private List<WifiTable> Wifis_List = new List<WifiTable>();

        public LinearLayout LlyInfo;
        public LinearLayout LlyContent;
        public LinearLayout LlyButtons;
        public AppCompatImageView ImgArrow;
        public AppCompatImageView ImgNumber;
        public RelativeLayout RlTextInfo;
        public TextView TVStepInfo;
        public TextView TVInfo;
        public Button BtnSetWifi;
        public Button BtnAddHome;
        public Button BtnNext;
        public Button BtnExit;

        public Button BtnWebView;

        /// <summary>
        /// SSID the phone is connected to, read in SetWifiInformation; it is used only to decide
        /// which message to show.
        /// </summary>
        string SSIDWifiPhone;

        public VincAssistant2AdapRecycler adaptador;
        public RecyclerView recView;

        public DrawerActivityPrincipal MainActivity;
        public AnimationManager Am;

        /// <summary>
        /// Decides which help icon ToggleBadgeHelpItem shows; Init sets it to true before
        /// OnCreateView calls the toggle.
        /// </summary>
        public bool HelpActive = false;
        /// <summary>
        /// Set in OnPause and cleared at the end of OnResume, so the network toolbar icons are
        /// refreshed on the first resume after creation but not on a resume that follows a pause.
        /// </summary>
        public bool FromBackGround = false;

        private Activity activity;
        #endregion

        #region Métodos Públicos
        //Constructor
        public VincAssistant2()
        {
        }

        /// <summary>
        /// Stores the given activity in the private field; every other method in this class goes
        /// through the fragment's Activity property instead.
        /// </summary>
        public VincAssistant2(Activity activity)
        {
            this.activity = activity;
        }

        //Crea e infla la vista
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // On any exception the method still returns rootview, which is null if inflation
            // itself failed, or a view with only some of its widgets bound.
            try
            {
                //Stablish current section
                rootview = inflater.Inflate(Resource.Layout.VinculationAssistant, container, false);
                Activity.Title = GetString(Resource.String.VinculationAssistant);
                HasOptionsMenu = true;

                // Init must run before InitAdapterList and the layout hooks, because it binds
                // LlyContent and MainActivity, which those steps read.
                Init(rootview);

                InitAdapterList(rootview);

                // The height computed later needs real measured sizes, so the resize waits for a
                // global layout pass: directly if LlyContent is already attached, otherwise once
                // it becomes attached.
                if (LlyContent.IsAttachedToWindow)
                {
                    LlyContent.ViewTreeObserver.GlobalLayout += OnContentContainerLayout;
                }
                else
                {
                    LlyContent.ViewAttachedToWindow += OnContentAttachedToWindow;
                }

                // The help menu is inflated only when its item is missing, so returning to this
                // screen does not add a second copy of it.
                if (MainActivity.BottomToolbar.Menu.FindItem(Resource.Id.miHelp) == null)
                {
                    InitBottomToolBar(Resource.Menu.bottomhelp_menu);
                }
                ToggleBadgeHelpItem(HelpActive);

                return rootview;
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.ToString());
                return rootview;
            }
        }

        //OnResume
        public override async void OnResume()
        {
            // InitAnimationWidget and SetWifiInformation run on every resume, so the intro
            // animations replay and the Wi-Fi checks reflect any change made in the Wi-Fi or home
            // screens.
            base.OnResume();

            InitAnimationWidget();
            SetWifiInformation();

            if (!FromBackGround)
            {
                await UpdateNetworkToolbarItems();
            }

            FromBackGround = false;
        }

        //OnPause
        public override void OnPause()
        {
            base.OnPause();

            // Clearing the message and buttons here means SetWifiInformation starts from an empty
            // TVInfo on the next resume, so its appended alert text is not added twice.
            ResetWifiInformation();
            FromBackGround = true;
        }

        //OnDestroy
        public override void OnDestroy()
        {
            try
            {
                base.OnDestroy();

                // Lowers the wizard flag that Init raised, so other screens no longer see the
                // wizard as active once this fragment is destroyed.
                if (clsEnvironment.WizardSemaphore)
                {
                    clsEnvironment.WizardSemaphore = false;
                }

                Dispose();
            }
            catch
            {
            }
        }

        //Seleccionar item del menú en el tollbar principal
        public void ToolbarBottom_MenuItemClick(object sender, AndroidX.AppCompat.Widget.Toolbar.MenuItemClickEventArgs e)
        {
            // Only the help item is handled; clicks on any other bottom toolbar item are ignored.
            if (e.Item.ItemId == Resource.Id.miHelp)
            {
                try
                {
                    FragmentManager fragmentManager2 = Activity.SupportFragmentManager;
                    FragmentTransaction fragmentTransaction = fragmentManager2.BeginTransaction();
                    // Any dialog already shown under the "dialog" tag is removed in the same
                    // transaction, so at most one help dialog is open at a time; adding the
                    // transaction to the back stack lets Back dismiss it.
                    Fragment prev = fragmentManager2.FindFragmentByTag("dialog");

                    if (prev != null) fragmentTransaction.Remove(prev);
                    fragmentTransaction.AddToBackStack(null);
                    var dialog = DialogFragmentHelp.NewInstance(null);
                    // Section 4 is the help section value this screen passes to
                    // DialogFragmentHelp.
                    dialog.Section = 4;
                    dialog.Show(fragmentTransaction, "dialog");

                    // After the help has been opened, the icon switches to the same drawable that
                    // ToggleBadgeHelpItem uses when help is inactive.
                    MainActivity.BottomToolbar.Menu.FindItem(Resource.Id.miHelp).SetIcon(Resource.Drawable.ic_help_poin_2);
                }
                catch
                {
                    //Exception: An attempt was made to create an AlertDialog while your application is in the background
                }
            }
        }

        //Actualiza el LlyContent
        void OnContentContainerLayout(object sender, EventArgs args)
        {
            // Unsubscribes on the first call, so the resize runs once per attach; the IsAlive
            // check is needed because Android throws when a listener is removed from an observer
            // that is no longer alive.
            if (((ViewTreeObserver)sender).IsAlive) ((ViewTreeObserver)sender).GlobalLayout -= OnContentContainerLayout;

            // Gives LlyContent the height that is left over between the info block and the button
            // bar; RequestLayout makes the new height take effect.
            LlyContent.LayoutParameters.Height = ComputeLayoutHeight();
            LlyContent.RequestLayout();
        }

        //Actualiza el LlyContent
        void OnContentAttachedToWindow(object sender, View.ViewAttachedToWindowEventArgs args)
        {
            View view = args.AttachedView;

            // This handler is one-shot; it moves the wait to the view's observer so
            // OnContentContainerLayout runs after the first layout pass of the attached view.
            view.ViewAttachedToWindow -= OnContentAttachedToWindow;
            view.ViewTreeObserver.GlobalLayout += OnContentContainerLayout;
        }

        //Eventos de los botones
        void BtnExit_Click(object sender, System.EventArgs e)
        {
            try
            {
                // Exiting ends the wizard, so the flag is lowered here as well as in OnDestroy.
                if (clsEnvironment.WizardSemaphore)
                {
                    clsEnvironment.WizardSemaphore = false;
                }

                // Removing the whole menu group takes the help item out of the shared bottom
                // toolbar, so it does not stay visible on the settings screen.
                if (MainActivity.BottomToolbar.Menu.FindItem(Resource.Id.miHelp) != null)
                {
                    MainActivity.BottomToolbar.Menu.RemoveGroup(Resource.Id.menuGroup);
                }

                AjustesFragmentPrincipal fragment = new AjustesFragmentPrincipal();
                FragmentManager fm = Activity.SupportFragmentManager;
                // Each inclusive pop removes the named entry and everything above it, clearing the
                // settings screen and both wizard steps before a fresh settings fragment is pushed
                // under the "Ajustes" name.
                fm.PopBackStack("Ajustes", Convert.ToInt32(PopBackStackFlags.Inclusive));
                fm.PopBackStack("VincAssistant1", Convert.ToInt32(PopBackStackFlags.Inclusive));
                fm.PopBackStack("VincAssistant2", Convert.ToInt32(PopBackStackFlags.Inclusive));
                FragmentTransaction ft = fm.BeginTransaction();
                ft.SetCustomAnimations(Resource.Animation.enter_out, Resource.Animation.exit_out, Resource.Animation.enter_out, Resource.Animation.exit_out);
                // This transaction targets FragmentContainer, while the other navigation in this
                // class targets Content_Frame.
                ft.Replace(Resource.Id.FragmentContainer, fragment);
                ft.AddToBackStack("Ajustes");
                ft.Commit();
            }
            catch (Exception er)
            {
                Console.WriteLine(er.ToString());
            }
        }

        void BtnAddHome_Click(object sender, System.EventArgs e)
        {
            if (MainActivity.BottomToolbar.Menu.FindItem(Resource.Id.miHelp) != null)
            {
                MainActivity.BottomToolbar.Menu.RemoveGroup(Resource.Id.menuGroup);
            }

            ViviendasFragmentInsertar fragment = new ViviendasFragmentInsertar();
            // Any earlier "Viviendas" entry is popped first, so the back stack holds at most one
            // entry of that name.
            Activity.SupportFragmentManager.PopBackStack("Viviendas", Convert.ToInt32(PopBackStackFlags.Inclusive));
            Bundle args = new Bundle();
            // The "vinculation" argument set to 1 is passed to the home screen opened from the
            // wizard; the Wi-Fi list screen receives the same flag.
            args.PutInt("vinculation", 1);
            fragment.Arguments = args;
            FragmentTransaction ft2 = Activity.SupportFragmentManager.BeginTransaction();
            ft2.SetCustomAnimations(Resource.Animation.abc_slide_in_bottom, Resource.Animation.abc_slide_out_bottom, Resource.Animation.enter_out, Resource.Animation.exit_out);
            ft2.Replace(Resource.Id.Content_Frame, fragment);
            ft2.AddToBackStack("Viviendas");
            ft2.Commit();
        }

        void BtnNext_Click(object sender, System.EventArgs e)
        {
            // The next screen depends on the device type reported by clsVAssistant: types 1 and 2
            // go to VincAssistant3, type 3 branches on isDual, and any other value leaves Next
            // doing nothing.
            if (clsVAssistant.deviceType() == 1 || clsVAssistant.deviceType() == 2)
            {
                Fragment fragment = new VincAssistant3();
                FragmentTransaction fragmentTransaction = Activity.SupportFragmentManager.BeginTransaction();
                fragmentTransaction.SetCustomAnimations(Resource.Animation.abc_slide_in_bottom, Resource.Animation.abc_slide_out_bottom, Resource.Animation.enter_out, Resource.Animation.exit_out);
                fragmentTransaction.Replace(Resource.Id.Content_Frame, fragment);
                fragmentTransaction.AddToBackStack("VincAssistant3");
                fragmentTransaction.Commit();
            }
            else if (clsVAssistant.deviceType() == 3)
            {
                if (clsVAssistant.isDual())
                {
                    // The dual branch opens VincAssistant2ApEsp32 without the custom slide
                    // animations used by the other branches.
                    Fragment fragment = new VincAssistant2ApEsp32();
                    FragmentTransaction fragmentTransaction = Activity.SupportFragmentManager.BeginTransaction();
                    fragmentTransaction.Replace(Resource.Id.Content_Frame, fragment);
                    fragmentTransaction.AddToBackStack("VincAssistant2ApEsp32");
                    fragmentTransaction.Commit();
                }
                else
                {
                    Fragment fragment = new VincAssistant3Esp32();
                    FragmentTransaction fragmentTransaction = Activity.SupportFragmentManager.BeginTransaction();
                    fragmentTransaction.SetCustomAnimations(Resource.Animation.abc_slide_in_bottom, Resource.Animation.abc_slide_out_bottom, Resource.Animation.enter_out, Resource.Animation.exit_out);
                    fragmentTransaction.Replace(Resource.Id.Content_Frame, fragment);
                    fragmentTransaction.AddToBackStack("VincAssistant3Esp32");
                    fragmentTransaction.Commit();
                }
            }
        }

        void BtnSetWifi_Click(object sender, System.EventArgs e)
        {
            if (MainActivity.BottomToolbar.Menu.FindItem(Resource.Id.miHelp) != null)
            {
                MainActivity.BottomToolbar.Menu.RemoveGroup(Resource.Id.menuGroup);
            }

            Fragment fragment = new WifisFragmentList();
            FragmentManager fm = Activity.SupportFragmentManager;
            // As with the home screen, any earlier "WifisFragmentList" entry is popped first, so
            // repeated taps leave only one such entry on the back stack.
            fm.PopBackStack("WifisFragmentList", Convert.ToInt32(PopBackStackFlags.Inclusive));
            Bundle args = new Bundle();
            args.PutInt("vinculation", 1);
            fragment.Arguments = args;
            FragmentTransaction ft2 = fm.BeginTransaction();
            ft2.SetCustomAnimations(Resource.Animation.abc_slide_in_bottom, Resource.Animation.abc_slide_out_bottom, Resource.Animation.enter_out, Resource.Animation.exit_out);
            ft2.Replace(Resource.Id.Content_Frame, fragment);
            ft2.AddToBackStack("WifisFragmentList");
            ft2.Commit();
        }

        //Evento click del adaptador
        public void Adaptador_ItemClick(object sender, int e)
        {
            //Get item position
            WifiTable wifiItem = adaptador.GetItem(e);

            //Select the wifi
            SelectWifiDo(wifiItem);

            //Update items list
            adaptador.UpdateList(Wifis_List, e);
        }
        #endregion

        #region Métodos Privados
        //Inicializar bottomtoolbar
        private void InitBottomToolBar(int menuId = 0)
        {
            // A value of 0 for menuId skips inflation and only binds MainActivity.
            MainActivity = (DrawerActivityPrincipal)Activity;

            if (menuId != 0)
            {
                if (MainActivity.BottomToolbar.Menu.FindItem(Resource.Id.miHelp) == null)
                {
                    MainActivity.BottomToolbar.InflateMenu(menuId);
                }
            }
        }

        //Asynchronous tasks to execute after UI thread
        public async System.Threading.Tasks.Task UpdateNetworkToolbarItems()
        {
            // Awaited from OnResume, which is async void, so OnResume returns to Android before
            // this finishes.
            await MainActivity.ConfigureNetworkStatusIconsAsync();
        }

        //Inicializar campos
        void Init(View view)
        {
            MainActivity = (DrawerActivityPrincipal)Activity;

            Am = new AnimationManager(Activity);

            // Both flags are raised here: HelpActive drives the help icon and WizardSemaphore
            // marks the wizard as running until exit or destroy.
            HelpActive = true;
            clsEnvironment.WizardSemaphore = true;

            LlyInfo = view.FindViewById<LinearLayout>(Resource.Id.LlyInfo);
            LlyContent = view.FindViewById<LinearLayout>(Resource.Id.LlyContent);
            LlyButtons = view.FindViewById<LinearLayout>(Resource.Id.LlyButtons);
            ImgArrow = view.FindViewById<AppCompatImageView>(Resource.Id.ImgArrow);
            ImgNumber = view.FindViewById<AppCompatImageView>(Resource.Id.ImgNumber);
            RlTextInfo = view.FindViewById<RelativeLayout>(Resource.Id.RlTextInfo);
            TVStepInfo = view.FindViewById<TextView>(Resource.Id.TVStepInfo);
            TVInfo = view.FindViewById<TextView>(Resource.Id.TVInfo);
            BtnSetWifi = view.FindViewById<Button>(Resource.Id.BtnSetWifi);
            BtnAddHome = view.FindViewById<Button>(Resource.Id.BtnAddHome);
            BtnNext = view.FindViewById<Button>(Resource.Id.BtnNext);
            BtnExit = view.FindViewById<Button>(Resource.Id.BtnExit);

            // InitWidget runs after every widget is bound, because it sets properties on
            // ImgNumber, TVStepInfo and three of the buttons.
            InitWidget();

            BtnSetWifi.Click += BtnSetWifi_Click;
            BtnAddHome.Click += BtnAddHome_Click;
            BtnNext.Click += BtnNext_Click;
            BtnExit.Click += BtnExit_Click;
        }

        //Initialize widget
        public void InitWidget()
        {
            // Sets the initial state: the step 2 badge is shown, both corrective buttons are
            // removed from the layout with Gone, and Next is disabled and dimmed to 40% opacity
            // until a network is picked.
            ImgNumber.SetImageResource(Resource.Drawable.ic_2);
            TVStepInfo.Text = GetString(Resource.String.VincMD_LblInfo2_Title);
            BtnSetWifi.Visibility = ViewStates.Gone;
            BtnAddHome.Visibility = ViewStates.Gone;
            BtnNext.Enabled = false;
            BtnNext.Alpha = 0.4f;
        }

        //Initialize animations widget
        public void InitAnimationWidget()
        {
            Am.InitAnimationSlideInTop(ImgNumber);
            Am.InitAnimationSlideInTop(ImgArrow);
            Am.InitAnimationFadeInContainer(RlTextInfo);
        }

        //Función que ocarga el listado de wifis
        public void InitAdapterList(View view)
        {
            // flag stays true only when the database returned at least one network, and it decides
            // whether rows are clickable.
            bool flag = true;

            // Clear empties the list object held before; the next line then replaces the field
            // with a new list from the database.
            Wifis_List.Clear();
            Wifis_List = WifiDatabase.GetDatabase().getList(clsEnvironment.Home).ToList();

            if (Wifis_List.Count == 0)
            {
                flag = false;
                // Placeholder row: both Name and SSID get the Wifi_NoConfig string, and
                // SetWifiInformation detects this row by comparing the SSID with that same string.
                WifiTable wifiItem = new WifiTable();
                wifiItem.Id_Home = clsEnvironment.Home;
                wifiItem.Name = GetString(Resource.String.Wifi_NoConfig);
                wifiItem.SSID = GetString(Resource.String.Wifi_NoConfig);
                wifiItem.Dual = false;

                Wifis_List.Add(wifiItem);
            }

            //Configuración del recycler
            recView = view.FindViewById<RecyclerView>(Resource.Id.recView);
            // The adapter receives the same list object as Wifis_List, which Adaptador_ItemClick
            // later passes back through UpdateList.
            adaptador = new VincAssistant2AdapRecycler(Wifis_List, Activity);

            if (flag)
            {
                adaptador.ItemClick += Adaptador_ItemClick;
            }

            //Configurar la disposición
            recView.SetAdapter(adaptador);
            recView.SetLayoutManager(new LinearLayoutManager(Activity));
            recView.SetItemAnimator(new DefaultItemAnimator());
        }

        //Función que establece la información de la vinculación
        void SetWifiInformation()
        {
            try
            {
                // The checks run in order, and the first one that fails picks the message: no
                // stored home gives Error1 and the add-home button; no Wi-Fi connection gives
                // Error6; an empty or unreadable SSID gives Error4; only the placeholder network
                // gives Error5. Each of the last three shows the set-Wi-Fi button.
                if (ViviendaDatabase.GetDatabase().GetAll().Count() > 0)
                {
                    if (Connectivity.ConnectionProfiles.Contains(ConnectionProfile.WiFi))
                    {
                        // The phone's SSID is read from ComunicacionesClase.SSID after
                        // ComprobarComunicaciones has run.
                        ComunicacionesClase.ComprobarComunicaciones();
                        SSIDWifiPhone = ComunicacionesClase.SSID;

                        // "<unknown ssid>" is the text Android returns when the connected SSID
                        // cannot be read, so it is treated like an empty SSID.
                        if (!string.IsNullOrEmpty(SSIDWifiPhone) && SSIDWifiPhone != "<unknown ssid>")
                        {
                            if (Wifis_List.Count > 0)
                            {
                                // If the first row is the placeholder added by InitAdapterList,
                                // the home has no stored networks, so the user is sent to
                                // configure one.
                                if(Wifis_List[0].SSID == GetString(Resource.String.Wifi_NoConfig))
                                {
                                    TVInfo.Text = GetString(Resource.String.VincMD_LblInfo2_Error5);
                                    BtnSetWifi.Visibility = ViewStates.Visible;
                                    BtnSetWifi.SetBackgroundResource(Resource.Drawable.blue_button_wifi_selector);
                                }
                                else
                                {
                                    // Appends the alert to the text TVInfo already holds, and does
                                    // not replace it.
                                    TVInfo.Text += GetString(Resource.String.VincMD_LblInfo2_Title_Alert);
                                }                                
                            }
                            else
                            {
                                TVInfo.Text = GetString(Resource.String.VincMD_LblInfo2_Error5);
                                BtnSetWifi.Visibility = ViewStates.Visible;
                                BtnSetWifi.SetBackgroundResource(Resource.Drawable.blue_button_wifi_selector);
                            }
                        }
                        else
                        {
                            TVInfo.Text = GetString(Resource.String.VincMD_LblInfo2_Error4);
                            BtnSetWifi.Visibility = ViewStates.Visible;
                            BtnSetWifi.SetBackgroundResource(Resource.Drawable.blue_button_wifi_selector);
                        }
                    }
                    else
                    {
                        TVInfo.Text = GetString(Resource.String.VincMD_LblInfo2_Error6);
                        BtnSetWifi.Visibility = ViewStates.Visible;
                        BtnSetWifi.SetBackgroundResource(Resource.Drawable.blue_button_wifi_selector);
                    }
                }
                else
                {
                    TVInfo.Text = GetString(Resource.String.VincMD_LblInfo2_Error1);
                    BtnAddHome.Visibility = ViewStates.Visible;
                    BtnAddHome.SetBackgroundResource(Resource.Drawable.blue_button_wifi_selector);
                }
            }
            catch (Exception ex)
            {
                // Any failure here is only logged, so TVInfo and the buttons keep the state set by
                // the last reset.
                Console.WriteLine(ex.ToString());
            }
        }

        //Función que resetea la informacion de la vinculación
        void ResetWifiInformation()
        {
            TVInfo.Text = "";
            // Invisible, unlike the Gone used in InitWidget, keeps the buttons' space in the
            // layout while they are hidden.
            BtnSetWifi.Visibility = ViewStates.Invisible;
            BtnAddHome.Visibility = ViewStates.Invisible;
            // Next goes back to disabled after a pause, so the user has to pick a network again
            // after resuming.
            BtnNext.SetBackgroundResource(Resource.Drawable.button_wifi_disabled);
            BtnNext.Enabled = false;
            BtnNext.Alpha = 0.4f;
        }

        //Método para setear el contenedor del espacio que no usa widget
        public int ComputeLayoutHeight()
        {
            // The parent of LlyContent is assumed to be a RelativeLayout; the cast throws if the
            // layout changes that.
            RelativeLayout Lly = (RelativeLayout)LlyContent.Parent;

            //Contenedor donde cargo el fragmento
            Rect rectContent = new Rect();
            Lly.GetLocalVisibleRect(rectContent);
            // GetLocalVisibleRect measures only the visible part of each view, so these heights
            // are on-screen sizes.
            int heightContainer = rectContent.Height();

            //Contenedor del INFO
            Rect rectInfo = new Rect();
            LlyInfo.GetLocalVisibleRect(rectInfo);
            int heightInfo = rectInfo.Height();

            //Contenedor del botón continuar
            Rect rectButton = new Rect();
            LlyButtons.GetLocalVisibleRect(rectButton);
            int heightButton = rectButton.Height();

            // Example: a visible container of 1600 px, an info block of 500 px and a button bar of
            // 200 px leave 1600 - 500 - 200 = 900 px for LlyContent.
            return heightContainer - heightInfo - heightButton;
        }

        //Selecciona la wifi de forma manual de la pantalla
        public void SelectWifiDo(WifiTable wifiItem)
        {
            // The picked network's BSSID, SSID, password and dual flag are handed to clsVAssistant
            // for the later wizard steps. Because this method always enables Next, the last row
            // picked is the one that counts.
            clsVAssistant.addWifi(wifiItem.BSSID, wifiItem.SSID, wifiItem.Pass, wifiItem.Dual);

            BtnNext.Enabled = true;
            BtnNext.Alpha = 1f;
            BtnNext.SetBackgroundResource(Resource.Drawable.blue_button_wifi_selector);
        }

        /// <summary>
        /// Shows the DAssistant_ConnError message as a long toast; any exception while showing it,
        /// for example with no attached activity, is swallowed.
        /// </summary>
        public void CancelOp()
        {
            try
            {
                Toast.MakeText(Activity, GetString(Resource.String.DAssistant_ConnError), ToastLength.Long).Show();
            }
            catch
            {
            }
        }

        private void ToggleBadgeHelpItem(bool helpActive)
        {
            // Nothing changes when the help item is not in the toolbar menu.
            if (MainActivity.BottomToolbar.Menu.FindItem(Resource.Id.miHelp) != null)
            {
                if (helpActive)
                {
                    MainActivity.BottomToolbar.Menu.FindItem(Resource.Id.miHelp).SetIcon(Resource.Drawable.m3_ic_help_poin);
                }
                else
                {
                    MainActivity.BottomToolbar.Menu.FindItem(Resource.Id.miHelp).SetIcon(Resource.Drawable.ic_help_poin_2);
                }
            }
        }
        #endregion

        #region Destructor
        /// <summary>
        /// Called from OnDestroy; it detaches the click handlers and drops the view references, and
        /// each block swallows its own exceptions.
        /// </summary>
        public void Dispose()
        {
            //Desubscribe the event handler
            try
            {
                // The BtnAddHome handler is removed only when the home database is empty at this
                // point, and the adapter handler only when Wifis_List has entries.
                if (ViviendaDatabase.GetDatabase().GetAll().Count() <= 0)
                {
                    BtnAddHome.Click -= BtnAddHome_Click;
                }

                if (Wifis_List.Count > 0)
                {
                    adaptador.ItemClick -= Adaptador_ItemClick;
                }

                BtnSetWifi.Click -= BtnSetWifi_Click;
                BtnNext.Click -= BtnNext_Click;
                BtnExit.Click -= BtnExit_Click;
            }
            catch
            {
            }
            //Dispose all objects from Java
            try
            {
                // Drops this fragment's references to its view objects.
                ImgArrow = null;
                ImgNumber = null;
                RlTextInfo = null;
                TVStepInfo = null;
                TVInfo = null;
                BtnAddHome = null;
                BtnSetWifi = null;
                BtnNext = null;
                BtnExit = null;
            }
            catch
            {
            }

            try
            {
                ImgArrow.Dispose();
                ImgNumber.Dispose();
                RlTextInfo.Dispose();
                TVStepInfo.Dispose();
                TVInfo.Dispose();
                BtnAddHome.Dispose();
                BtnSetWifi.Dispose();
                BtnNext.Dispose();
                BtnExit.Dispose();
            }
            catch
            {
            }

            // Forces a collection when the fragment is torn down.
            System.GC.Collect();
        }
        #endregion
    }
}
