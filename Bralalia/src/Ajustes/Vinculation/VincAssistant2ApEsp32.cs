/*
 * Shows one step of a multi-screen assistant flow as a fragment. OnCreateView inflates the layout
 * and runs Init, which fills the step image and texts and hooks Next and Exit; it then fixes the
 * content height once the view is laid out and prepares the host's shared bottom toolbar. Next
 * pushes VincAssistant3ApEsp32 and passes the switch state as OneDevice. Exit clears shared
 * assistant state, pops the assistant's back stack entries and shows AjustesFragmentPrincipal.
 * Every handler reads view fields that only Init assigns, so Init must run before anything else.
 */
using System;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using AndroidX.AppCompat.App;
using AndroidX.AppCompat.Widget;
using AndroidX.Fragment.App;
using Bralalia.Principal.Utils;
using Java.Lang;
using Android.Graphics.Drawables;
using Android.Annotation;
using System.Collections.Generic;

namespace Bralalia.Ajustes.Vinculation
{
    /// <summary>
    /// Esta clase crea un objeto de tipo Fragmento de texto plano perteneciente al asistente de emparejamiento 2 para
    /// ESP32AP desde la interfaz del usuario.
    /// </summary>
    public class VincAssistant2ApEsp32 : AndroidX.Fragment.App.Fragment, IToolBarListener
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
        public SwitchCompat SwitchControl;
        public Button BtnNext;
        public Button BtnExit;
        /// <summary>
        /// Assigned by an explicit cast of Activity in Init and again in InitBottomToolBar. A host
        /// of any other type makes the cast throw, and OnCreateView then falls into its catch.
        /// </summary>
        public DrawerActivityPrincipal MainActivity;
        public AnimationManager Am;

        /// <summary>
        /// Set by OnPause and cleared at the end of OnResume; while it is true, OnResume skips the
        /// network icon refresh.
        /// </summary>
        public bool FromBackGround;
        /// <summary>
        /// Set to true in Init, so ToggleBadgeHelpItem shows the active help icon each time the
        /// view is created.
        /// </summary>
        public bool HelpActive;

        #endregion

        #region Constructor
        private Android.App.Activity activity;
        public VincAssistant2ApEsp32()
        {
        }
        public VincAssistant2ApEsp32(Android.App.Activity activity)
        {
            this.activity = activity;
        }
        #endregion

        #region Override Methods

