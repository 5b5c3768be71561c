/*
 * Runs the first step of a Wi-Fi setup assistant as a fragment hosted by a
 * DrawerActivityPrincipal. OnCreateView inflates the layout, finds the views and wires the buttons
 * through init, keeps the "vinculation" argument, and puts the help item on the activity's shared
 * bottom toolbar. Next moves on to WifiAssistant2, or to WifiAssistant2End5G when the switch is
 * on, and passes the same vinculation value along. Exit drops the assistant's back stack entries
 * and shows a fresh WifisFragmentList. The bottom toolbar menu is shared with the other steps, so
 * each exit path removes the help group before the next fragment inflates its own.
 */
using System;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.Widget;
using AndroidX.Fragment.App;
using Bralalia.Principal.Utils;

namespace Bralalia.Ajustes.Wifi
{
    public class WifiAssistant1 : AndroidX.Fragment.App.Fragment, IToolBarListener
    {
        private View rootview;
        public AppCompatImageView ImgArrow;
        public AppCompatImageView ImgNumber;
        public RelativeLayout RlTextInfo;
        public TextView TViewStepInfo;
        public TextView TvBandaWifi;
        public Button BtnScanWifis;
        public Button BtnAddHome;
        public Button BtnNext;
        public Button BtnExit;
        public Spinner SpinScan;
        public SwitchCompat SwitchControl;

        /// <summary>
        /// Read from the "vinculation" argument, or 0 when there is no arguments bundle, and
        /// forwarded unchanged to whichever fragment BtnNext_Click opens.
        /// </summary>
        int Vinculation;
        public AnimationManager Am;
        /// <summary>
        /// init sets this to true, so ToggleBadgeHelpItem shows the "on" help icon when the view is
        /// created.
        /// </summary>
        public bool HelpActive;

        public Android.App.Activity activity;
        public DrawerActivityPrincipal MainActivity;

        /// <summary>
        /// Android recreates fragments through a public no-argument constructor, for example after
        /// a configuration change, so this one must stay.
        /// </summary>
        public WifiAssistant1() { }
        public WifiAssistant1(Android.App.Activity activity)
        {
            this.activity = activity;
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            try
            {
                // With attachToRoot false the container only supplies layout parameters, and the
                // fragment manager adds the returned view itself.
                rootview = inflater.Inflate(Resource.Layout.wifi_assistant1_layout, container, false);

                Activity.Title = GetString(Resource.String.app_name);

                HasOptionsMenu = true;

                init(rootview);

                if (Arguments != null)
                {
                    Vinculation = Arguments.GetInt("vinculation");
                }
                else
                {
                    Vinculation = 0;
                }

                // InitBottomToolBar assigns MainActivity, so it has to run before
                // ToggleBadgeHelpItem and any other code that uses the toolbar.
                InitBottomToolBar(Resource.Menu.menu_toolbar_bottom);
                ToggleBadgeHelpItem(HelpActive);

                return rootview;
            }
            catch
            {
                // If inflation itself threw, rootview still holds its earlier value, which is null
                // on first creation. Otherwise the view is returned even though its setup is
                // incomplete.
                return rootview;
            }
        }

        public override void OnResume()
        {
            base.OnResume();
            // The slide and fade animations replay every time the fragment resumes, not only when
            // it is first created.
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

                // The whole bottom_group_menu group is removed so the next fragment's
                // InitBottomToolBar finds no help item and inflates its own menu. Any exception
                // here is swallowed, including a null MainActivity when OnCreateView failed before
                // InitBottomToolBar.
                if (MainActivity.BottomToolbar.Menu.FindItem(Resource.Id.action_help) != null)
                {
                    MainActivity.BottomToolbar.Menu.RemoveGroup(Resource.Id.bottom_group_menu);
                }

                Dispose();
            }
            catch { }
        }

