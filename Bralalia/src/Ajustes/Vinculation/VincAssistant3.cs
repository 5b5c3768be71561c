/*
 * Runs a later step of the device-linking wizard. It shows a step badge, explanatory text and
 * Next/Exit buttons, and sizes the middle content area to fill the space left between the info
 * block and the button row. Sizing waits for the content container's first global layout, hooking
 * that event directly or once the view is attached to a window, and unhooks after one pass. Next
 * pushes VincAssistant4. Exit clears clsVAssistant and the WizardSemaphore flag, removes the help
 * group and unwinds the wizard's back-stack entries to a fresh settings fragment. An ArrayAdapter
 * here lists device records by their Ip.
 */
using Android.App;
using Android.Graphics;
using Android.OS;
using Android.Views;
using Android.Widget;
using System;
using Xamarin.Essentials;
using AndroidX.AppCompat.Widget;
using Bralalia.Principal.Utils;

namespace Bralalia.Ajustes.Vinculation
{
    public class VincAssistant3 : AndroidX.Fragment.App.Fragment, IToolBarListener
    {
        private Activity activity;
        /// <summary>
        /// Assigned in Init, which runs before the toolbar calls in OnCreateView use it.
        /// </summary>
        public DrawerActivityPrincipal MainActivity;

        public View rootview;
        public LinearLayout LlyInfo;
        public LinearLayout LlyContent;
        public LinearLayout LlyButtons;
        public AppCompatImageView ImgArrow;
        public AppCompatImageView ImgNumber;
        public RelativeLayout RlTextInfo;
        public TextView TVStepInfo;
        public TextView TVInfo;
        public Button BtnNext;
        public Button BtnExit;

        public AnimationManager Am;

        public bool HelpActive;
        /// <summary>
        /// Set in OnPause and read in OnResume, so the network icons refresh on the first resume
        /// after creation but not on a resume that follows a pause.
        /// </summary>
        public bool FromBackGround;

        public VincAssistant3() {}
        public VincAssistant3(Activity activity) {this.activity = activity;}

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            try
            {
                rootview = inflater.Inflate(Resource.Layout.VincAssistant3, container, false);
                Activity.Title = GetString(Resource.String.Ajustes_Asistente);
                HasOptionsMenu = true;

                Init(rootview);
                    
                // Global layout is only hooked once the container is in a window; otherwise the
                // attach handler hooks it later.
                if (LlyContent.IsAttachedToWindow) { LlyContent.ViewTreeObserver.GlobalLayout += OnContentContainerLayout; }
                else { LlyContent.ViewAttachedToWindow += OnContentAttachedToWindow; }

                // InitBottomToolBar checks for the help item again itself, so both guards must
                // agree before the menu is inflated.
                if (MainActivity.BottomToolbar.Menu.FindItem(Resource.Id.action_help) == null) { InitBottomToolBar(Resource.Menu.toolbar_bottom); }
                ToggleBadgeHelpItem(HelpActive);

                return rootview;
            }
            catch 
            {
                return base.OnCreateView(inflater, container, savedInstanceState);
            }
        }

