/*
 * Runs the last screen of a device-linking assistant. It shows how many windows have been
 * registered against the number of devices expected, and on confirmation links each collected id
 * over Wi-Fi and returns to the main windows screen. OnCreateView inflates the layout, reads the
 * expected count and sets up a one-shot layout pass that sizes the content area. OnResume animates
 * the widgets and, after a delay, reads the registered count from the "NewWindow" shared
 * preferences. The end button runs linking in the background, resets the stored counters and
 * rewinds the back stack. Environment.WizardSemaphore is shared state that is cleared both on
 * finishing and on destroy.
 */
using System;
using System.Collections.Generic;

using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using Bralalia.Linkers.Ajustes;
using Bralalia.Principal.Utils;
using Core.Communications.Vinculation;
using Xamarin.Essentials;
using Environment = Core.Environment.clsEnvironment;
using AndroidX.AppCompat.Widget;
using Android.Graphics;
using System.Threading.Tasks;
using Core.Union.LinkControl;
using System.Threading;

namespace Bralalia.Ajustes.Vinculation
{
    /// <summary>
    /// Also acts as the IToolBarListener for the bottom toolbar, reacting only to its help item.
    /// </summary>
    public class VincAssistant4Esp32 : AndroidX.Fragment.App.Fragment, IToolBarListener
    {
        #region UI widgets
        public LinearLayout LlyInfo;
        public LinearLayout LlyContent;
        public LinearLayout LlyButtons;
        public AppCompatImageView ImgArrow;
        public AppCompatImageView ImgNumber;
        public RelativeLayout RlTextInfo;
        public TextView TVStepInfo;
        public TextView TVInfo;
        public AppCompatImageView ImgSecuence;
        public Button BtnEnd;

        
        /// <summary>
        /// Root view produced by OnCreateView; it is returned even from the failure path, where it
        /// is still null if inflation itself failed.
        /// </summary>
        private View rootview;
        #endregion

        #region Vars

        public DrawerActivityPrincipal MainActivity;
        public AnimationManager Am;
        public DialogManager Dm;
        public Android.App.Dialog DialogProgressBar;
        public Android.App.Dialog ProgressRingBar;
        /// <summary>
        /// Chooses the help icon in ToggleBadgeHelpItem; init always sets it false, so the disabled
        /// icon is what gets shown.
        /// </summary>
        public bool HelpActive;
        /// <summary>
        /// Expected device count passed in as the "device_count" argument; stays 0 when no
        /// arguments were supplied, and is shown beside the registered count.
        /// </summary>
        public int DeviceCount;

        public List<LinkItem> ListLinkItems;


        #endregion
        public VincAssistant4Esp32()
        {

        }
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {

            //Se obtiene la view de vincAssistant4Esp32_activity y se carga en el contenedor
            try
            {
                rootview = inflater.Inflate(Resource.Layout.vincAssistant4Esp32_activity, container, false);
                Activity.Title = GetString(Resource.String.ajustes_2t2_title);

                //Se recibe el parámetro enviado desde el fragment anterior (número de dispositivos)
                if (Arguments != null)
                {
                    DeviceCount = Arguments.GetInt("device_count");
                }
                HasOptionsMenu = true; // run OnCreateOptionsMenu from fragment
                // init must run before the layout hooks below, because they dereference
                // LlyContent, which is found there.
                init(rootview);

                // If the container is already attached, the next global layout can be observed
                // directly; otherwise observation waits for attachment so that the measured
                // heights are real.
                if (LlyContent.IsAttachedToWindow)
                {
                    LlyContent.ViewTreeObserver.GlobalLayout += this.OnContentContainerLayout;
                }
                else
                {
                    LlyContent.ViewAttachedToWindow += this.OnContentAttachedToWindow;
                }
                // The menu is inflated before the icon toggle, which acts only when the help item
                // exists.
                InitBottomToolBar(Resource.Menu.bottombar);
                ToggleBadgeHelpItem(HelpActive);

                return rootview;
            }
            catch (Exception e)
            {
                // On failure the error is logged and whatever view was inflated is returned.
                System.Console.WriteLine(e.ToString());
                return rootview;
            }
        }
        public override async void OnResume()
        {
            base.OnResume();
            // Animations are replayed on every resume, not only the first.
            InitAnimationWidget();
            // SetActiveDevices waits six seconds on a worker thread, so the registered count
            // appears only after that delay, while the progress ring is shown.
            await SetActiveDevices();

        }

