/*
 * Shows the final screen of the Wi-Fi assistant on the 5G path, opened by WifiAssistant1 when its
 * switch is on. OnCreateView inflates the layout and wires the views through init. It then waits
 * until the content container is attached and laid out before sizing that container to the space
 * left between the info block and the button block. Help is not available on this step: the
 * toolbar item only shows a toast, and HelpActive is false, so the help icon appears off. Exit
 * pops every assistant entry and shows a fresh WifisFragmentList.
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
    public class WifiAssistant2End5G : AndroidX.Fragment.App.Fragment, IToolBarListener
    {
        public View rootview;
        public LinearLayout LlyInfo;
        public LinearLayout LlyContent;
        public LinearLayout LlyButtons;
        public AppCompatImageView ImgArrow;
        public AppCompatImageView ImgNumber;
        public RelativeLayout RlTextInfo;
        public TextView TViewStepInfo;
        public TextView TvInfo;
        public Button BtnExit;

        /// <summary>
        /// Read from the "vinculation" argument, or 0 without arguments. Nothing in this fragment
        /// passes it on.
        /// </summary>
        int Vinculation;
        public AnimationManager Am;
        /// <summary>
        /// init sets this to false, so the help icon is shown in its "off" state.
        /// </summary>
        public bool HelpActive;

        public Android.App.Activity activity;
        public DrawerActivityPrincipal MainActivity;

        /// <summary>
        /// Kept for Android's fragment recreation, which calls a public parameterless constructor.
        /// </summary>
        public WifiAssistant2End5G() { }
        public WifiAssistant2End5G(Android.App.Activity activity)
        {
            this.activity = activity;
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            try
            {
                rootview = inflater.Inflate(Resource.Layout.wifi_assistant2_end_5g_layout, container, false);

                Activity.Title = GetString(Resource.String.app_name);

                HasOptionsMenu = true;

                init(rootview);

                // Fire when the content container is ready to inform its content so that we can layout accordingly.
                if (LlyContent.IsAttachedToWindow) // check if content already attached and subscribe if not
                {
                    // A view that is already attached has a live ViewTreeObserver, so the code can
                    // wait directly for the next global layout pass.
                    LlyContent.ViewTreeObserver.GlobalLayout += OnContentContainerLayout;
                }
                else
                {
                    // A view that is not yet attached waits for the attach event, which then
                    // subscribes to the layout pass on the attached observer.
                    LlyContent.ViewAttachedToWindow += OnContentAttachedToWindow;
                }

                if (Arguments != null)
                {
                    Vinculation = Arguments.GetInt("vinculation");
                }
                else
                {
                    Vinculation = 0;
                }

                // InitBottomToolBar assigns MainActivity, which ToggleBadgeHelpItem then uses.
                InitBottomToolBar(Resource.Menu.menu_toolbar_bottom);
                ToggleBadgeHelpItem(HelpActive);

                return rootview;
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.ToString());
                // If inflation threw, rootview may still be null. If a later step failed, the view
                // is returned partly set up.
                return rootview;
            }
        }

        public override void OnResume()
        {
            base.OnResume();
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

                // Removing the group lets whichever fragment follows inflate a fresh menu. A null
                // MainActivity or any other exception is swallowed.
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
                    // On this step the help item only shows a long toast with a string resource
                    // instead of opening the help dialog.
                    Toast.MakeText(Activity, GetString(Resource.String.ayudas_opciones_no_disponibles), ToastLength.Long).Show();
                }
                catch { }
            }
        }
        // wait for the content to be laid out in the flow in order to calculate its height.
        void OnContentContainerLayout(object sender, EventArgs args)
        {
            // The handler detaches itself on its first call, so the height is computed once per
            // subscription. The detach only happens while the observer is still alive.
            if (((ViewTreeObserver)sender).IsAlive)
                ((ViewTreeObserver)sender).GlobalLayout -= OnContentContainerLayout;

            // Setting the height and calling RequestLayout triggers another layout pass. That pass
            // does not re-enter here because the handler has already been removed.
            LlyContent.LayoutParameters.Height = ComputeLayoutHeight();
            LlyContent.RequestLayout();
        }

        // wait for container to be attached to window in order to send
        // a valid WindowToken to any child view that need it.
        void OnContentAttachedToWindow(object sender, View.ViewAttachedToWindowEventArgs args)
        {
            var view = args.AttachedView;
            // This handler removes itself too, so re-attaching the view does not add another
            // layout subscription.
            view.ViewAttachedToWindow -= OnContentAttachedToWindow;

            view.ViewTreeObserver.GlobalLayout += OnContentContainerLayout;
        }
        /// <summary>
        /// Pops the list, step-one and 5G entries inclusively, which clears the whole assistant. It
        /// then pushes a new WifisFragmentList under the "WifisFragmentList" name.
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
            fragmentManager.PopBackStack("WifiAssistant2_5G", Convert.ToInt32(Android.App.PopBackStackFlags.Inclusive));

            FragmentTransaction transaction = fragmentManager.BeginTransaction();
            transaction.SetCustomAnimations(Resource.Animation.slide_in_left, Resource.Animation.slide_out_right, Resource.Animation.slide_in_left, Resource.Animation.slide_out_right);
            transaction.Replace(Resource.Id.frame_content, fragment);
            transaction.AddToBackStack("WifisFragmentList");
            transaction.Commit();
        }

        void init(View view)
        {
            try
            {
                Am = new AnimationManager(Activity);
                // The cast result is thrown away. If the host is not a DrawerActivityPrincipal, it
                // throws, and the catch below logs the error and skips every view lookup and the
                // Exit subscription.
                _ = (DrawerActivityPrincipal)Activity;

                HelpActive = false;

                LlyInfo = view.FindViewById<LinearLayout>(Resource.Id.lly_info);
                LlyContent = view.FindViewById<LinearLayout>(Resource.Id.lly_content);
                LlyButtons = view.FindViewById<LinearLayout>(Resource.Id.lly_buttons);
                ImgArrow = view.FindViewById<AppCompatImageView>(Resource.Id.img_arrow);
                ImgNumber = view.FindViewById<AppCompatImageView>(Resource.Id.img_number);
                RlTextInfo = view.FindViewById<RelativeLayout>(Resource.Id.rl_text_info);
                TViewStepInfo = view.FindViewById<TextView>(Resource.Id.tv_step_info);
                TvInfo = view.FindViewById<TextView>(Resource.Id.tv_info);
                BtnExit = view.FindViewById<Button>(Resource.Id.btn_exit);

                InitWidget();

                BtnExit.Click += BtnExit_Click;
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.ToString());
            }
        }

        /// <summary>
        /// The number image and step text are set outside the try, so a missing view there throws
        /// up to init's catch. Failures in the info text or Exit button setup are only logged here.
        /// </summary>
        public void InitWidget()
        {
            ImgNumber.SetImageResource(Resource.Drawable.ic_number_2_5);
            TViewStepInfo.Text = GetString(Resource.String.wifi_info_step2);
            try
            {
                TvInfo.Text = GetString(Resource.String.wifi_info_success2_5);
                BtnExit.Enabled = true;
                BtnExit.Alpha = 1f;
                BtnExit.SetBackgroundResource(Resource.Drawable.boton);
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.ToString());
            }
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
        /// Returns the frame's visible height minus the visible heights of the info and button
        /// blocks. For example, 1600 − 400 − 200 = 1000 pixels. The result is not clamped, so it
        /// can be zero or negative when those two blocks fill the frame.
        /// </summary>
        public int ComputeLayoutHeight()
        {
            // compute content container available height:
            var frame = (RelativeLayout)LlyContent.Parent;
            // The layout must give LlyContent a RelativeLayout parent, or the cast above throws
            // InvalidCastException. GetLocalVisibleRect reports only the visible part of each view
            // in its own coordinates.
            Android.Graphics.Rect visibleFrame = new();
            frame.GetLocalVisibleRect(visibleFrame);

            int frame_height = visibleFrame.Height();

            // compute info container height
            Android.Graphics.Rect visibleInfo = new();
            LlyInfo.GetLocalVisibleRect(visibleInfo);

            int info_height = visibleInfo.Height();

            // compute buttons container height
            Android.Graphics.Rect visibleButtons = new();
            LlyButtons.GetLocalVisibleRect(visibleButtons);

            int buttons_height = visibleButtons.Height();

            return frame_height - info_height - buttons_height;
        }

        /// <summary>
        /// With menuId 0 the method only assigns MainActivity. The action_help check prevents a
        /// duplicate menu when the toolbar still holds one.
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
        /// Does nothing when the help item has already been removed from the toolbar.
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
        /// Called from OnDestroy. Each block has its own try, so a failure in one still lets the
        /// next run, and the method finishes with a forced garbage collection.
        /// </summary>
        public void Dispose()
        {
            try
            {                
                // Detaching the Exit handler stops the button from referencing this fragment. The
                // layout handlers detach themselves when they fire.
                BtnExit.Click -= BtnExit_Click;
            }
            catch { }

            try
            {
                ImgArrow = null;
                ImgNumber = null;
                RlTextInfo = null;
                TViewStepInfo = null;
                TvInfo = null;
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
                TvInfo.Dispose();
                BtnExit.Dispose();

            }
            catch { }

            GC.Collect();
        }
    }
}
