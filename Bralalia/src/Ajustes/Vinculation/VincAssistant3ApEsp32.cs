/*
 * Runs the third step of a device-pairing wizard as an AndroidX fragment: it inflates the step
 * layout, fills in the step number, title and info texts, and offers Next and Exit buttons. Once
 * the content container is attached and laid out, its height is set to the space the parent leaves
 * after the header and button rows. Next goes to VincAssistant5ApEsp32 or VincAssistant3bApEsp32
 * depending on OneDevice, which must be set before the view is created because InitWidget reads it
 * to pick the title. Exit and destruction both clear the shared clsEnvironment.WizardSemaphore
 * flag, and Exit also unwinds the wizard's back-stack entries and opens a new
 * AjustesFragmentPrincipal. The host activity must be a DrawerActivityPrincipal, whose bottom
 * toolbar holds the help item this fragment badges.
 */
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Views.Animations;
using Android.Widget;
using AndroidX.AppCompat.Widget;
using AndroidX.Fragment.App;
using Bralalia.Principal.Utils;
using Core.Communications.Vinculation;
using Core.Environment;
using Google.Android.Material.Button;
using Java.Lang;
using Java.Net;
using Java.Util;
using Fragment = AndroidX.Fragment.App.Fragment;


namespace Bralalia.Ajustes.Vinculation
{
    public class VincAssistant3ApEsp32 : Fragment, IToolBarListener
    {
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
        public Button BtnNext, BtnExit;

        public DrawerActivityPrincipal MainActivity = null;
        public AnimationManager Am;
        /// <summary>
        /// Set in OnPause and read then reset in OnResume, so the network status icons are
        /// refreshed only on a fresh resume, not on a return from the background.
        /// </summary>
        public bool FromBackGround = false;
        /// <summary>
        /// Forced to true in Init, so the help icon always starts in its active state on this step.
        /// </summary>
        public bool HelpActive;
        /// <summary>
        /// Set by the caller before the fragment is shown; it picks the step title and the Next
        /// destination, and is passed on to step five.
        /// </summary>
        public bool OneDevice;
        private Activity activity;

