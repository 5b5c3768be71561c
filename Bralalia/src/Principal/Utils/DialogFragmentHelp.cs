/*
 * Shows a full-screen dialog with a title and a WebView help page chosen by the public Section and
 * Offline fields and by the language in clsEnvironment.Lang. OnCreateView inflates the layout and
 * sets the host activity's title, then init finds the widgets, clears the WebView cache and calls
 * InitWidget. InitWidget takes its title from GetTitle and its address from GetURI. Section and
 * Offline must be set before the view is created, because they are read only at that point. The
 * close button dismisses the dialog, and the public Dispose detaches that handler and releases the
 * widgets.
 */
using System;

using Android.OS;
using Android.Widget;
using Android.Webkit;
using Android.Views;
using Android.Runtime;
using AndroidX.Fragment.App;

using Core.Environment;

namespace Bralalia.Principal.Utils {
    public class DialogFragmentHelp : DialogFragment {
        /// <summary>
        /// Holds the inflated layout returned from OnCreateView.
        /// </summary>
        View rootview;

        public TextView TVInfo;
        public WebView WebViewHelp;
        public Button BtnExit;

        /// <summary>
        /// Topic index: 0 to 9 pick a specific title and page, and any other value falls back to
        /// the same title and page as 0.
        /// </summary>
        public int Section;
        /// <summary>
        /// When true, sections 6 to 9 load a bundled asset page for Spanish, or sections 6, 8 and 9
        /// for any other language, instead of the web page.
        /// </summary>
        public bool Offline;

        /// <summary>
        /// Only attaches the bundle as Arguments; nothing in this class reads it, so Section and
        /// Offline are set on the returned instance directly.
        /// </summary>
        public static DialogFragmentHelp NewInstance(Bundle bundle) {
            DialogFragmentHelp fragment = new DialogFragmentHelp {
                Arguments = bundle
            };

            return fragment;
        }

        public override void OnCreate(Bundle savedInstanceState) {
            base.OnCreate(savedInstanceState);
            // The style is set in OnCreate, before the dialog is built, so the full-screen theme
            // takes effect.
            this.SetStyle(DialogFragment.StyleNormal, Resource.Style.FullScreenDialog);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState) {
            rootview = inflater.Inflate(Resource.Layout.help_window_dialog, container, false);

            // Changes the title of the hosting activity, not of the dialog, and the title is not
            // restored on dismiss.
            this.Activity.Title = GetString(Resource.String.activity_home_title_help);
            init(rootview);
            return rootview;
        }

        void BtnExit_Click(object sender, EventArgs e) {
            Dismiss();
        }
        
        void init(View view) {
            // Any exception during setup is printed and swallowed, so a missing widget leaves the
            // dialog shown but partly initialised rather than crashing.
            try {
                TVInfo = view.FindViewById<TextView>(Resource.Id.fragment_help_window_title);
                WebViewHelp = view.FindViewById<WebView>(Resource.Id.fragment_help_window_webview);
                BtnExit = view.FindViewById<Button>(Resource.Id.fragment_help_window_btn_close);

                // Passing true also clears the disk cache, so the help page is fetched again
                // instead of coming from an older cached copy.
                WebViewHelp.ClearCache(true);

                InitWidget();

                // The click handler is attached last, so it is skipped if an earlier step throws.
                BtnExit.Click += BtnExit_Click;
            } catch (Exception e) {
                Console.WriteLine(e.ToString());
            }
        }

        /// <summary>
        /// Fills the title and loads the page for the current Section; the WebViewClient keeps link
        /// navigation inside this WebView instead of handing it to an external browser.
        /// </summary>
        public void InitWidget() {
            this.TVInfo.Text = GetTitle(this.Section);
            this.WebViewHelp.LoadUrl(GetURI(this.Section));
            this.WebViewHelp.Settings.JavaScriptEnabled = true;
            this.WebViewHelp.Settings.DomStorageEnabled = true;
            this.WebViewHelp.SetWebViewClient(new WebViewClient());
        }

        /// <summary>
        /// Maps the section number to a string resource through a switch; the default case repeats
        /// case 0, so for example -1 or 12 gives the online-help title.
        /// </summary>
        public string GetTitle(int section) {
            string StrTitle = "";

            switch (section) {
                case 0:
                    StrTitle = GetString(Resource.String.help_window_title_online_help);
                    break;
                case 1:
                    StrTitle = GetString(Resource.String.help_window_title_help_by_topic);
                    break;
                case 2:
                    StrTitle = GetString(Resource.String.help_window_title_wifi_5G);
                    break;
                case 3:
                    StrTitle = GetString(Resource.String.help_window_title_detected_devices);
                    break;
                case 4:
                    StrTitle = GetString(Resource.String.help_window_title_vinc_dual_network);
                    break;
                case 5:
                    StrTitle = GetString(Resource.String.help_window_title_vinc_dual_network_one_device);
                    break;
                case 6:
                    StrTitle = GetString(Resource.String.help_window_title_vinc_ap_mode);
                    break;
                case 7:
                    StrTitle = GetString(Resource.String.help_window_title_wifi_ap_mode);
                    break;
                case 8:
                    StrTitle = GetString(Resource.String.help_window_title_init_discover_vinculation);
                    break;
                case 9:
                    StrTitle = GetString(Resource.String.help_window_title_vinculation);
                    break;
                default:
                    StrTitle = GetString(Resource.String.help_window_title_online_help);
                    break;
            }

            return StrTitle;
        }