        /// <summary>
        /// async void, because the override must return void; base.OnResume and the animations run
        /// before the first await.
        /// </summary>
        public override async void OnResume()
        {
            base.OnResume();
            InitAnimationWidget();
            if (!FromBackGround) { await UpdateNetworkToolbarItems(); }
            // Runs only after any awaited refresh finishes, so the flag stays true until then.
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
                // The flag is cleared here as well as in BtnExit_Click, so leaving the step either
                // way resets it.
                if (Core.Environment.clsEnvironment.WizardSemaphore) { Core.Environment.clsEnvironment.WizardSemaphore = false; }
                Dispose();
            }
            catch { }
        }

        public void ToolbarBottom_MenuItemClick(object sender, AndroidX.AppCompat.Widget.Toolbar.MenuItemClickEventArgs e)
        {
            if(e.Item.ItemId == Resource.Id.action_help)
            {
                try
                {
                    var manager = Activity.SupportFragmentManager;
                    var ft = manager.BeginTransaction();
                    var prev = manager.FindFragmentByTag("dialog");
                    if (prev != null) { ft.Remove(prev); }
                    ft.AddToBackStack(null);

                    var dialogFragment = DialogFragmentHelp.NewInstance(null);
                    // Section picks which help content the dialog shows for this step;
                    // VincAssistant1 passes 3.
                    dialogFragment.Section = 6;
                    dialogFragment.Show(ft, "dialog");

                    MainActivity.BottomToolbar.Menu.FindItem(Resource.Id.action_help).SetIcon(Resource.Drawable.baseline_live_help_white_48);
                }
                catch { }
            }
        }

        /// <summary>
        /// Runs once per hook: it unhooks itself, then sets the content height from the measured
        /// sizes.
        /// </summary>
        private void OnContentContainerLayout(object sender, System.EventArgs args)
        {
            // Stop listening to this event and remove the listener
            if (((ViewTreeObserver)sender).IsAlive) { ((ViewTreeObserver)sender).GlobalLayout -= OnContentContainerLayout; }

            // Update the layout height
            LlyContent.LayoutParameters.Height = ComputeLayoutHeight();
            // Changing LayoutParameters.Height alone does not trigger a new measure pass, so a
            // layout is requested.
            LlyContent.RequestLayout();
        }
        /// <summary>
        /// Removes itself so it fires once, then moves on to waiting for the first global layout of
        /// the attached view.
        /// </summary>
        private void OnContentAttachedToWindow(object sender, View.ViewAttachedToWindowEventArgs args)
        {
            View view = args.AttachedView;
            view.ViewAttachedToWindow -= OnContentAttachedToWindow;

            view.ViewTreeObserver.GlobalLayout += OnContentContainerLayout;
        }

        void BtnExit_Click(object sender, System.EventArgs e)
        {
            if (Core.Environment.clsEnvironment.WizardSemaphore) { Core.Environment.clsEnvironment.WizardSemaphore = false; }
            if (MainActivity.BottomToolbar.Menu.FindItem(Resource.Id.action_help) != null) { MainActivity.BottomToolbar.Menu.RemoveGroup(Resource.Id.GrupoAyudaBottom); }
            // Clears the device choice stored by VincAssistant1 through clsVAssistant.setDevice.
            Core.Communications.Vinculation.clsVAssistant.clear();
            AjustesFragmentPrincipal fragAjustes = new AjustesFragmentPrincipal();
            var manager = Activity.SupportFragmentManager;
            // Each inclusive pop removes the named entry together with every entry added above it.
            manager.PopBackStack("Ajustes", Convert.ToInt32(PopBackStackFlags.Inclusive));
            manager.PopBackStack("VincAssistant1", Convert.ToInt32(PopBackStackFlags.Inclusive));
            manager.PopBackStack("VincAssistant2", Convert.ToInt32(PopBackStackFlags.Inclusive));
            manager.PopBackStack("VincAssistant3", Convert.ToInt32(PopBackStackFlags.Inclusive));
            var transaction = manager.BeginTransaction();
            transaction.SetCustomAnimations(Resource.Animation.Enter_Rihgt_Animation, Resource.Animation.Exit_Left_Animation, Resource.Animation.Enter_Rihgt_Animation, Resource.Animation.Exit_Left_Animation);
            // The settings fragment goes into FragmentContainer, and "Ajustes" is pushed again so
            // a later exit can pop it by name.
            transaction.Replace(Resource.Id.FragmentContainer, fragAjustes);
            transaction.AddToBackStack("Ajustes");
            transaction.Commit();
        }

        void BtnNext_Click(object sender, System.EventArgs e)
        {
            // Pushed as "VincAssistant4", using the same four enter, exit, pop-enter and pop-exit
            // animations as the earlier steps.
            AndroidX.Fragment.App.Fragment fragment = new VincAssistant4();
            var transaction = Activity.SupportFragmentManager.BeginTransaction();
            transaction.SetCustomAnimations(Resource.Animation.Enter_Left_Animation, Resource.Animation.Exit_Right_Animation, Resource.Animation.Enter_Rihgt_Animation, Resource.Animation.Exit_Left_Animation);
            transaction.Replace(Resource.Id.fragment_container, fragment);
            transaction.AddToBackStack("VincAssistant4");
            transaction.Commit();
        }

        public async System.Threading.Tasks.Task UpdateNetworkToolbarItems()
        {
            await MainActivity.ConfigureNetworkStatusIconsAsync();
        }

        private void Init(View view)
        {
            MainActivity = (DrawerActivityPrincipal)Activity;
            Am = new AnimationManager(Activity);
            HelpActive = true;

            LlyInfo = view.FindViewById<LinearLayout>(Resource.Id.ly_Linear_Info);
            LlyContent = view.FindViewById<LinearLayout>(Resource.Id.ly_Content);
            LlyButtons = view.FindViewById<LinearLayout>(Resource.Id.ly_Linear_Buttons);

            ImgArrow = view.FindViewById<AppCompatImageView>(Resource.Id.imgArrow);
            ImgNumber = view.FindViewById<AppCompatImageView>(Resource.Id.imgNumber);
            RlTextInfo = view.FindViewById<RelativeLayout>(Resource.Id.rl_text_info);
            TVStepInfo = view.FindViewById<TextView>(Resource.Id.textviewStepInfo);
            TVInfo = view.FindViewById<TextView>(Resource.Id.TVInfo);
            BtnNext = view.FindViewById<Button>(Resource.Id.buttonNext);
            BtnExit = view.FindViewById<Button>(Resource.Id.ButtonExit3);

            InitWidget();

            // Subscribed once per created view; Dispose unsubscribes both handlers.
            BtnNext.Click += BtnNext_Click;
            BtnExit.Click += BtnExit_Click;
        }

        public void InitWidget()
        {
            ImgNumber.SetImageResource(Resource.Drawable.emoji_step_4_letter_48);
            TVStepInfo.Text = GetString(Resource.String.VincAsistente_Text_3);
            TVInfo.Text = GetString(Resource.String.VincAsistente_Text_5);
            BtnNext.SetBackgroundResource(Resource.Drawable.btn_intouch);
        }

        public void InitAnimationWidget()
        {
            Am.InitAnimationSlideInTop(ImgNumber);
            Am.InitAnimationSlideInTop(ImgArrow);
            Am.InitAnimationFadeInContainer(RlTextInfo);
        }

        /// <summary>
        /// Example: parent visible height 1600, info block 400 and button row 200 give 1600 - 400 -
        /// 200 = 1000 for the content.
        /// </summary>
        public int ComputeLayoutHeight()
        {
            // Requires LlyContent's parent to be a RelativeLayout; any other parent makes this
            // cast throw.
            RelativeLayout parentLayout = (RelativeLayout)LlyContent.Parent;

            Rect Layoutvisible = new Rect();
            // GetLocalVisibleRect reports only the on-screen part in the view's own coordinates,
            // so a clipped view counts with its visible height.
            parentLayout.GetLocalVisibleRect(Layoutvisible);
            int LayoutHeight = Layoutvisible.Height();

            Rect LinearInfoVisible = new Rect();
            LlyInfo.GetLocalVisibleRect(LinearInfoVisible);
            int LinearInfoHeight = LinearInfoVisible.Height();

            Rect LinearbtnVisible = new Rect();
            LlyButtons.GetLocalVisibleRect(LinearbtnVisible);
            int LinearbtnHeight = LinearbtnVisible.Height();

            return LayoutHeight - LinearInfoHeight - LinearbtnHeight;
        }

        #region Help dialog
        private void InitBottomToolBar(int menuId = 0)
        {
            // Reassigns the same activity already set by Init.
            MainActivity = (DrawerActivityPrincipal)Activity;
            if (menuId != 0 && MainActivity.BottomToolbar.Menu.FindItem(Resource.Id.action_help) == null)
            {
                MainActivity.BottomToolbar.InflateMenu(menuId);
            }
        }

        private void ToggleBadgeHelpItem(bool helpActive)
        {
            if (MainActivity.BottomToolbar.Menu.FindItem(Resource.Id.action_help) != null)
            {
                if (helpActive) { MainActivity.BottomToolbar.Menu.FindItem(Resource.Id.action_help).SetIcon(Resource.Drawable.baseline_live_help_white_48_b); }
                else { MainActivity.BottomToolbar.Menu.FindItem(Resource.Id.action_help).SetIcon(Resource.Drawable.baseline_live_help_white_48); }
            }
        }
        #endregion

        /// <summary>
        /// Called from OnDestroy. The handlers are removed first, then view references are dropped,
        /// and each step sits in its own try before the forced collection.
        /// </summary>
        public void Dispose()
        {
            try
            {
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
                BtnNext = null;
                BtnExit = null;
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
                BtnNext.Dispose();
                BtnExit.Dispose();
            }
            catch { }

            GC.Collect();
        }
    }

    /// <summary>
    /// Lists DeviceTable records, one row per item, showing each record's Ip.
    /// </summary>
    class VincAssistant3Esp32ListAdapter : ArrayAdapter<Modelo.Device.DeviceTable>
    {
        public TextView TVDeviceIp;

        public Activity ctx;

        public VincAssistant3Esp32ListAdapter(Activity context, System.Collections.Generic.List<Modelo.Device.DeviceTable> lista_Devices) : base(context, Resource.Layout.ActivitySocketDevices, lista_Devices) { ctx = context; }

        public override View GetView(int position, View view, ViewGroup parent)
        {
            // A recycled row is reused; otherwise the same layout given to the base constructor is
            // inflated.
            if (view == null) { view = ctx.LayoutInflater.Inflate(Resource.Layout.ActivitySocketDevices, parent, false); }

            Modelo.Device.DeviceTable device = GetItem(position);

            InicializarComponentes(view, device, position);

            return view;
        }

        private void InicializarComponentes(View view, Modelo.Device.DeviceTable actual, int position)
        {
            try
            {
                // The field is overwritten for every row bound, so it only refers to the last one.
                TVDeviceIp = view.FindViewById<TextView>(Resource.Id.TVDeviceMac);
                // A null item or missing TextView throws here and is only logged, leaving the
                // row's previous text in place.
                TVDeviceIp.Text = actual.Ip;
            }
            catch (Exception exception) { Console.WriteLine(exception.ToString()); }
        }
    }
}