        public override void OnPause()
        {
            base.OnPause();
        }
        public override void OnDestroy()
        {
            base.OnDestroy();
            // The shared flag is cleared here as well as in BtnEnd_Click, so it is reset however
            // the assistant is left.
            if (Environment.WizardSemaphore)
            {
                Environment.WizardSemaphore = false;
            }
            // Drops the keep-screen-on request so the display can sleep once the assistant is
            // gone.
            DeviceDisplay.KeepScreenOn = false;
        }
        public void ToolbarBottom_MenuItemClick(Object sender, AndroidX.AppCompat.Widget.Toolbar.MenuItemClickEventArgs e)
        {
            // Only the help item reacts; any other item of the shared bottom toolbar is ignored
            // here.
            if (e.Item.ItemId == Resource.Id.menu_help_bottombar)
            {
                try
                {
                    Toast.MakeText(Activity, GetString(Resource.String.vinc_assitant_message_parial_help), ToastLength.Long).Show();
                }
                catch (Exception ex)
                {

                }
            }
        }

        private void OnContentContainerLayout(object sender, EventArgs args)
        {
            var observer = (ViewTreeObserver)sender;
            // A ViewTreeObserver that is no longer alive throws when used, so the unsubscribe is
            // guarded; the handler is meant to fire only once.
            if (observer.IsAlive)
            {
                observer.GlobalLayout -= this.OnContentContainerLayout;
            }
            // Applies the height computed from the current visible sizes, then requests a new
            // layout pass so that it takes effect.
            LlyContent.LayoutParameters.Height = ComputeLayoutHeight();
            LlyContent.RequestLayout();
        }
        private void OnContentAttachedToWindow(object sender, View.ViewAttachedToWindowEventArgs args)
        {
            var view = args.AttachedView;
            // Unsubscribing first makes the attach hook one-shot; the sizing waits for the
            // following global layout, when the child sizes are known.
            view.ViewAttachedToWindow -= this.OnContentAttachedToWindow;
            view.ViewTreeObserver.GlobalLayout += this.OnContentContainerLayout;
        }
        private async void BtnEnd_Click(object sender, EventArgs e)
        {
            try
            {
                // The progress dialog stays up through the fixed five-second wait and the linking
                // task, and is hidden just before the new fragment is committed, or in the catch.
                Dm.SetDialogProgressBar(true, DialogProgressBar);
                if (Environment.WizardSemaphore)
                {
                    Environment.WizardSemaphore = false;
                }

                if (MainActivity.BottomToolbar.Menu.FindItem(Resource.Id.menu_help_bottombar) != null)
                {
                    // Removes the help group so the help item does not carry over to the next
                    // screen; InitBottomToolBar inflates it again only when it is missing.
                    MainActivity.BottomToolbar.Menu.RemoveGroup(Resource.Id.bottombar_group_help);
                }
                await Task.Delay(5000);

                // Linking runs on a worker thread, and clsVAssistant.clear() is called only after
                // every id has been passed to LinkerDeviceWifi.add.
                await Task.Run(() =>
                {
                    List<string> itemsToLink = clsVAssistant.GetVinculatedIds();
                    if (clsVAssistant.GetVinculatedIds().Count > 0)
                    {
                        foreach (string item in itemsToLink)
                        {
                            //INSTANCIA LINKAJE DISPOSITIVOS
                            LinkerDeviceWifi.add(clsVAssistant.GetWifi(), item);
                            System.Console.WriteLine("LA ID WINDOW ES: {0}", item);
                        }
                    }
                    clsVAssistant.clear();
                });

                // The counters are removed, so later reads that supply a default, such as
                // GetInt("RegWinNum", 0) in SetActiveDevices, get 0.
                var prefWindow = global::Android.App.Application.Context.GetSharedPreferences("NewWindow", FileCreationMode.Private);
                var prefWindowEditor = prefWindow.Edit();
                prefWindowEditor.Remove("RegWinNumGlobal");
                prefWindowEditor.Apply();
                prefWindowEditor.PutInt("RegWinNumGlobal", 0);
                prefWindowEditor.Remove("RegWinNum");
                prefWindowEditor.Apply();
                prefWindowEditor.PutInt("RegWinNum", 0);

                AndroidX.Fragment.App.Fragment newFragment = new Ventanas.VentanasFragmentPrincipal();
                AndroidX.Fragment.App.FragmentManager fragmentManager = Activity.SupportFragmentManager;
                //CONFORME SE RETORNA CIERRA 
                fragmentManager.PopBackStack("Ajustes", System.Convert.ToInt32(Android.App.PopBackStackFlags.Inclusive));
                fragmentManager.PopBackStack("VincAssistant1", System.Convert.ToInt32(Android.App.PopBackStackFlags.Inclusive));
                fragmentManager.PopBackStack("VincAssistant2", System.Convert.ToInt32(Android.App.PopBackStackFlags.Inclusive));
                fragmentManager.PopBackStack("VincAssistant3Esp32", System.Convert.ToInt32(Android.App.PopBackStackFlags.Inclusive));
                fragmentManager.PopBackStack("VincAssistant4Esp32", System.Convert.ToInt32(Android.App.PopBackStackFlags.Inclusive));
                // Each inclusive pop removes the named entry and every entry above it; "Main" is
                // popped too, because a fresh "Main" entry is added below.
                fragmentManager.PopBackStack("Main", System.Convert.ToInt32(Android.App.PopBackStackFlags.Inclusive));
                AndroidX.Fragment.App.FragmentTransaction fragmentTransaction = fragmentManager.BeginTransaction();
                Dm.SetDialogProgressBar(false, DialogProgressBar);
                fragmentTransaction.SetCustomAnimations(Resource.Animation.animation_slide_fade_in, Resource.Animation.animation_slide_fade_out, Resource.Animation.animation_slide_fade_in, Resource.Animation.animation_slide_fade_out);
                // The windows fragment replaces the container content and is recorded under
                // "Main", so later pops by that name find it.
                fragmentTransaction.Replace(Resource.Id.FragmentContainer, newFragment);
                fragmentTransaction.AddToBackStack("Main");
                fragmentTransaction.Commit();



            }
            catch (Exception ex)
            {
                System.Console.WriteLine(ex.ToString());
                // Hides the progress dialog on failure so the screen is not left blocked.
                Dm.SetDialogProgressBar(false, DialogProgressBar);
            }

        }
        private void init(View view)
        {

            // The host must be a DrawerActivityPrincipal, since the bottom toolbar is reached
            // through it later.
            MainActivity = (DrawerActivityPrincipal)Activity;
            Am = new AnimationManager(Activity);
            HelpActive = false;
            LlyInfo = view.FindViewById<LinearLayout>(Resource.Id.vinc_assistant4_lly_info);
            LlyContent = view.FindViewById<LinearLayout>(Resource.Id.vinc_assistant4_lly_content);
            LlyButtons = view.FindViewById<LinearLayout>(Resource.Id.vinc_assistant4_lly_buttons);
            ImgArrow = view.FindViewById<AppCompatImageView>(Resource.Id.vinc_assistant4_img_arrow);
            ImgNumber = view.FindViewById<AppCompatImageView>(Resource.Id.vinc_assistant4_img_number);
            RlTextInfo = view.FindViewById<RelativeLayout>(Resource.Id.vinc_assistant4_container_text_info);
            TVStepInfo = view.FindViewById<TextView>(Resource.Id.vinc_assistant4_tv_step_inf);
            TVInfo = view.FindViewById<TextView>(Resource.Id.vinc_assistant4_tv_info);
            ImgSecuence = view.FindViewById<AppCompatImageView>(Resource.Id.vinc_assistant4_img_Secuence);
            BtnEnd = view.FindViewById<Button>(Resource.Id.vinc_assitant4_btn_end);

            // InitWidget creates Dm and both dialogs, which BtnEnd_Click and SetActiveDevices rely
            // on; it runs before the click handler is attached.
            InitWidget();
            BtnEnd.Click += BtnEnd_Click;
        }
        public void InitWidget()
        {
            ImgNumber.SetImageResource(Resource.Drawable.ic_number_3);

            TVStepInfo.Text = GetString(Resource.String.vinc_assistant4_message_1);
            TVInfo.Text = GetString(Resource.String.vinc_assistant4_message_2);
            // Each time the widgets are set up, the end button is re-enabled at full opacity with
            // the blue background.
            BtnEnd.Enabled = true;
            BtnEnd.SetBackgroundResource(Resource.Drawable.shape_round_blue);
            BtnEnd.Alpha = 1;
            Dm = new DialogManager(Activity);

            // Two dialogs are built: a text progress bar used while finishing, and a ring used
            // while the registered count is read.
            DialogProgressBar = Dm.CreateCustomDialogProgressBar(
                                Resource.Layout.item_dialog_progress_text_bar,
                                Resource.Id.tv_progres_text,
                                GetString(Resource.String.vinc_assitant_progress_connect_wifi),
                                false);
            ProgressRingBar = Dm.CreateDialogProgressBar(Resource.Layout.item_dialog_progress_ring_bar, false);
        }
        private void InitAnimationWidget()
        {
            // Animation failures are logged and swallowed, so one failing widget does not break
            // resuming.
            try
            {
                Am.InitAnimationSlideInTop(ImgNumber);
                Am.InitAnimationSlideInTop(ImgArrow);
                Am.InitAnimationFadeInContainer(RlTextInfo);
                Am.InitAnimationPopUp(ImgSecuence);
            }
            catch (Exception e) { System.Console.WriteLine(e.ToString()); }
        }
        /*Se calcula el tamaño del liner contenedor, para que se realice el deslizamiento cant{inuo al momento de mostar 
         los dispositivos encotrados*/
        public int ComputeLayoutHeight()
        {
            // The content container's parent must be a RelativeLayout, or the cast throws.
            var parent = (RelativeLayout)LlyContent.Parent;
            var parentVisibleFrame = new Rect();
            parent.GetLocalVisibleRect(parentVisibleFrame);
            var parentVisibleHeight = parentVisibleFrame.Height();

            var visibleBottomTop = new Rect();
            LlyInfo.GetLocalVisibleRect(visibleBottomTop);
            var visibleBottomHeight = visibleBottomTop.Height();

            var visibleEndBottom = new Rect();
            LlyButtons.GetLocalVisibleRect(visibleEndBottom);
            var visibleEndBottomHeight = visibleEndBottom.Height();

            // Example: parent visible height 1600 px, info 300 px and buttons 200 px give 1100 px
            // for the content area between them.
            return parentVisibleHeight - visibleBottomHeight - visibleEndBottomHeight;
        }