        /// <summary>
        /// Chooses the page in two steps: the language picks the Spanish or the English page set,
        /// then the section picks the page. Any Lang that contains "es" selects the Spanish set,
        /// and every other value selects the pages under the en folder. Sections 0 to 5 and the
        /// default case always return web addresses. For example, section 6 with Lang "es" and
        /// Offline true gives the bundled Help/help_ap_mode.html asset, while the same call with
        /// Offline false gives the web copy of that page.
        /// </summary>
        public string GetURI(int section) {
            string StrURI = "";

            Console.WriteLine("EL IDIOMA DE LA APP ES: {0}", clsEnvironment.Lang);
            // Contains is a substring test, so any language value with "es" anywhere in it takes
            // this branch.
            if (clsEnvironment.Lang.Contains("es")) {
                switch (section) {
                    case 0:
                        StrURI = "https://www.domotics-help.example/app/";
                        break;
                    case 1:
                        StrURI = "https://www.domotics-help.example/app/help/";
                        break;
                    case 2:
                        StrURI = "https://www.domotics-help.example/app/help/help_wifi_5g.html";
                        break;
                    case 3:
                        StrURI = "https://www.domotics-help.example/app/help/help_devices.html";
                        break;
                    case 4:
                        StrURI = "https://www.domotics-help.example/app/help/help_vinc_dual_network.html";
                        break;
                    case 5:
                        StrURI = "https://www.domotics-help.example/app/help/help_vinc_dual_network_one_device.html";
                        break;
                    case 6:
                        if (this.Offline) {
                            StrURI = "file:///android_asset/Help/help_ap_mode.html";
                        } else {
                            StrURI = "https://www.domotics-help.example/app/help/help_ap_mode.html";
                        }
                        break;
                    case 7:
                        if (this.Offline) {
                            StrURI = "file:///android_asset/Help/help_wifi_multi_mode_essential.html";
                        } else {
                            StrURI = "https://www.domotics-help.example/app/help/help_wifi_multi_mode_essential.html";
                        }                        
                        break;
                    case 8:
                        if (this.Offline) {
                            StrURI = "file:///android_asset/Help/help_initialization_discover_vinculation.html";
                        } else {
                            StrURI = "https://www.domotics-help.example/app/help/help_initialization_discover_vinculation.html";
                        }
                        break;
                    case 9:
                        if (this.Offline) {
                            StrURI = "file:///android_asset/Help/help_vinculation.html";
                        } else {
                            StrURI = "https://www.domotics-help.example/app/help/help_vinculation.html";
                        }
                        break;
                    // Out-of-range sections fall back to the same start page as section 0.
                    default:
                        StrURI = "https://www.domotics-help.example/app/";
                        break;
                }
            } else {
                // English branch: section 7 returns its web address whatever Offline is, while
                // sections 6, 8 and 9 switch to bundled assets under Help/en when Offline is true.
                switch (section) {
                    case 0:
                        StrURI = "https://www.domotics-help.example/app/";
                        break;
                    case 1:
                        StrURI = "https://www.domotics-help.example/app/help/en/";
                        break;
                    case 2:
                        StrURI = "https://www.domotics-help.example/app/help/en/help_wifi_5g.html";
                        break;
                    case 3:
                        StrURI = "https://www.domotics-help.example/app/help/en/help_devices.html";
                        break;
                    case 4:
                        StrURI = "https://www.domotics-help.example/app/help/en/help_vinc_dual_network.html";
                        break;
                    case 5:
                        StrURI = "https://www.domotics-help.example/app/help/en/help_vinc_dual_network_one_device.html";
                        break;
                    case 6:
                        if (this.Offline) {
                            StrURI = "file:///android_asset/Help/en/help_ap_mode.html";
                        } else {
                            StrURI = "https://www.domotics-help.example/app/help/en/help_ap_mode.html";
                        }
                        break;
                    case 7:
                        StrURI = "https://www.domotics-help.example/app/help/en/help_wifi_multi_mode_essential.html";
                        break;
                    case 8:
                        if (this.Offline) {
                            StrURI = "file:///android_asset/Help/en/help_initialization_discover_vinculation.html";
                        } else {
                            StrURI = "https://www.domotics-help.example/app/help/en/help_initialization_discover_vinculation.html";
                        }                        
                        break;
                    case 9:
                        if (this.Offline) {
                            StrURI = "file:///android_asset/Help/en/help_vinculation.html";
                        } else {
                            StrURI = "https://www.domotics-help.example/app/help/en/help_vinculation.html";
                        }                                
                        break;
                    default:
                        StrURI = "https://www.domotics-help.example/app/";
                        break;
                }
            }

            return StrURI;
        }

        /// <summary>
        /// Declared with new, so it hides the base Dispose and runs only when called through a
        /// DialogFragmentHelp reference. It disposes the base first, then unhooks the click
        /// handler, disposes the three widgets and clears their fields. Each step sits in its own
        /// empty catch, so a null widget does not stop the steps that follow. It ends by forcing a
        /// garbage collection and suppressing this object's finalizer.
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
