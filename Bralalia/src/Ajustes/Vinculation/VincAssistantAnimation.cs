/*
 * Shows the animated intro step of the pairing wizard as an AndroidX fragment: a green step
 * marker, an info title, and a WebView with conditions loaded from the app's bundled assets. As in
 * the other wizard steps, the content container is resized after its first layout to fill the
 * space between the header and the button rows. OnResume replays the entry animations and
 * refreshes the activity's network icons unless the fragment is returning from the background.
 * Only the Exit button is wired up; it pops the wizard's entries and returns to a new settings
 * fragment, and the host activity must be a DrawerActivityPrincipal.
 */
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Views.Animations;
using Android.Widget;
using AndroidX.AppCompat.Widget;
using AndroidX.Fragment.App;
using Bralalia.Principal.Utils;
using Google.Android.Material.Button;
using Fragment = AndroidX.Fragment.App.Fragment;


namespace Bralalia.Ajustes.Vinculation
{
    public class VincAssistantAnimation : Fragment
    {
        public View rootview;
        public LinearLayout LlyInfo;
        public LinearLayout LlyContent;
        public LinearLayout LlyButtons;
        public AppCompatImageView ImgArrow;
        public AppCompatImageView ImgNumber;
        public TextView TVStepInfo;
        public TextView TVInfo;
        public Android.Webkit.WebView TextConditions;
        public Button BtnSetWifi, BtnAddHome, BtnNext, BtnExit;

        public DrawerActivityPrincipal MainActivity = null;
        public DialogManager Dm;
        public Dialog DialogProgressBar, DialogProgressBar2, MyAlertDialog;
        public TextView TViewProgress;
        /// <summary>
        /// Set in OnPause and checked in OnResume, so the network icons are refreshed only on a
        /// fresh resume.
        /// </summary>
        public bool FromBackGround = false;
        private Activity activity;

