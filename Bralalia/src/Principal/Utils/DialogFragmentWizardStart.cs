/*
 * Shows a full-screen dialog that opens the first step of a linking wizard. While its view is
 * built it sets clsEnvironment.WizardSemaphore to true, sets a fixed title and loads a bundled
 * wizard_start page in the Spanish or English folder chosen by clsEnvironment.Lang. The exit
 * button clears the semaphore and dismisses the dialog. The start button dismisses the dialog and
 * swaps a VincAssistant1 fragment into the activity's frliHomeContentFast container, adding a
 * back-stack entry; on that path the semaphore stays true. Section and Offline are declared but
 * not read by this class.
 */
using System;

using Android.OS;
using Android.Widget;
using Android.Webkit;
using Android.Views;
using Android.Runtime;
using AndroidX.Fragment.App;

using Bralalia.Ajustes.Vinculation;
using Core.Environment;

namespace Bralalia.Principal.Utils {
    public class DialogFragmentWizardStart : DialogFragment {
        View rootview;

        public TextView TVInfo;
        public WebView WebViewHelp;
        public Button BtnStart;
        public Button BtnExit;

        public int Section;
        public bool Offline;

        public static DialogFragmentWizardStart NewInstance(Bundle bundle) {
            DialogFragmentWizardStart fragment = new DialogFragmentWizardStart {
                Arguments = bundle
            };

            return fragment;
        }

        public override void OnCreate(Bundle savedInstanceState) {
            base.OnCreate(savedInstanceState);
            this.SetStyle(DialogFragment.StyleNormal, Resource.Style.FullScreenDialog);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState) {
            // This layout also has to contain the start button looked up in init.
            rootview = inflater.Inflate(Resource.Layout.help_window_dialog_wizard_start, container, false);

            this.Activity.Title = GetString(Resource.String.activity_home_title_help);
            init(rootview);
            return rootview;
        }

        /// <summary>
        /// Dismisses the dialog, then replaces the home content with the first wizard fragment. The
        /// four animations cover entering, leaving and both directions on back navigation, and the
        /// back-stack entry lets Back return to the previous content. WizardSemaphore is not
        /// cleared here.
        /// </summary>
        void BtnStartWizard_Click(object sender, EventArgs e) {
            Dismiss();

            VincAssistant1 vincassistant1_frag = new VincAssistant1();
            AndroidX.Fragment.App.FragmentTransaction ft_1 = this.Activity.SupportFragmentManager.BeginTransaction();
            ft_1.SetCustomAnimations(Resource.Animation.fragslide_righttoleft_InAnimation, Resource.Animation.fragslide_righttoleft_OutAnimation,
                                        Resource.Animation.fragslide_lefttoright_InAnimation, Resource.Animation.fragslide_lefttoright_OutAnimation);

            ft_1.Replace(Resource.Id.frliHomeContentFast, vincassistant1_frag);
            ft_1.AddToBackStack("VincAssistant1");
            ft_1.Commit();
        }

        void BtnExit_Click(object sender, EventArgs e) {
            // Clearing the flag on exit undoes the true value that init set.
            clsEnvironment.WizardSemaphore = false;
            Dismiss();
        }
        
        void init(View view) {
            try {
                // The flag is set first, so it is already true even if a widget lookup below
                // throws and the rest of init is skipped.
                clsEnvironment.WizardSemaphore = true;

                TVInfo = view.FindViewById<TextView>(Resource.Id.fragment_help_window_title);
                WebViewHelp = view.FindViewById<WebView>(Resource.Id.fragment_help_window_webview);
                BtnExit = view.FindViewById<Button>(Resource.Id.fragment_help_window_btn_close);
                BtnStart = view.FindViewById<Button>(Resource.Id.fragment_help_window_wizard_start_btn_open);

                WebViewHelp.ClearCache(true);

                InitWidget();

                BtnStart.Click += BtnStartWizard_Click;
                BtnExit.Click += BtnExit_Click;
            } catch (Exception e) {
                Console.WriteLine(e.ToString());
            }
        }

        public void InitWidget() {
            this.TVInfo.Text = GetString(Resource.String.help_window_title_wizard_start);
            this.WebViewHelp.LoadUrl(GetURI());
            this.WebViewHelp.Settings.JavaScriptEnabled = true;
            this.WebViewHelp.Settings.DomStorageEnabled = true;
            this.WebViewHelp.SetWebViewClient(new WebViewClient());
        }

        /// <summary>
        /// Always returns a bundled asset path: the Spanish file when Lang contains "es", otherwise
        /// the copy under Help/en.
        /// </summary>
        public string GetURI() {
            string StrURI = "";

            Console.WriteLine("EL IDIOMA DE LA APP ES: {0}", clsEnvironment.Lang);
            if (clsEnvironment.Lang.Contains("es")) {
                StrURI = "file:///android_asset/Help/wizard_start.html";
            } else {
                StrURI = "file:///android_asset/Help/en/wizard_start.html";
            }

            return StrURI;
        }

        /// <summary>
        /// Follows the same teardown as the help dialog: base dispose, handler removal, widget
        /// disposal and nulling, each in its own empty catch, then a forced GC and a suppressed
        /// finalizer. Only BtnExit's handler and view are handled here.
        /// </summary>
        public new void Dispose() {
            base.Dispose(true);

            try {
                this.BtnExit.Click -= BtnExit_Click;
            } catch { }

            try {
                this.TVInfo.Dispose();
                this.WebViewHelp.Dispose();
                this.BtnExit.Dispose();
            } catch { }

            try {
                this.TVInfo = null;
                this.WebViewHelp = null;
                this.BtnExit = null;
            } catch { }

            System.GC.Collect();
            System.GC.SuppressFinalize(this);
        }
    }
}