        ///SE MUESTRA EL NÚMERO DE VENTANAS REGISTRADAS
        public async Task SetActiveDevices()
        {
            // The ring is shown before the worker starts and hidden after it ends; the task
            // catches its own exceptions, so the hide also runs after a failed read.
            Dm.SetDialogProgressBar(true, ProgressRingBar);
            await Task.Run(() =>
            {
                try
                {
                    Thread.Sleep(6000);
                    var prefWindow = global::Android.App.Application.Context.GetSharedPreferences("NewWindow", FileCreationMode.Private);
                    var prefWindowEditor = prefWindow.Edit();
                    var RegWinNum = prefWindow.GetInt("RegWinNum", 0);
                    // TextView changes must happen on the UI thread, so the worker posts the
                    // update there.
                    Activity.RunOnUiThread(() =>
                    {
                        // Example: RegWinNum 3 and DeviceCount 4 give "<finish> 3 <finish2> 4
                        // <finish3>" followed by a newline.
                        TVInfo.Text = GetString(Resource.String.vinc_assistant4_message_finish) + " " +
                            RegWinNum.ToString() + " " +
                            GetString(Resource.String.vinc_assistant4_message_finish2) + " " +
                            DeviceCount.ToString() + " " +
                            GetString(Resource.String.vinc_assistant4_message_finish3) + "\n"
                            ;
                    });
                }
                catch (Exception e)
                {
                    Console.WriteLine(e.ToString());
                }
            });
            Dm.SetDialogProgressBar(false, ProgressRingBar);
        }