        public void ToolbarBottom_MenuItemClick(object sender, AndroidX.AppCompat.Widget.Toolbar.MenuItemClickEventArgs e)
        {
            if (e.Item.ItemId == Resource.Id.action_help)
            {
                try
                {
                    FragmentManager fragmentManager = Activity.SupportFragmentManager;
                    FragmentTransaction ft = fragmentManager.BeginTransaction();
                    // Any fragment already tagged "dialog" is removed in the same transaction, so
                    // only one help dialog is shown at a time.
                    AndroidX.Fragment.App.Fragment prev = fragmentManager.FindFragmentByTag("dialog");

                    if (prev != null)
                    {
                        ft.Remove(prev);
                    }
                    // Putting the transaction on the back stack lets Back dismiss the dialog and
                    // undo the removal of the previous one.
                    ft.AddToBackStack(null);

                    DialogFragmentHelp dialogFragmentHelp = DialogFragmentHelp.NewInstance(null);
                    dialogFragmentHelp.Section = 1;
                    dialogFragmentHelp.Show(ft, "dialog");

                    // Once help has been opened, the icon switches to its "off" state. Only
                    // ToggleBadgeHelpItem, on the next OnCreateView, sets it back.
                    MainActivity.BottomToolbar.Menu.FindItem(Resource.Id.action_help).SetIcon(Resource.Drawable.ic_help_off);
                }
                catch { }
            }
        }

        /// <summary>
        /// Leaves the assistant. Both named entries are popped inclusively, which removes each one
        /// and everything above it. A new WifisFragmentList is then pushed under the same name, so
        /// repeated visits do not pile up list entries.
        /// </summary>
        void BtnExit_Click(object sender, EventArgs e)
        {
            if (MainActivity.BottomToolbar.Menu.FindItem(Resource.Id.action_help) != null)
            {
                MainActivity.BottomToolbar.Menu.RemoveGroup(Resource.Id.bottom_group_menu);
            }

            Fragment fragment = new WifisFragmentList();
            FragmentManager fragmentManager = Activity.SupportFragmentManager;
            fragmentManager.PopBackStack("WifisFragmentList", Convert.ToInt32(Android.App.PopBackStackFlags.Inclusive));
            fragmentManager.PopBackStack("WifiAssistant1", Convert.ToInt32(Android.App.PopBackStackFlags.Inclusive));

            FragmentTransaction transaction = fragmentManager.BeginTransaction();
            // The left-to-right slide is used for both enter and pop, so leaving looks like moving
            // backwards.
            transaction.SetCustomAnimations(Resource.Animation.slide_in_left, Resource.Animation.slide_out_right, Resource.Animation.slide_in_left, Resource.Animation.slide_out_right);
            transaction.Replace(Resource.Id.frame_content, fragment);
            transaction.AddToBackStack("WifisFragmentList");
            transaction.Commit();
        }

        /// <summary>
        /// An unchecked switch continues to WifiAssistant2, and a checked one jumps to the
        /// WifiAssistant2End5G final screen. Both get a new Bundle holding the current Vinculation.
        /// </summary>
        void BtnNext_Click(object sender, EventArgs e)
        {
            if (SwitchControl.Checked == false)
            {
                Fragment fragment = new WifiAssistant2();
                Bundle args = new Bundle();
                args.PutInt("vinculation", Vinculation);
                fragment.Arguments = args;

                FragmentTransaction transaction = Activity.SupportFragmentManager.BeginTransaction();
                transaction.SetCustomAnimations(Resource.Animation.slide_in_right, Resource.Animation.slide_out_left, Resource.Animation.slide_in_left, Resource.Animation.slide_out_right);
                transaction.Replace(Resource.Id.frame_content, fragment);
                transaction.AddToBackStack("WifiAssistant2");
                transaction.Commit();
            }
            else
            {
                // Only this branch clears the help group, so WifiAssistant2End5G re-inflates the
                // menu itself. The other branch leaves the current menu for WifiAssistant2.
                if (MainActivity.BottomToolbar.Menu.FindItem(Resource.Id.action_help) != null)
                {
                    MainActivity.BottomToolbar.Menu.RemoveGroup(Resource.Id.bottom_group_menu);
                }

                Fragment fragment = new WifiAssistant2End5G();
                Bundle args = new Bundle();
                args.PutInt("vinculation", Vinculation);
                fragment.Arguments = args;

                FragmentTransaction transaction = Activity.SupportFragmentManager.BeginTransaction();
                transaction.SetCustomAnimations(Resource.Animation.slide_in_right, Resource.Animation.slide_out_left, Resource.Animation.slide_in_left, Resource.Animation.slide_out_right);
                transaction.Replace(Resource.Id.frame_content, fragment);
                // WifiAssistant2End5G's exit pops this back stack name, so the two strings must
                // stay the same.
                transaction.AddToBackStack("WifiAssistant2_5G");
                transaction.Commit();
            }
        }