        /// <summary>
        /// The parameterless constructor lets the framework recreate the fragment; the Activity
        /// overload only stores its argument.
        /// </summary>
        public VincAssistantAnimation()
        {
        }
        public VincAssistantAnimation(Activity activity)
        {
            this.activity = activity;
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            try
            {
                rootview = inflater.Inflate(Resource.Layout.frag_vinculation_assistant0_animation, container, false);
                Activity.Title = GetString(Resource.String.txt_title_frag_vinc_assistant);
                HasOptionsMenu = true;
                Init(rootview);

                // Waits for attachment if needed, then for a global layout, so the height is
                // computed from measured sizes.
                if (LlyContent.IsAttachedToWindow)
                {
                    LlyContent.ViewTreeObserver.GlobalLayout += OnContentContainerLayout;
                }
                else LlyContent.ViewAttachedToWindow += OnContentAttachedToWindow;
                return rootview;
            }
            catch (System.Exception)
            {
                // Any setup failure falls back to the base fragment's default view.
                return base.OnCreateView(inflater, container, savedInstanceState);
            }
        }
        #region Events
        public override async void OnResume()
        {
            base.OnResume();
            InitAnimationWidget();
            if (!FromBackGround)
            {
                await UpdateNetworkToolbarItems();
            }
            FromBackGround = false; ;
        }
        public override void OnPause()
        {
            base.OnPause();
            FromBackGround = true;
        }
        /// <summary>
        /// Unlike step three, destruction here leaves the wizard flag untouched; it only runs
        /// Dispose.
        /// </summary>
        public override void OnDestroy()
        {
            try
            {
                base.OnDestroy();
                Dispose();
            }
            catch (System.Exception) { }
        }
        /// <summary>
        /// Unsubscribes itself after the first layout, if the observer is still alive, so the
        /// container height is set only once.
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
        /// Moves the layout subscription onto the observer of the now attached view and drops the
        /// attach handler.
        /// </summary>
        private void OnContentAttachedToWindow(object sender, Android.Views.View.ViewAttachedToWindowEventArgs args)
        {
            var image = args.AttachedView;
            image.ViewAttachedToWindow -= OnContentAttachedToWindow;
            image.ViewTreeObserver.GlobalLayout += OnContentContainerLayout;
        }
        /// <summary>
        /// Each PopBackStack call uses flag 1, POP_BACK_STACK_INCLUSIVE, so a named entry and
        /// everything above it are removed. The new settings fragment is added under "Ajustes" so
        /// it can be popped the same way later.
        /// </summary>
        private void BtnExit_Click(object sender, System.EventArgs e)
        {
            var ajustes = new AjustesFragmentPrincipal();
            var fmanager = Activity.SupportFragmentManager;
            fmanager.PopBackStack("Ajustes", 1);
            fmanager.PopBackStack("VincAssistant1", 1);
            fmanager.PopBackStack("VincAnimation", 1);
            var ft = fmanager.BeginTransaction();
            ft.SetCustomAnimations(Resource.Animation.slide_in_up, Resource.Animation.slide_out, Resource.Animation.slide_in_up, Resource.Animation.slide_out);
            ft.Replace(Resource.Id.FragmentContainer, ajustes);
            ft.AddToBackStack("Ajustes");
            ft.Commit();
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
        /// Must run before InitWidget and the animations, which use the fields it fills.
        /// </summary>
        private void Init(View view)
        {
            MainActivity = (DrawerActivityPrincipal)Activity;
            LlyInfo = view.FindViewById<LinearLayout>(Resource.Id.info_container);
            LlyContent = view.FindViewById<LinearLayout>(Resource.Id.content_container);
            LlyButtons = view.FindViewById<LinearLayout>(Resource.Id.buttons_container);
            ImgArrow = view.FindViewById<AppCompatImageView>(Resource.Id.img_arrow_step1);
            ImgNumber = view.FindViewById<AppCompatImageView>(Resource.Id.img_circle_number1);
            TVStepInfo = view.FindViewById<TextView>(Resource.Id.text_step_info);
            TVInfo = view.FindViewById<TextView>(Resource.Id.text_info);
            TextConditions = view.FindViewById<Android.Webkit.WebView>(Resource.Id.text_conditions);
            // Loads the bundled conditions.html page with JavaScript enabled; the plain
            // WebViewClient keeps any link navigation inside the WebView rather than handing it to
            // another app.
            TextConditions.LoadUrl("file:///android_asset/conditions.html");
            TextConditions.Settings.JavaScriptEnabled = true;
            TextConditions.SetWebViewClient(new Android.Webkit.WebViewClient());
            BtnExit = view.FindViewById<Button>(Resource.Id.btn_exit);

            InitWidget();
            BtnExit.Click += BtnExit_Click;
        }
        public void InitWidget()
        {
            // Uses the green circle marker rather than a step number.
            ImgNumber.SetImageResource(Resource.Drawable.circle_green);
            TVStepInfo.Text = GetString(Resource.String.txt_vinc_step_animate_info);
        }
        /// <summary>
        /// Replayed on every OnResume.
        /// </summary>
        public void InitAnimationWidget()
        {
            InitAnimationSlideInTop(ImgNumber);
            InitAnimationSlideInTop(ImgArrow);
            InitAnimationFadeIn(TVStepInfo);
        }
        /// <summary>
        /// Gives the content container the parent's visible height minus the header and button
        /// rows; for example, 1000 minus 250 minus 150 gives 600.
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
        /// Reset rewinds the freshly loaded animation and ClearAnimation stops any animation still
        /// running on the view, so each replay starts from the beginning.
        /// </summary>
        private void InitAnimationSlideInTop(AppCompatImageView img)
        {
            Animation animation = AnimationUtils.LoadAnimation(Activity, Resource.Animation.slide_in_top);

            animation.Reset();
            img.ClearAnimation();
            img.StartAnimation(animation);
        }
        /// <summary>
        /// Loads the same slide_in_top resource as InitAnimationSlideInTop.
        /// </summary>
        private void InitAnimationRotate(AppCompatImageView img)
        {
            Animation animation = AnimationUtils.LoadAnimation(Activity, Resource.Animation.slide_in_top);

            animation.Reset();
            img.ClearAnimation();
            img.StartAnimation(animation);
        }
        private void InitAnimationFadeIn(TextView tv)
        {
            Animation animation = AnimationUtils.LoadAnimation(Activity, Resource.Animation.fade_in);

            animation.Reset();
            // Overrides the resource's duration with 3000 ms, so the title fades in over three
            // seconds.
            animation.Duration = 3000;
            tv.ClearAnimation();
            tv.StartAnimation(animation);
        }
        #endregion
        /// <summary>
        /// Detaches the Exit handler, then drops the widget references; each stage is wrapped so
        /// that one failure does not stop the rest.
        /// </summary>
        public void Dispose()
        {
            try
            {
                BtnExit.Click -= BtnExit_Click;
            }
            catch (System.Exception e)
            {
            }
            #region NullArray

            try
            {
                ImgArrow = null;
                ImgNumber = null;
                BtnSetWifi = null;
                BtnNext = null;
                BtnExit = null;
                TVStepInfo = null;
                TVInfo = null;
            }
            catch (System.Exception) { }
            #endregion
            #region Dispose
            try
            {
                ImgArrow.Dispose();
                ImgNumber.Dispose();
                BtnSetWifi.Dispose();
                BtnNext.Dispose();
                BtnExit.Dispose();
                TVStepInfo.Dispose();
                TVInfo.Dispose();
            }
            catch (System.Exception) { }
            #endregion
            #region GC
            // Requests a full garbage collection after the references are cleared.
            System.GC.Collect();
            #endregion
        }
    }
}