        /* metodo de prueba--> MODIFICA EL NÚMERO DE VENTANAS REGISTRADAS RANDOMICAMENTE */ 
        public void RandonRegisterdWindows()
        {

            var prefWindow = global::Android.App.Application.Context.GetSharedPreferences("NewWindow", FileCreationMode.Private);
            var prefWindowEditor = prefWindow.Edit();
            // IsRegistered is written by the first Apply inside the loop.
            prefWindowEditor.PutBoolean("IsRegistered", true);
            var RegWinNum = prefWindow.GetInt("RegWinNum", 0);
            // Blocks the calling thread. Each pass adds 0 or 1 (Next(0, 2) excludes 2), saves the
            // value and sleeps three seconds, until the count reaches 6. Starting from 0, this
            // takes at least six passes and 15 seconds, and the number of passes has no upper
            // bound.
            while (true)
            {
                RegWinNum = RegWinNum + (new Random()).Next(0, 2);
                prefWindowEditor.PutInt("RegWinNum", RegWinNum);
                prefWindowEditor.Apply();
                if (RegWinNum >= 6) { break; }
                Thread.Sleep(3000);
            }
        }

        //METODO PARA PROBAR EL MIETODO ASINCRONO       
        public async Task<bool> ProbeAsync()
        {
            // Sleeps five seconds on a worker thread, then shows a toast through the UI thread;
            // the result is always true.
            await Task.Run(() =>
            {
                Thread.Sleep(5000);
                Activity.RunOnUiThread(() => { Toast.MakeText(Activity, "Probando el método asíncrono", ToastLength.Long).Show(); });
            });

            return true;
        }