        /// <summary>
        /// Any exception, such as a missing view id, is logged, and the rest of init is skipped,
        /// including the click subscriptions.
        /// </summary>
        void init(View view)
        {
            try
            {
                // AnimationManager needs the host Activity, which is available here because
                // OnCreateView only runs on an attached fragment.
                Am = new AnimationManager(Activity);

                HelpActive = true;

                ImgArrow = view.FindViewById<AppCompatImageView>(Resource.Id.img_arrow);
                ImgNumber = view.FindViewById<AppCompatImageView>(Resource.Id.img_number);
                RlTextInfo = view.FindViewById<RelativeLayout>(Resource.Id.rl_text_info);
                TViewStepInfo = view.FindViewById<TextView>(Resource.Id.tv_step_info);
                TvBandaWifi = view.FindViewById<TextView>(Resource.Id.tv_banda_wifi);
                SwitchControl = view.FindViewById<SwitchCompat>(Resource.Id.switch_control);
                BtnNext = view.FindViewById<Button>(Resource.Id.btn_next);
                BtnExit = view.FindViewById<Button>(Resource.Id.btn_exit);

                InitWidget();

                BtnNext.Click += BtnNext_Click;
                BtnExit.Click += BtnExit_Click;
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.ToString());
            }
        }

        /// <summary>
        /// Puts the screen into its step-one state: the number image, the step text and an enabled,
        /// fully opaque Next button.
        /// </summary>
        public void InitWidget()
        {
            ImgNumber.SetImageResource(Resource.Drawable.ic_number_1);
            TViewStepInfo.Text = GetString(Resource.String.wifi_info_step1);

            BtnNext.Enabled = true;
            BtnNext.Alpha = 1f;
            BtnNext.SetBackgroundResource(Resource.Drawable.boton);
        }

        void InitAnimationWidget()
        {
            try
            {
                Am.InitAnimationSlideInTop(ImgNumber);
                Am.InitAnimationSlideInTop(ImgArrow);
                Am.InitAnimationFadeInContainer(RlTextInfo);
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.ToString());
            }
        }

        /// <summary>
        /// With menuId 0 the method only casts the host to DrawerActivityPrincipal. The action_help
        /// check keeps the menu from being inflated a second time into a toolbar that a previous
        /// step left populated.
        /// </summary>
        void InitBottomToolBar(int menuId = 0)
        {
            MainActivity = (DrawerActivityPrincipal)Activity;

            if (menuId != 0 && MainActivity.BottomToolbar.Menu.FindItem(Resource.Id.action_help) == null)
            {
                MainActivity.BottomToolbar.InflateMenu(menuId);
            }
        }

        /// <summary>
        /// Does nothing when the help item is absent, for example after another step removed the
        /// group.
        /// </summary>
        void ToggleBadgeHelpItem(bool helpActive)
        {
            if (MainActivity.BottomToolbar.Menu.FindItem(Resource.Id.action_help) != null)
            {
                if (helpActive)
                {
                    MainActivity.BottomToolbar.Menu.FindItem(Resource.Id.action_help).SetIcon(Resource.Drawable.ic_help_on);
                }
                else
                {
                    MainActivity.BottomToolbar.Menu.FindItem(Resource.Id.action_help).SetIcon(Resource.Drawable.ic_help_off);
                }
            }
        }

        /// <summary>
        /// Called from OnDestroy. Each block has its own try, so a failure in one does not stop the
        /// next, and the method ends by forcing a garbage collection.
        /// </summary>
        public void Dispose()
        {
            try
            {
                // The handlers are detached so the buttons no longer reference this fragment's
                // methods.
                BtnNext.Click -= BtnNext_Click;
                BtnExit.Click -= BtnExit_Click;
            }
            catch { }

            try
            {
                ImgArrow = null;
                ImgNumber = null;
                RlTextInfo = null;
                TViewStepInfo = null;
                TvBandaWifi = null;
                SwitchControl = null;
                BtnNext = null;
                BtnExit = null;
            }
            catch
            { }

            try
            {
                ImgArrow.Dispose();
                ImgNumber.Dispose();
                RlTextInfo.Dispose();
                TViewStepInfo.Dispose();
                TvBandaWifi.Dispose();
                SwitchControl.Dispose();
                BtnNext.Dispose();
                BtnExit.Dispose();

            }
            catch { }

            GC.Collect();
        }
    }
}