        /// <summary>
        /// The parameterless constructor lets the framework recreate the fragment; the Activity
        /// overload only stores its argument in a private field.
        /// </summary>
        public VincAssistant3ApEsp32()
        {
        }
        public VincAssistant3ApEsp32(Activity activity)
        {
            this.activity = activity;
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            try
            {
                // attachToRoot is false because the fragment manager attaches the returned view
                // itself.
                rootview = inflater.Inflate(Resource.Layout.frag_vinculation_assistant3ap_esp32, container, false);
                Activity.Title = GetString(Resource.String.txt_title_frag_vinc_assistant);
                HasOptionsMenu = true;
                Init(rootview);

                // If the container is already attached, the code waits for its next global layout;
                // otherwise it waits for attachment first. Either way ComputeLayoutHeight runs
                // only after real sizes exist.
                if (LlyContent.IsAttachedToWindow)
                {
                    LlyContent.ViewTreeObserver.GlobalLayout += OnContentContainerLayout;
                }
                else LlyContent.ViewAttachedToWindow += OnContentAttachedToWindow;

                // Inflates the help menu into the shared bottom toolbar if it is absent, then
                // shows the active help icon, because Init set HelpActive to true.
                InitBottomToolBar(Resource.Menu.menu_notpadding);
                ToggleBadgeHelpItem(HelpActive);
                return rootview;
            }
            catch (System.Exception)
            {
                // Any failure during setup falls back to the base fragment's default view.
                return base.OnCreateView(inflater, container, savedInstanceState);
            }
        }
        #region Events
        /// <summary>
        /// async void because it overrides a lifecycle callback; FromBackGround is cleared only
        /// after the awaited network icon refresh has finished.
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
        public override void OnDestroy()
        {
            try
            {
                base.OnDestroy();
                #region clearsemaphore
                // Clears the shared wizard flag in clsEnvironment when this step is destroyed.
                if (clsEnvironment.WizardSemaphore)
                {
                    clsEnvironment.WizardSemaphore = false;
                }
                #endregion
                Dispose();
            }
            catch (System.Exception) { }
        }
        /// <summary>
        /// Only the help item reacts to bottom-toolbar clicks. Any fragment tagged "dialog" is
        /// removed in the same transaction before DialogFragmentHelp is shown for section 6, so at
        /// most one help dialog exists. Adding the transaction to the back stack lets Back dismiss
        /// it.
        /// </summary>
        public void ToolbarBottom_MenuItemClick(object sender, AndroidX.AppCompat.Widget.Toolbar.MenuItemClickEventArgs e)
        {
            if (e.Item.ItemId == Resource.Id.menu_help)
            {
                try
                {
                    var ft = Activity.SupportFragmentManager.BeginTransaction();

                    Fragment prev = Activity.SupportFragmentManager.FindFragmentByTag("dialog");
                    if (prev != null)
                    {
                        ft.Remove(prev);
                    }
                    ft.AddToBackStack(null);
                    var newFragment = DialogFragmentHelp.NewInstance(null);
                    newFragment.Section = 6;
                    newFragment.Show(ft, "dialog");

                    // Once help has been opened, the badge switches to the idle icon.
                    MainActivity.BottomToolbar.Menu.FindItem(Resource.Id.menu_help).SetIcon(Resource.Drawable.ic_help_idle);
                }
                catch (System.Exception)
                { }
            }
        }
        /// <summary>
        /// Runs once: it unsubscribes itself at the first global layout, checking IsAlive first
        /// because a ViewTreeObserver that is no longer alive throws when modified. It then gives
        /// the content container the height left by ComputeLayoutHeight and requests a new layout
        /// pass.
        /// </summary>
        private void OnContentContainerLayout(object sender, System.EventArgs args)
        {
            var fact = (Android.Views.ViewTreeObserver)sender;
            if (fact.IsAlive)
            {
                fact.GlobalLayout -= OnContentContainerLayout;
            }
            LlyContent.LayoutParameters.Height = this.ComputeLayoutHeight();
            LlyContent.RequestLayout();
        }
        /// <summary>
        /// Fires when the content container is attached. It detaches itself and hands off to
        /// OnContentContainerLayout, so the height is computed after the attached view has been
        /// measured.
        /// </summary>
        private void OnContentAttachedToWindow(object sender, Android.Views.View.ViewAttachedToWindowEventArgs args)
        {
            var image = args.AttachedView;
            image.ViewAttachedToWindow -= OnContentAttachedToWindow;
            image.ViewTreeObserver.GlobalLayout += OnContentContainerLayout;
        }
        /// <summary>
        /// Abandons the wizard: it clears the shared flag, removes the wizard's toolbar menu group,
        /// resets clsVAssistant and pops each wizard entry by name.
        /// </summary>
        private void BtnExit_Click(object sender, System.EventArgs e)
        {
            #region clearsemaphore
            if (clsEnvironment.WizardSemaphore)
            {
                clsEnvironment.WizardSemaphore = false;
            }
            #endregion
            // The help item serves as the check that the wizard menu was inflated before its group
            // is removed.
            if (MainActivity.BottomToolbar.Menu.FindItem(Resource.Id.menu_help) != null)
            {
                MainActivity.BottomToolbar.Menu.RemoveGroup(Resource.Id.menu_vincassistant);
            }
            clsVAssistant.clear();
            var ajustes = new AjustesFragmentPrincipal();
            var fmanager = Activity.SupportFragmentManager;
            // Flag 1 is POP_BACK_STACK_INCLUSIVE, so each named entry and everything above it are
            // popped; a name not on the stack pops nothing.
            fmanager.PopBackStack("Ajustes", 1);
            fmanager.PopBackStack("VincAssistant1", 1);
            fmanager.PopBackStack("VincAssistant2", 1);
            fmanager.PopBackStack("VincAssistant2ApEsp32", 1);
            fmanager.PopBackStack("VincAssistant3ApEsp32", 1);
            // A fresh settings fragment replaces the container and is re-added under the name
            // "Ajustes", so a later exit can pop it the same way.
            var ft = fmanager.BeginTransaction();
            ft.SetCustomAnimations(Resource.Animation.slide_in_up, Resource.Animation.slide_out, Resource.Animation.slide_in_up, Resource.Animation.slide_out);
            ft.Replace(Resource.Id.FragmentContainer, ajustes);
            ft.AddToBackStack("Ajustes");
            ft.Commit();
        }
        /// <summary>
        /// With OneDevice the flow skips to step five, carrying the flag along with slide
        /// animations; otherwise it continues to VincAssistant3bApEsp32 with no custom animations.
        /// Both are added to the back stack, so Back returns here.
        /// </summary>
        private void BtnNext_Click(object sender, System.EventArgs e)
        {
            if (OneDevice)
            {
                var vinc5 = new VincAssistant5ApEsp32();
                vinc5.OneDevice = OneDevice;
                var ft = Activity.SupportFragmentManager.BeginTransaction();
                ft.SetCustomAnimations(Resource.Animation.slide_in, Resource.Animation.slide_left_out, Resource.Animation.slide_in_up, Resource.Animation.slide_out);
                ft.Replace(Resource.Id.frame_container, vinc5);
                ft.AddToBackStack("VincAssistant5ApEsp32");
                ft.Commit();
                return;
            }
            #region esp32 connect wifis
            var vinc3b = new VincAssistant3bApEsp32();
            var myft = Activity.SupportFragmentManager.BeginTransaction();
            myft.Replace(Resource.Id.frame_container, vinc3b);
            myft.AddToBackStack("VincAssistant3bApEsp32");
            myft.Commit();
            #endregion
        }
        #endregion
        #region override virtual
        public async Task UpdateNetworkToolbarItems()
        {
            await MainActivity.ConfigureNetworkStatusIconsAsync();
        }
        #endregion
        #region Methods
        /// <summary>
        /// Must run before anything touches the widget fields: it casts the host activity, creates
        /// the AnimationManager used by InitAnimationWidget, looks up every view, fills in the
        /// texts and wires up the buttons.
        /// </summary>
        private void Init(View view)
        {
            MainActivity = (DrawerActivityPrincipal)Activity;
            Am = new AnimationManager(Activity);
            HelpActive = true;
            LlyInfo = view.FindViewById<LinearLayout>(Resource.Id.info_container);
            LlyContent = view.FindViewById<LinearLayout>(Resource.Id.content_container);
            LlyButtons = view.FindViewById<LinearLayout>(Resource.Id.buttons_container);
            ImgArrow = view.FindViewById<AppCompatImageView>(Resource.Id.img_arrow_step1);
            ImgNumber = view.FindViewById<AppCompatImageView>(Resource.Id.img_circle_number1);
            RlTextInfo = view.FindViewById<RelativeLayout>(Resource.Id.cont_info_text);
            TVStepInfo = view.FindViewById<TextView>(Resource.Id.text_step_info);
            TVInfo = view.FindViewById<TextView>(Resource.Id.text_info);
            ImgSecuence = view.FindViewById<AppCompatImageView>(Resource.Id.img_secuence);

            BtnNext = view.FindViewById<Button>(Resource.Id.btn_next);
            BtnExit = view.FindViewById<Button>(Resource.Id.btn_exit);

            // InitWidget needs the looked-up views, so it comes after every FindViewById call.
            InitWidget();
            BtnNext.Click += BtnNext_Click;
            BtnExit.Click += BtnExit_Click;
        }
        /// <summary>
        /// Shows the number-three graphic and picks the title string from OneDevice; Next is always
        /// left enabled on this step.
        /// </summary>
        public void InitWidget()
        {
            ImgNumber.SetImageResource(Resource.Drawable.circle_three);
            if (OneDevice)
            {
                TVStepInfo.Text = GetString(Resource.String.txt_vinc_step3_title2_core);
            }
            else
            {
                TVStepInfo.Text = GetString(Resource.String.txt_vinc_step3_title);
            }
            TVInfo.Text = GetString(Resource.String.txt_vinc_step3_info);
            SetButtonActive(BtnNext);
        }
        /// <summary>
        /// Called from OnResume, so the number, arrow, text block and sequence image replay their
        /// entry animations each time the step becomes visible again.
        /// </summary>
        public void InitAnimationWidget()
        {
            Am.InitAnimationSlideInTop(ImgNumber);
            Am.InitAnimationSlideInTop(ImgArrow);
            Am.InitAnimationFadeInContainer(RlTextInfo);
            Am.InitAnimationFadeInImg(ImgSecuence);
        }
        /// <summary>
        /// A stringsRef of -1 keeps the current text; any other value is read as a string resource
        /// id and replaces it. The button is made visible, enabled and fully opaque, with the
        /// green-on background.
        /// </summary>
        public void SetButtonActive(Button button, int stringsRef = -1)
        {
            button.Visibility = ViewStates.Visible;
            button.Enabled = true;
            button.Alpha = 1f;
            button.SetBackgroundResource(Resource.Drawable.btn_green_on);
            if (stringsRef != -1)
            {
                button.Text = GetString(stringsRef);
            }
        }
        /// <summary>
        /// Unlike SetButtonActive, this leaves visibility and alpha unchanged; it only disables the
        /// button and sets the off background.
        /// </summary>
        public void SetButtonDisable(Button button, int stringsRef = -1)
        {
            button.Enabled = false;
            button.SetBackgroundResource(Resource.Drawable.btn_green_off);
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
        /// Subtracts the visible heights of the header and button rows from the parent's visible
        /// height. For example, a parent of 1200, a header of 300 and buttons of 180 give 720 for
        /// the content container. The parent must be a RelativeLayout or the cast throws.
        /// </summary>
        public int ComputeLayoutHeight()
        {
            var rlParent = (Android.Widget.RelativeLayout)LlyContent.Parent;
            Android.Graphics.Rect rect1 = new Android.Graphics.Rect();
            rlParent.GetLocalVisibleRect(rect1);
            var RlParentHeight = rect1.Height();

            Android.Graphics.Rect rect2 = new Android.Graphics.Rect();
            LlyInfo.GetLocalVisibleRect(rect2);
            var RlHeader = rect2.Height();

            Android.Graphics.Rect rect3 = new Android.Graphics.Rect();
            LlyButtons.GetLocalVisibleRect(rect3);
            var RlButtons = rect3.Height();

            return RlParentHeight - RlHeader - RlButtons;
        }
        /// <summary>
        /// A menuId of 0 means no menu. Otherwise the menu is inflated only when the help item is
        /// missing, so moving between wizard steps does not duplicate toolbar items.
        /// </summary>
        private void InitBottomToolBar(int menuId = 0)
        {
            MainActivity = (DrawerActivityPrincipal)Activity;

            if (menuId != 0)
            {
                if (MainActivity.BottomToolbar.Menu.FindItem(Resource.Id.menu_help) == null)
                {
                    MainActivity.BottomToolbar.InflateMenu(menuId);
                }
            }
        }
        /// <summary>
        /// Does nothing if the toolbar has no help item; otherwise it picks the active or idle
        /// icon.
        /// </summary>
        private void ToggleBadgeHelpItem(bool helpActive)
        {
            if (MainActivity.BottomToolbar.Menu.FindItem(Resource.Id.menu_help) != null)
            {
                if (helpActive)
                {
                    MainActivity.BottomToolbar.Menu.FindItem(Resource.Id.menu_help).SetIcon(Resource.Drawable.ic_help_active);
                }
                else
                    MainActivity.BottomToolbar.Menu.FindItem(Resource.Id.menu_help).SetIcon(Resource.Drawable.ic_help_idle);
            }
        }
        #endregion
        /// <summary>
        /// Called from OnDestroy. Each stage sits in its own try block, so a failure in one does
        /// not skip the later ones; the click handlers are detached first so the buttons stop
        /// referencing this fragment.
        /// </summary>
        public void Dispose()
        {
            try
            {
                BtnNext.Click -= BtnNext_Click;
                BtnExit.Click -= BtnExit_Click;
            }
            catch (System.Exception e)
            {
            }
            #region NullArray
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
                ImgSecuence = null;
                BtnNext = null;
                BtnExit = null;
            }
            catch (System.Exception) { }
            #endregion
            #region Dispose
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
                ImgSecuence.Dispose();
                BtnNext.Dispose();
                BtnExit.Dispose();
            }
            catch (System.Exception) { }
            #endregion
            #region GC
            // Requests a full garbage collection once the references have been dropped.
            System.GC.Collect();
            #endregion
        }
    }
}
