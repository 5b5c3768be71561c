/*
 * Drives the second step of a Wi-Fi setup wizard inside the configurator container. It lists
 * nearby networks in a spinner, checks that the chosen SSID is not already stored for the target
 * home, and then hands over to WifiAssistant3. OnCreateView calls Init, which binds the views,
 * wires the handlers and fills the spinner; when no home exists yet, it swaps the scan controls
 * for an add-home button. The chosen SSID and BSSID travel to the next step through the static
 * clsEditWifi, and the scan results through clsConfigurador. The fragment adds a help item to the
 * host's shared bottom toolbar and removes it again on exit, add-home and destroy.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Android.App;
using Android.OS;
using Android.Content;
using Android.Views;
using Android.Widget;
using Android.Graphics;
using AndroidX.Fragment.App;
using AndroidX.AppCompat.Widget;
using Bralalia.Ajustes.Configurador;
using Bralalia.Principal.Utils;
using Modelo.Wifi;
using Modelo.Viviendas;
using Android.Views.InputMethods;
using Android.Views.Animations;
using Core.Environment;
using Google.Android.Material.BottomNavigation;
using Fragment = AndroidX.Fragment.App.Fragment;
using FragmentManager = AndroidX.Fragment.App.FragmentManager;
using FragmentTransaction = AndroidX.Fragment.App.FragmentTransaction;
using Toolbar = AndroidX.AppCompat.Widget.Toolbar;

namespace Bralalia.Ajustes.Wifi
{
    /// <summary>
    /// Implementing IToolBarListener supplies ToolbarBottom_MenuItemClick, which reacts to taps on
    /// the help item this fragment adds to the bottom toolbar.
    /// </summary>
    public class WifiAssistant2 : Fragment, IToolBarListener
    {
        private Android.Views.View rootview;
        public AppCompatImageView ImgArrow;
        public AppCompatImageView ImgNumber;
        public RelativeLayout RlTextInfo;
        public TextView TViewStepInfo;
        public TextView TvRedWifi;
        public Button BtnScanWifis;
        public Button BtnAddHome;
        public Button BtnNext;
        public Button BtnExit;
        public Spinner SpinScan;
        public SwitchCompat SwitchControl;
        public AnimationManager Am;
        public DialogManager Dm;
        public Dialog MyAlertDialog;
        /// <summary>
        /// A value of -1 means no explicit home, so the duplicate checks fall back to
        /// clsEnvironment.Home; any other value is checked instead and forwarded to WifiAssistant3.
        /// </summary>
        public int UpdateHomeId = -1;
        /// <summary>
        /// Init sets this to true, and OnCreateView passes it to ToggleBadgeHelpItem to choose the
        /// help icon.
        /// </summary>
        public bool HelpActive;
        /// <summary>
        /// Read from the "vinculation" argument, defaulting to 0, and passed unchanged to
        /// WifiAssistant3.
        /// </summary>
        private int Vinculation;
        Activity activity;
        /// <summary>
        /// Assigned in Init and InitBottomToolBar by casting the host activity, so the host must be
        /// a DrawerActivityPrincipal.
        /// </summary>
        public DrawerActivityPrincipal MainActivity;

        public WifiAssistant2() { }
        public WifiAssistant2(Activity activity) { this.activity = activity; }

        public override Android.Views.View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            try
            {
                this.rootview = inflater.Inflate(Resource.Layout.wifi_assistant2, container, false);

                Activity.Title = GetString(Resource.String.titleAssistantBralalia2);
                HasOptionsMenu = true;
                // Init has to run before the toolbar lookup below, because it is what assigns
                // MainActivity.
                Init(rootview);

                // With no arguments bundle the step behaves as vinculation 0.
                if (Arguments != null)
                    Vinculation = Arguments.GetInt("vinculation");
                else
                    Vinculation = 0;

                // The help menu is inflated only when its item is missing, so recreating the
                // fragment does not add a second help item.
                if (MainActivity.BottomToolbar.Menu.FindItem(Resource.Id.id_menu_help_item) == null)
                    InitBottomToolBar(Resource.Menu.confighelp_toolbar_bottom_menu);

                // Because Init has just set HelpActive to true, every creation shows the
                // highlighted help icon.
                ToggleBadgeHelpItem(HelpActive);

                return rootview;
            }
            catch (Exception e)
            {
                // On any exception the error is logged and the view inflated so far is returned.
                Console.WriteLine(e.ToString());
                return rootview;
            }
        }

        public override void OnResume()
        {
            base.OnResume();

            // The entry animations replay on every resume, not only on the first display.
            InitAnimationWidget();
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

                // The bottom toolbar belongs to the activity, so the help group is removed here,
                // or it would stay visible on later screens.
                if (MainActivity.BottomToolbar.Menu.FindItem(Resource.Id.id_menu_help_item) != null)
                {
                    MainActivity.BottomToolbar.Menu.RemoveGroup(Resource.Id.menu_help_group);
                }

                // Dispose unhooks the click handlers and drops the view references after the base
                // cleanup.
                Dispose();
            }
            catch (Exception)
            {

            }
        }

        public void ToolbarBottom_MenuItemClick(object sender, Toolbar.MenuItemClickEventArgs e)
        {
            // Only the help item is handled; taps on other toolbar items are ignored.
            if (e.Item.ItemId == Resource.Id.id_menu_help_item)
            {
                try
                {
                    FragmentManager fragmentManager = Activity.SupportFragmentManager;
                    FragmentTransaction transaction = fragmentManager.BeginTransaction();

                    // Any existing "dialog" fragment is removed in the same transaction, so only
                    // one help dialog is open at a time; the back-stack entry lets Back close it.
                    Fragment prev = fragmentManager.FindFragmentByTag("dialog");
                    if (prev != null)
                    {
                        transaction.Remove(prev);
                    }

                    transaction.AddToBackStack(null);

                    DialogFragmentHelp dialogFragment = DialogFragmentHelp.NewInstance(null);
                    dialogFragment.Section = 4;
                    dialogFragment.Show(transaction, "dialog");

                    // Opening help switches the icon to the plain white variant, the same one
                    // ToggleBadgeHelpItem(false) sets.
                    MainActivity.BottomToolbar.Menu.FindItem(Resource.Id.id_menu_help_item).SetIcon(Resource.Drawable.icons8_help_24_white);
                }
                catch (Exception)
                {

                }
            }
        }

        /// <summary>
        /// Leaves the wizard: it removes the help group and pops the list and both assistant steps.
        /// It then shows a fresh WifisFragmentList, so the back stack ends with one list entry
        /// instead of the wizard pages.
        /// </summary>
        private void BtnExit_Click(object sender, System.EventArgs e)
        {
            if (MainActivity.BottomToolbar.Menu.FindItem(Resource.Id.id_menu_help_item) != null)
            {
                MainActivity.BottomToolbar.Menu.RemoveGroup(Resource.Id.menu_help_group);
            }

            Fragment fragment = new WifisFragmentList();

            FragmentManager frgManager = Activity.SupportFragmentManager;
            // With the Inclusive flag, the named entry and everything above it are popped; a name
            // not on the stack pops nothing.
            frgManager.PopBackStack("WifisFragmentList", Convert.ToInt32(PopBackStackFlags.Inclusive));
            frgManager.PopBackStack("WifiAssistant1", Convert.ToInt32(PopBackStackFlags.Inclusive));
            frgManager.PopBackStack("WifiAssistant2", Convert.ToInt32(PopBackStackFlags.Inclusive));

            FragmentTransaction transaction = frgManager.BeginTransaction();
            transaction.SetCustomAnimations(Resource.Animation.fade_in, Resource.Animation.fade_out, Resource.Animation.fade_in, Resource.Animation.fade_out);
            transaction.Replace(Resource.Id.contenedorconfigurador, fragment);
            transaction.AddToBackStack("WifisFragmentList");
            transaction.Commit();
        }

        /// <summary>
        /// Only wired when no home exists. It replaces this step with the home-insertion fragment,
        /// first clearing any earlier "Viviendas" entry so that form is stacked once.
        /// </summary>
        private void BtnAddHome_Click(object sender, System.EventArgs e)
        {
            if (MainActivity.BottomToolbar.Menu.FindItem(Resource.Id.id_menu_help_item) != null)
            {
                MainActivity.BottomToolbar.Menu.RemoveGroup(Resource.Id.menu_help_group);
            }

            FragmentManager frgManager = Activity.SupportFragmentManager;
            frgManager.PopBackStack("Viviendas", Convert.ToInt32(PopBackStackFlags.Inclusive));

            Fragment fragment = new Bralalia.Viviendas.ViviendasFragmentInsertar();

            Bundle args = new Bundle();
            // The insertion fragment receives a vinculation argument under the same key this step
            // reads from its own arguments.
            args.PutInt("vinculation", 2);
            fragment.Arguments = args;

            FragmentTransaction transaction = Activity.SupportFragmentManager.BeginTransaction();
            transaction.SetCustomAnimations(Resource.Animation.slide_in_top, Resource.Animation.slide_out_bottom, Resource.Animation.fade_in, Resource.Animation.fade_out);
            transaction.Replace(Resource.Id.contenedorconfigurador, fragment);
            transaction.AddToBackStack("Viviendas");
            transaction.Commit();
        }

        /// <summary>
        /// The spinner text serves both as the SSID and as the key into clsEditWifi.Bssids. If
        /// setSsid rejects it, a toast is shown. Next is only enabled when the scan found networks,
        /// so the "no networks" placeholder is not normally submitted.
        /// </summary>
        private void BtnNext_Click(object sender, System.EventArgs e)
        {
            if (clsEditWifi.setSsid(SpinScan.SelectedItem.ToString(), clsEditWifi.Bssids[SpinScan.SelectedItem.ToString()]))
            {
                // Example: with UpdateHomeId at -1 the SSID is checked against
                // clsEnvironment.Home; with UpdateHomeId at 7 it is checked against home 7.
                if (!(WifiDatabase.GetDatabase().Existe(clsEditWifi.Ssid, UpdateHomeId != -1 ? UpdateHomeId : clsEnvironment.Home)))
                {
                    // Dual is reset before moving on, so the next step starts from a
                    // single-network setting.
                    clsEditWifi.Dual = false;

                    // Next WiFiAssistant3
                    Fragment fragment = new WifiAssistant3();

                    Bundle args = new Bundle();
                    args.PutInt("vinculation", Vinculation);
                    fragment.Arguments = args;
                    (fragment as WifiAssistant3).UpdateHomeId = UpdateHomeId;

                    FragmentTransaction transaction = Activity.SupportFragmentManager.BeginTransaction();
                    transaction.SetCustomAnimations(Resource.Animation.slide_in_top, Resource.Animation.slide_out_bottom, Resource.Animation.fade_in, Resource.Animation.fade_out);
                    transaction.Replace(Resource.Id.contenedorconfigurador, fragment);
                    transaction.AddToBackStack("WifiAssistant3");
                    transaction.Commit();
                }
                else
                {
                    // The same prebuilt alert is reused whenever the SSID already exists for the
                    // home being configured; the transition does not happen.
                    Dm.SetMyAlertDialog(true, MyAlertDialog);
                }
            }
            else
            {
                Toast.MakeText(Activity, GetString(Resource.String.ssid_no_valido), ToastLength.Long).Show();
            }
        }

        /// <summary>
        /// Runs the network search in a WifiAssistant2Service async task. The task receives this
        /// fragment, so its results can come back to this step's widgets.
        /// </summary>
        public void BtnScanWifis_Click(object sender, System.EventArgs e)
        {

            // Search Networks
            WifiAssistant2Service asyncScan = new WifiAssistant2Service(Activity, this);
            try
            {
                // The thread-pool executor lets this scan run alongside other async tasks; if that
                // call throws, the default Execute path is tried instead.
                asyncScan.ExecuteOnExecutor(AsyncTask.ThreadPoolExecutor);
            }
            catch (Exception)
            {
                asyncScan.Execute();
            }
        }

        /// <summary>
        /// Warns as soon as the user picks a network already stored for the target home. Android
        /// spinners also report their initial selection, so this can fire right after the adapter
        /// is set.
        /// </summary>
        private void Spinner_ItemSelected(object sender, AdapterView.ItemSelectedEventArgs e)
        {
            Spinner spinner = (Spinner)sender;

            if (WifiDatabase.GetDatabase().Existe(spinner.SelectedItem.ToString(), UpdateHomeId != -1 ? UpdateHomeId : clsEnvironment.Home))
            {
                Dm.SetMyAlertDialog(true, MyAlertDialog);
            }
        }

        /// <summary>
        /// With the default menuId of 0 nothing is inflated and only MainActivity is refreshed;
        /// otherwise the menu is inflated only when the help item is absent.
        /// </summary>
        private void InitBottomToolBar(int menuId = 0)
        {
            MainActivity = (DrawerActivityPrincipal)this.Activity;

            if (menuId != 0 && MainActivity.BottomToolbar.Menu.FindItem(Resource.Id.id_menu_help_item) == null)
            {
                MainActivity.BottomToolbar.InflateMenu(menuId);
            }
        }

        private void Init(Android.Views.View view)
        {
            try
            {
                // If the host is not a DrawerActivityPrincipal, this cast throws and the catch
                // below skips the rest of the setup.
                MainActivity = (DrawerActivityPrincipal)this.Activity;

                Am = new AnimationManager(Activity);
                HelpActive = true;

                ImgArrow = rootview.FindViewById<AppCompatImageView>(Resource.Id.img_wifi_assistant2_arrow);
                ImgNumber = rootview.FindViewById<AppCompatImageView>(Resource.Id.img_wifi_assistant2_number);
                RlTextInfo = rootview.FindViewById<RelativeLayout>(Resource.Id.container_wifi_assistant2_step_info);
                TViewStepInfo = rootview.FindViewById<TextView>(Resource.Id.tv_wifi_assistant2_step_info);
                TvRedWifi = rootview.FindViewById<TextView>(Resource.Id.tv_red_wifi);
                BtnScanWifis = rootview.FindViewById<Button>(Resource.Id.btn_wifi_assistant2_scan);
                BtnAddHome = rootview.FindViewById<Button>(Resource.Id.btn_wifi_assistant2_add);
                SpinScan = rootview.FindViewById<Spinner>(Resource.Id.spinner_assistant2_scan);
                BtnNext = rootview.FindViewById<Button>(Resource.Id.btn_wifi_assistant2_next);
                BtnExit = rootview.FindViewById<Button>(Resource.Id.btn_wifi_assistant2_exit);


                // InitWidget must run before the handlers and AddNetworks. It creates Dm and
                // MyAlertDialog, which the handlers use, and disables Next, which AddNetworks may
                // turn back on.
                InitWidget();


                BtnScanWifis.Click += BtnScanWifis_Click;
                BtnNext.Click += BtnNext_Click;
                BtnExit.Click += BtnExit_Click;
                SpinScan.ItemSelected += Spinner_ItemSelected;

                // A network can only be linked to a home, so with no stored homes the scan
                // controls are hidden and the user is sent to create one.
                if (ViviendaDatabase.GetDatabase().GetAll().Count() > 0)
                {
                    AddNetworks();
                }
                else
                {
                    TvRedWifi.Text = GetString(Resource.String.dialog_info_not_hab_rojo);

                    SpinScan.Visibility = ViewStates.Gone;
                    BtnScanWifis.Visibility = ViewStates.Gone;

                    BtnAddHome.Visibility = ViewStates.Visible;
                    BtnAddHome.Enabled = true;
                    BtnAddHome.Alpha = System.Convert.ToSingle(1);
                    BtnAddHome.SetBackgroundResource(Resource.Drawable.boton_transparente);
                    // This handler is only attached in this branch; Dispose uses the same
                    // home-count test before detaching it.
                    BtnAddHome.Click += BtnAddHome_Click;
                }
            }
            catch (Exception e)
            {
                Console.WriteLine(e.ToString());
            }
        }

        public void InitWidget()
        {
            ImgNumber.SetImageResource(Resource.Drawable.icons8_number_2_32);
            TViewStepInfo.Text = GetString(Resource.String.info_select_wifi);
            // Next stays dimmed and disabled until AddNetworks finds at least one network.
            BtnNext.Enabled = false;
            BtnNext.Alpha = 0.4f;
            Dm = new DialogManager(Activity);
            // The alert is built once here and then reused by both duplicate-SSID checks.
            MyAlertDialog = Dm.CreateMyAlertDialog(GetString(Resource.String.config_hello_title));
        }

        private void InitAnimationWidget()
        {
            try
            {
                // The number image and the arrow slide in from the top, while the info container
                // fades in.
                Am.InitAnimationSlideInTop(ImgNumber);
                Am.InitAnimationSlideInTop(ImgArrow);
                Am.InitAnimationFadeInContainer(RlTextInfo);
            }
            catch (Exception e)
            {
                Console.WriteLine(e.ToString());
            }
        }

        /// <summary>
        /// Fills the spinner from a fresh scan and returns false if anything throws. The shared
        /// clsConfigurador list is cleared first, so earlier results never mix in. A null or empty
        /// scan shows a single placeholder and leaves Next disabled; any result enables Next.
        /// </summary>
        private bool AddNetworks()
        {
            try
            {
                clsScanWifi scanWifi = new clsScanWifi(Activity.ApplicationContext, Activity);
                clsConfigurador.clearEscaneados();

                List<string> escaneados = new List<string>();

                if (scanWifi.scanList() == null || scanWifi.scanList().Count == 0)
                {
                    escaneados.Add(GetString(Resource.String.info_no_hay_red_cercana));
                    BtnScanWifis.SetBackgroundResource(Resource.Drawable.boton_transparente);
                }
                else
                {
                    // Every scanned SSID goes through clsConfigurador.addEscaneados, and the
                    // spinner then shows clsConfigurador.Escaneados rather than the raw scan list.
                    foreach (string item in scanWifi.scanList())
                    {
                        clsConfigurador.addEscaneados(item);
                    }
                    escaneados = clsConfigurador.Escaneados;

                    BtnNext.Enabled = true;
                    BtnNext.Alpha = 1.0f;
                    BtnNext.SetBackgroundResource(Resource.Drawable.boton_transparente);
                }

                // Setting a new adapter replaces whatever a previous call to AddNetworks left in
                // the spinner.
                SpinScan.Adapter = new ArrayAdapter<string>(Activity, Resource.Layout.support_simple_spinner_dropdown_item, escaneados);
                ((ArrayAdapter<string>)SpinScan.Adapter).NotifyDataSetChanged();

                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Does nothing when the help item is missing. Otherwise true selects the highlighted icon
        /// and false the plain white one.
        /// </summary>
        private void ToggleBadgeHelpItem(bool helpActive)
        {
            if (MainActivity.BottomToolbar.Menu.FindItem(Resource.Id.id_menu_help_item) != null)
            {
                if (helpActive)
                {
                    MainActivity.BottomToolbar.Menu.FindItem(Resource.Id.id_menu_help_item).SetIcon(Resource.Drawable.icons8_help_24_lower_v2);
                }
                else
                {
                    MainActivity.BottomToolbar.Menu.FindItem(Resource.Id.id_menu_help_item).SetIcon(Resource.Drawable.icons8_help_24_white);
                }
            }
        }

        /// <summary>
        /// Each stage runs in its own try block, so a failure while unhooking handlers does not
        /// stop the references from being cleared.
        /// </summary>
        public void Dispose()
        {
            try
            {
                // This mirrors the condition under which Init attached the add-home handler.
                if (ViviendaDatabase.GetDatabase().GetAll().Count() <= 0)
                {
                    BtnAddHome.Click -= BtnAddHome_Click;
                }

                BtnScanWifis.Click -= BtnScanWifis_Click;
                BtnNext.Click -= BtnNext_Click;
                BtnExit.Click -= BtnExit_Click;
            }
            catch (Exception) { }

            try
            {
                ImgArrow = null;
                ImgNumber = null;
                RlTextInfo = null;
                TViewStepInfo = null;
                TvRedWifi = null;
                SpinScan = null;
                BtnScanWifis = null;
                BtnAddHome = null;
                BtnNext = null;
                BtnExit = null;
            }
            catch (Exception) { }

            try
            {
                ImgArrow.Dispose();
                ImgNumber.Dispose();
                RlTextInfo.Dispose();
                TViewStepInfo.Dispose();
                TvRedWifi.Dispose();
                SpinScan.Dispose();
                BtnScanWifis.Dispose();
                BtnAddHome.Dispose();
                BtnNext.Dispose();
                BtnExit.Dispose();
            }
            catch (Exception) { }

            // A full collection is forced on every destroy.
            GC.Collect();
        }
    }
}