        private void InitBottomToolBar(int menuId = 0)
        {
            MainActivity = (DrawerActivityPrincipal)Activity;
            // The menu is inflated only when a non-zero id is given and the help item is not
            // already there, so coming back to the screen does not duplicate items.
            if (menuId != 0 &&
                MainActivity.BottomToolbar.Menu.FindItem(Resource.Id.menu_help_bottombar) == null)
            {
                MainActivity.BottomToolbar.InflateMenu(menuId);
            }
        }
        private void ToggleBadgeHelpItem(bool helpActive)
        {
            // Does nothing when the help item is absent.
            if (MainActivity.BottomToolbar.Menu.FindItem(Resource.Id.menu_help_bottombar) != null)
            {
                if (helpActive)
                {
                    MainActivity.BottomToolbar.Menu.FindItem(Resource.Id.menu_help_bottombar).SetIcon(Resource.Drawable.ic_help_enabled);
                }
                else
                {
                    MainActivity.BottomToolbar.Menu.FindItem(Resource.Id.menu_help_bottombar).SetIcon(Resource.Drawable.ic_help_disabled);
                }
            }
        }



        /// <summary>
        /// Declared with new, so it runs only when called through this type. It calls Dispose(true)
        /// first, then detaches the click handler and disposes the widgets and dialogs.
        /// </summary>
        public new void Dispose()
        {
            this.Dispose(true);

            try
            {
                // Each stage has its own empty catch, so a failure such as a null widget skips the
                // rest of that stage but not the later stages.
                BtnEnd.Click -= BtnEnd_Click;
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
                BtnEnd.Dispose();
                DialogProgressBar.Dispose();
                ProgressRingBar.Dispose();

            }
            catch { }

            try
            {
                // Nulling the fields drops the references before the forced collection below.
                LlyInfo = null;
                LlyContent = null;
                LlyButtons = null;
                ImgArrow = null;
                ImgNumber = null;
                RlTextInfo = null;
                TVStepInfo = null;
                TVInfo = null;
                BtnEnd = null;
                DialogProgressBar = null;
                ProgressRingBar = null;
            }
            catch { }

            // Forces a full collection, then suppresses this object's finalizer.
            System.GC.Collect();
            System.GC.SuppressFinalize(this);

        }



    }
}