        /// <summary>
        /// Steps run in a fixed order: inflate, set the title, run Init, arrange the one-time
        /// height fix, then the toolbar. The height fix needs a laid-out view, so an attached
        /// container gets the global layout listener directly; otherwise OnContentAttachedToWindow
        /// waits for attachment first.
        /// </summary>
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            try {

                rootview = inflater.Inflate(Resource.Layout.frm_vincassistant2_apesp32, container, false);
                Activity.Title = GetString(Resource.String.FRM_AJUSTES_V1_TITLE);
                HasOptionsMenu = true;
                // Must come before the LlyContent checks below, because LlyContent is only
                // assigned inside Init.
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
                // Runs after InitBottomToolBar so the help item already exists when its icon is
                // chosen.
                ToggleBadgeHelpItem(HelpActive);

                return rootview;
            }
            catch {
                // If creating the view fails, whatever view was inflated so far is returned.
                return rootview;
            }
        }

        /// <summary>
        /// OnPause always runs before any later OnResume and sets FromBackGround. So only a resume
        /// that did not follow a pause, in practice the first one after creation, awaits the icon
        /// refresh. The flag is then cleared.
        /// </summary>
        public override async void OnResume()
        {
            base.OnResume();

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
        /// Clears the shared WizardSemaphore and unhooks the buttons through Dispose. Any exception
        /// in these steps, base.OnDestroy included, is swallowed.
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
        /// Reacts only to the help item. The transaction first removes any fragment tagged
        /// "dialog", so repeated taps leave a single help dialog, and it is added to the back stack
        /// so Back dismisses the dialog. Section is 5 for this step. Afterwards the icon returns to
        /// its plain form, undoing the active icon that ToggleBadgeHelpItem set.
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

                    //Analize the option selected
                    dialogFragment.Section = 5;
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
        /// Runs once because it removes itself from the observer that raised it; IsAlive is checked
        /// first because a dead ViewTreeObserver throws when used. RequestLayout makes the new
        /// height take effect in the next layout pass.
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
        /// Fires on the first attach only, since it unhooks itself, and then hands over to
        /// OnContentContainerLayout.
        /// </summary>
        private void OnContentAttachedToWindow(object sender, View.ViewAttachedToWindowEventArgs args)
        {
            View Sender = args.AttachedView;
            Sender.ViewAttachedToWindow -= OnContentAttachedToWindow;
            Sender.ViewTreeObserver.GlobalLayout += OnContentContainerLayout;
        }

        /// <summary>
        /// Resets the shared flag and clsVAssistant and removes the menu_main group, checking for
        /// the help item first to see whether the menu was inflated. It then unwinds the assistant
        /// and shows a fresh settings fragment.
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

            // Inclusive pops the named entry together with every entry above it; the enum is
            // converted to the int flags argument. The pops are queued, so they are processed
            // before the transaction committed below.
            FM.PopBackStack("Ajustes", System.Convert.ToInt32(PopBackStackFlags.Inclusive));
            FM.PopBackStack("VincAssistant1", System.Convert.ToInt32(PopBackStackFlags.Inclusive));
            FM.PopBackStack("VincAssistant2", System.Convert.ToInt32(PopBackStackFlags.Inclusive));
            FM.PopBackStack("VincAssistant2ApEsp32", System.Convert.ToInt32(PopBackStackFlags.Inclusive));

            // The four animations cover enter, exit, pop enter and pop exit. The entry is recorded
            // under "Ajustes", the name the first pop above looks for.
            AndroidX.Fragment.App.FragmentTransaction FT = FM.BeginTransaction();
            FT.SetCustomAnimations(Resource.Animation.abc_popup_enter, Resource.Animation.abc_popup_exit, Resource.Animation.abc_popup_enter, Resource.Animation.abc_popup_exit);
            FT.Replace(Resource.Id.FragmentContainer, ajustesFragment);
            FT.AddToBackStack("Ajustes");
            FT.Commit();

        }
        /// <summary>
        /// OneDevice is set to true only when the switch is checked; otherwise it keeps its default
        /// value. The entry is recorded as "VincAssistant3ApEsp32", a name that a later step's Exit
        /// pops.
        /// </summary>
        private void BtnNext_Click(object sender, EventArgs e)
        {

            VincAssistant3ApEsp32 fragment = new VincAssistant3ApEsp32();
            if (SwitchControl.Checked) {
                fragment.OneDevice = true;
            }

            AndroidX.Fragment.App.FragmentTransaction fragmentTransaction = Activity.SupportFragmentManager.BeginTransaction();
            fragmentTransaction.SetCustomAnimations(Resource.Animation.push_left_in, Resource.Animation.push_left_out, Resource.Animation.push_right_in, Resource.Animation.push_right_out);
            fragmentTransaction.Replace(Resource.Id.relative_layout_main, fragment);
            fragmentTransaction.AddToBackStack("VincAssistant3ApEsp32");
            fragmentTransaction.Commit();
        }
        /// <summary>
        /// Depends on MainActivity, which Init assigns.
        /// </summary>
        public async Task UpdateNetworkToolbarItems()
        {
            await MainActivity.ConfigureNetworkStatusIconsAsync();
        }

      #endregion

        #region Init

        /// <summary>
        /// MainActivity and Am are set first, then the views are looked up, InitWidget fills them,
        /// and only after that are the clicks hooked up. FindViewById returns null for an id
        /// missing from the layout, and the later calls on that null throw into OnCreateView's
        /// catch.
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
            SwitchControl = view.FindViewById<SwitchCompat>(Resource.Id.switch_control);
            BtnNext = view.FindViewById<Button>(Resource.Id.btn_ok);
            BtnExit = view.FindViewById<Button>(Resource.Id.btn_exit);

            InitWidget();

            //Associates the events
            BtnNext.Click += BtnNext_Click;
            BtnExit.Click += BtnExit_Click;
        }

        #endregion

        #region Public Methods

        public void InitWidget()
        {
            ImgNumber.SetImageResource(Resource.Drawable.ic_icon_number_3p);
            TVStepInfo.Text = GetString(Resource.String.FRM_ASV2_TXT_INFO_STEP3);
            TVInfo.Text = GetString(Resource.String.FRM_ASV2_TXT_INFO_3P);
            SetButtonActive(BtnNext);
        }
        public void InitAnimationWidget()
        {

            Am.InitAnimationSlideInTop(ImgNumber);
            Am.InitAnimationSlideInTop(ImgArrow);
            Am.InitAnimationFadeInContainer(RlTextInfo);
        }
        /// <summary>
        /// A stringsRef of -1, the default, keeps the button's current text; any other value is
        /// read as a string resource id. For example, InitWidget's SetButtonActive(BtnNext) changes
        /// only the button's state and appearance.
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
        /// Leaves Visibility and Alpha as they are, so the button stays visible with only its
        /// background changed. It follows the same -1 rule as SetButtonActive.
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
        /// Has no -1 guard, so stringsRef must be a real string id.
        /// </summary>
        public void SetButtonTitle(Button button, int stringsRef)
        {
            button.Text = GetString(stringsRef);
        }


        #endregion
        #region View Resizing
        /// <summary>
        /// The height comes from the visible parts of the views: root height minus header (LlyInfo)
        /// minus footer (LlyButtons). For example, 1600 − 500 − 200 gives 900 px. The cast requires
        /// that LlyContent sit directly inside a RelativeLayout.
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
        /// Inflates the menu only when menuId is non-zero and the help item is absent, so returning
        /// to this step does not add the menu twice.
        /// </summary>
        private void InitBottomToolBar(int menuId = 0)
        {
            MainActivity = (DrawerActivityPrincipal)Activity;
            if (menuId != 0 && MainActivity.BottomToolbar.Menu.FindItem(Resource.Id.home_news_navigation_help) == null)
            {
                MainActivity.BottomToolbar.InflateMenu(menuId);
            }
        }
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
        /// Each stage sits in its own try block, so a null field does not stop the stages after it,
        /// for example when OnCreateView failed before Init found the buttons.
        /// </summary>
        public  void Dispose() {


            try {
                //unsuscribes  the event handlers
                BtnNext.Click -= BtnNext_Click;
                BtnExit.Click -= BtnExit_Click;
            }
            catch {}

            //Nulls data variables
            try {
                LlyInfo = null;
                LlyContent = null;
                LlyButtons = null;
                ImgArrow = null;
                ImgNumber = null;
                RlTextInfo = null;
                TVStepInfo = null;
                TVInfo = null;
                SwitchControl = null;
                BtnNext = null;
                BtnExit = null;
            }
            catch { }


            //Dispose the UI components
            try {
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
                SwitchControl.Dispose();
            }
            catch { }

            //Free the memory
            System.GC.Collect();
        }

        #endregion
    }
}
