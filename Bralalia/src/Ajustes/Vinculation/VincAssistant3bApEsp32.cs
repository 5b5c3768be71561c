/*
 * Shows a later step of the same assistant flow, whose layout adds a sequence image. OnCreateView
 * runs Init, which finds the views, fills the step-6 image and texts and hooks Next and Exit; it
 * then fixes the content height once the view is laid out and prepares the host's shared bottom
 * toolbar. Each OnResume replays the fade-in animations, while the network icon refresh runs only
 * when the resume did not follow a pause. Next pushes VincAssistant4ApEsp32. Exit resets
 * WizardSemaphore and clsVAssistant, pops the assistant's entries up to this one and shows
 * AjustesFragmentPrincipal.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Core.Communications.Vinculation;
using Android;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Text;
using Android.Text.Method;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.Widget;
using AndroidX.Fragment.App;
using Bralalia.Principal.Utils;
using Java.Lang;
using Core.Communications;

namespace Bralalia.Ajustes.Vinculation
{
    /// <summary>
    /// Esta clase crea una instancia de tipo VincAssistant3bApEsp32
    /// </summary>
    public class VincAssistant3bApEsp32 : AndroidX.Fragment.App.Fragment, IToolBarListener
    {
        #region Components
        public View rootview;
        public LinearLayout LlyInfo;
        public LinearLayout LlyContent;
        public LinearLayout LlyButtons;
        public AppCompatImageView ImgArrow;
        public AppCompatImageView ImgNumber;
        public RelativeLayout RlTextInfo;
        public TextView TVStepInfo;
        public TextView TVInfo;
        public AppCompatImageView ImgSecuence;
        public Button BtnNext;
        public Button BtnExit;
        /// <summary>
        /// Comes from an explicit cast of Activity, so any other host type makes Init throw and
        /// OnCreateView return through its catch.
        /// </summary>
        public DrawerActivityPrincipal MainActivity;
        public AnimationManager Am;

        /// <summary>
        /// OnPause raises this flag and OnResume lowers it; while it is raised, the network icon
        /// refresh is skipped.
        /// </summary>
        public bool FromBackGround;
        /// <summary>
        /// Made true in Init, so the help icon starts in its active form.
        /// </summary>
        public bool HelpActive;

        #endregion

        #region Constructor
        private Android.App.Activity activity;
        public VincAssistant3bApEsp32()
        {
        }
        public VincAssistant3bApEsp32(Android.App.Activity activity)
        {
            this.activity = activity;
        }
        #endregion
        #region Override Methods

        /// <summary>
        /// Init must run first, since LlyContent, which the layout hook below inspects, is only
        /// found there. An attached container gets the global layout listener straight away; a
        /// detached one waits for attachment.
        /// </summary>
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            try
            {

                rootview = inflater.Inflate(Resource.Layout.frm_vincassistant3b_apesp32, container, false);
                Activity.Title = GetString(Resource.String.FRM_AJUSTES_V1_TITLE);
                HasOptionsMenu = true;
                Init(rootview);

                //Here we get only the first here because the the second is listen class-right (the listenner is inside the root view as first level child
                if (LlyContent.IsAttachedToWindow)
                {
                    LlyContent.ViewTreeObserver.GlobalLayout += OnContentContainerLayout;
                }
                else
                {
                    LlyContent.ViewAttachedToWindow += OnContentAttachedToWindow;
                }

                //Configure the bottom toolbar
                InitBottomToolBar(Resource.Menu.bottom_navigation_main);
                // Placed after the toolbar set-up so the help item can be found when its icon is
                // set.
                ToggleBadgeHelpItem(HelpActive);

                return rootview;
            }
            catch
            {
                return rootview;
            }
        }

        /// <summary>
        /// The fade-ins replay on every resume, including returns from the background. The network
        /// refresh runs only when no pause came before, which in practice means the first resume
        /// after creation. InitAnimationWidget needs Am and the views from Init.
        /// </summary>
        public override async void OnResume()
        {
            base.OnResume();
            InitAnimationWidget();
            if (!FromBackGround)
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

        /// <summary>
        /// Tears down in this order: the base call, then the shared WizardSemaphore flag, then
        /// unhooking the buttons. Any exception is swallowed.
        /// </summary>
        public override void OnDestroy()
        {
            try
            {
                base.OnDestroy();

                //We clear the semaphore Wizard
                if (Core.Environment.clsEnvironment.WizardSemaphore) { Core.Environment.clsEnvironment.WizardSemaphore = false; }

                //We will delete only the elements of the user interface
                Dispose();
            }
            catch { }

        }

        #endregion

        #region Interface Toolbar_MenuItemClick Events

        /// <summary>
        /// Handles only the help item. The same transaction removes an existing "dialog" fragment,
        /// so at most one help dialog exists, and the back stack entry lets Back close it. The icon
        /// is then reset to its plain form.
        /// </summary>
        public void ToolbarBottom_MenuItemClick(object sender, AndroidX.AppCompat.Widget.Toolbar.MenuItemClickEventArgs e)
        {

            // Manages the event click of HOME or NEWS buttons
            if (e.Item.ItemId == Resource.Id.home_news_navigation_help)
            {
                try
                {
                    var ft = Activity.SupportFragmentManager.BeginTransaction();
                    var prev = Activity.SupportFragmentManager.FindFragmentByTag("dialog");
                    if (prev != null)
                    {
                        ft.Remove(prev);
                    }
                    ft.AddToBackStack(null);

                    // Create and show the dialog.
                    // Get instance of DialogFragmentHelp and transform to DialogFragment
                    var dialogFragment = DialogFragmentHelp.NewInstance(null);

                    // This step uses Section 7, where VincAssistant2ApEsp32 uses 5.
                    dialogFragment.Section = 7;
                    dialogFragment.Show(ft, "dialog");

                    // Gets main activity and switch the help icon
                    MainActivity.BottomToolbar.Menu.FindItem(Resource.Id.home_news_navigation_help).SetIcon(Resource.Drawable.ic_icon_help_1);

                 

                }
                catch { }
            }
        }

        #endregion

        #region Private Methods
        /// <summary>
        /// One-shot: it detaches itself, guarding with IsAlive because a dead observer throws, and
        /// then sets the content height. Without RequestLayout the changed LayoutParameters would
        /// wait for some other layout pass.
        /// </summary>
        private void OnContentContainerLayout(object sender, EventArgs args)
        {
            if (((ViewTreeObserver)sender).IsAlive)
            {
                ((ViewTreeObserver)sender).GlobalLayout -= OnContentContainerLayout;
            }

            //We initialize the content scrollview height here because some bug with the support layout on some devices
            LlyContent.LayoutParameters.Height = ComputeLayoutHeight();
            LlyContent.RequestLayout();

        }
        /// <summary>
        /// Handles a container that was not yet attached in OnCreateView: it unsubscribes so it
        /// runs only once, then registers the layout handler on the attached view's observer.
        /// </summary>
        private void OnContentAttachedToWindow(object sender, View.ViewAttachedToWindowEventArgs args)
        {
            View Sender = args.AttachedView;
            Sender.ViewAttachedToWindow -= OnContentAttachedToWindow;
            Sender.ViewTreeObserver.GlobalLayout += OnContentContainerLayout;
        }

        /// <summary>
        /// Shares its exit path with the earlier step, but also has to clear the entries this part
        /// of the flow added, so it pops two extra names.
        /// </summary>
        private void BtnExit_Click(object sender, EventArgs e)
        {
            //We clear the semaphore Wizard
            if (Core.Environment.clsEnvironment.WizardSemaphore) { Core.Environment.clsEnvironment.WizardSemaphore = false; }

            //Remove the item from the flow user
            if (this.MainActivity.BottomToolbar.Menu.FindItem(Resource.Id.home_news_navigation_help) != null)
                this.MainActivity.BottomToolbar.Menu.RemoveGroup(Resource.Id.menu_main);

            //We clear the communications class
            Core.Communications.Vinculation.clsVAssistant.clear();

            AndroidX.Fragment.App.FragmentManager FM = Activity.SupportFragmentManager;
            AjustesFragmentPrincipal ajustesFragment = new Ajustes.AjustesFragmentPrincipal();

            // Each Inclusive pop removes the named entry and everything above it. The pops are
            // queued and handled before the commit below.
            FM.PopBackStack("Ajustes", System.Convert.ToInt32(PopBackStackFlags.Inclusive));
            FM.PopBackStack("VincAssistant1", System.Convert.ToInt32(PopBackStackFlags.Inclusive));
            FM.PopBackStack("VincAssistant2", System.Convert.ToInt32(PopBackStackFlags.Inclusive));
            FM.PopBackStack("VincAssistant2ApEsp32", System.Convert.ToInt32(PopBackStackFlags.Inclusive));
            FM.PopBackStack("VincAssistant3ApEsp32", System.Convert.ToInt32(PopBackStackFlags.Inclusive));
            FM.PopBackStack("VincAssistant3bApEsp32", System.Convert.ToInt32(PopBackStackFlags.Inclusive));

            // The new settings fragment replaces FragmentContainer, not relative_layout_main where
            // the steps are placed, and is recorded as "Ajustes" for a later Exit to find.
            AndroidX.Fragment.App.FragmentTransaction FT = FM.BeginTransaction();
            FT.SetCustomAnimations(Resource.Animation.abc_popup_enter, Resource.Animation.abc_popup_exit, Resource.Animation.abc_popup_enter, Resource.Animation.abc_popup_exit);
            FT.Replace(Resource.Id.FragmentContainer, ajustesFragment);
            FT.AddToBackStack("Ajustes");
            FT.Commit();

        }
        /// <summary>
        /// The new step replaces relative_layout_main with slide animations that reverse on Back.
        /// Its entry name "VincAssistant4ApEsp32" is not among the names this fragment's Exit pops.
        /// </summary>
        private void BtnNext_Click(object sender, EventArgs e)
        {
            AndroidX.Fragment.App.Fragment fragment = new VincAssistant4ApEsp32();

            AndroidX.Fragment.App.FragmentTransaction FT = Activity.SupportFragmentManager.BeginTransaction();
            FT.SetCustomAnimations(Resource.Animation.push_left_in, Resource.Animation.push_left_out, Resource.Animation.push_right_in, Resource.Animation.push_right_out);
            FT.Replace(Resource.Id.relative_layout_main, fragment);
            FT.AddToBackStack("VincAssistant4ApEsp32");
            FT.Commit();
        }
        public async Task UpdateNetworkToolbarItems()
        {
            await MainActivity.ConfigureNetworkStatusIconsAsync();
        }

        #endregion

        #region Init

        /// <summary>
        /// MainActivity and Am are set before the views are found, InitWidget fills the views, and
        /// only then are the click handlers attached. A view id missing from the layout leaves a
        /// null field, and the first call on it throws into OnCreateView's catch.
        /// </summary>
        private void Init(View view)
        {
            this.MainActivity = (DrawerActivityPrincipal)Activity;
            Am = new AnimationManager(Activity);
            HelpActive = true;


            LlyInfo = view.FindViewById<LinearLayout>(Resource.Id.lly_info);
            LlyContent = view.FindViewById<LinearLayout>(Resource.Id.lly_content);
            LlyButtons = view.FindViewById<LinearLayout>(Resource.Id.lly_buttons);
            ImgArrow = view.FindViewById<AppCompatImageView>(Resource.Id.img_arrow);
            ImgNumber = view.FindViewById<AppCompatImageView>(Resource.Id.img_number);
            RlTextInfo = view.FindViewById<RelativeLayout>(Resource.Id.rl_text_info);
            TVStepInfo = view.FindViewById<TextView>(Resource.Id.tv_step_info);
            TVInfo = view.FindViewById<TextView>(Resource.Id.tv_info);
            ImgSecuence = view.FindViewById<AppCompatImageView>(Resource.Id.img_secuence);
            BtnNext = view.FindViewById<Button>(Resource.Id.btn_ok);
            BtnExit = view.FindViewById<Button>(Resource.Id.btn_exit);

            InitWidget();

            //Associates the events
            BtnNext.Click += BtnNext_Click;
            BtnExit.Click += BtnExit_Click;
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Fills the step image and texts for step 6 and enables Next without changing its text.
        /// </summary>
        public void InitWidget()
        {
            ImgNumber.SetImageResource(Resource.Drawable.ic_icon_number_6p);
            TVStepInfo.Text = GetString(Resource.String.FRM_ASV2_TXT_INFO_STEP6);
            TVInfo.Text = GetString(Resource.String.FRM_ASV2_TXT_INFO_6P);
            SetButtonActive(BtnNext);
        }
        /// <summary>
        /// Fades in the text container and the sequence image; it is called on every resume.
        /// </summary>
        public void InitAnimationWidget()
        {

            Am.InitAnimationFadeInContainer(RlTextInfo);
            Am.InitAnimationFadeInImg(ImgSecuence);

        }
        /// <summary>
        /// A stringsRef of -1 keeps the existing text, and any other value is loaded with
        /// GetString. For example, SetButtonActive(BtnNext) only makes the button visible, enabled,
        /// opaque and gives it the active background.
        /// </summary>
        public void SetButtonActive(Button button, int stringsRef = -1)
        {
            button.Visibility = ViewStates.Visible;
            button.Enabled = true;
            button.Alpha = (float)1.0;
            button.SetBackgroundResource(Resource.Drawable.rounded_button_02);
            if (stringsRef != -1)
            {
                button.Text = GetString(stringsRef);
            }
        }
        /// <summary>
        /// Only Enabled and the background change, not Visibility or Alpha; text follows the same
        /// -1 rule.
        /// </summary>
        public void SetButtonDisable(Button button, int stringsRef = -1)
        {
            button.Enabled = false;
            button.SetBackgroundResource(Resource.Drawable.rounded_button_02_disabled);
            if (stringsRef != -1)
            {
                button.Text = GetString(stringsRef);
            }


        }
        /// <summary>
        /// Always calls GetString, so stringsRef must name an existing string resource.
        /// </summary>
        public void SetButtonTitle(Button button, int stringsRef)
        {
            button.Text = GetString(stringsRef);
        }

        #endregion

        #region View Resizing
        /// <summary>
        /// Measures only the on-screen part of each view and returns root minus header minus
        /// footer. For example, a 1800 px root with a 600 px header and a 250 px footer leaves 950
        /// px. LlyContent's parent must be a RelativeLayout, or the cast throws.
        /// </summary>
        public int ComputeLayoutHeight()
        {
            //Height of root view
            RelativeLayout rootview = (RelativeLayout)LlyContent.Parent;
            Rect RootviewRect = new Rect();
            rootview.GetLocalVisibleRect(RootviewRect);
            int RootviewH = RootviewRect.Height();

            //Header height
            Rect HeaderRect = new Rect();
            LlyInfo.GetLocalVisibleRect(HeaderRect);
            int HeaderH = HeaderRect.Height();

            //Footer height
            Rect FooterRect = new Rect();
            LlyButtons.GetLocalVisibleRect(FooterRect);
            int FooterH = FooterRect.Height();

            return RootviewH - HeaderH - FooterH;
        }

        #endregion

        #region  BottomToolBar

        /// <summary>
        /// A menuId of 0 skips inflation. Otherwise the menu is added only when the help item is
        /// missing, which keeps the shared toolbar from collecting duplicate items.
        /// </summary>
        private void InitBottomToolBar(int menuId = 0)
        {
            MainActivity = (DrawerActivityPrincipal)Activity;
            if (menuId != 0 && MainActivity.BottomToolbar.Menu.FindItem(Resource.Id.home_news_navigation_help) == null)
            {
                MainActivity.BottomToolbar.InflateMenu(menuId);
            }
        }
        /// <summary>
        /// Has no effect when the menu lacks the help item; otherwise it picks the active or the
        /// plain icon.
        /// </summary>
        private void ToggleBadgeHelpItem(bool helpActive)
        {
            //Set the icon if menu has the item
            if (this.MainActivity.BottomToolbar.Menu.FindItem(Resource.Id.home_news_navigation_help) != null)
            {
                if (helpActive)
                {
                    MainActivity.BottomToolbar.Menu.FindItem(Resource.Id.home_news_navigation_help).SetIcon(Resource.Drawable.ic_icon_help_1_active);
                }
                else
                {
                    MainActivity.BottomToolbar.Menu.FindItem(Resource.Id.home_news_navigation_help).SetIcon(Resource.Drawable.ic_icon_help_1);
                }
            }
        }

        #endregion

        #region  Dispose

        /// <summary>
        /// The three stages are guarded separately, so a failure while unhooking or releasing does
        /// not prevent the later stages or the final garbage collection request.
        /// </summary>
        public void Dispose()
        {


            try
            {
                //unsuscribes  the event handlers
                BtnNext.Click -= BtnNext_Click;
                BtnExit.Click -= BtnExit_Click;
            }
            catch { }

            //Nulls data variables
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
                BtnNext = null;
                BtnExit = null;
            }
            catch { }


            //Dispose the UI components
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
                BtnNext.Dispose();
                BtnExit.Dispose();
            }
            catch { }

            //Free the memory
            System.GC.Collect();
        }

        #endregion
    }
}
