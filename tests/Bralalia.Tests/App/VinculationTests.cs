using System;
using System.Linq;
using Bralalia.Ajustes.Vinculation;
using Bralalia.Conditions;
using Bralalia.Login;
using Bralalia.Tests.Cloud;
using Core.Environment;
using CyviZa.Create_Home;
using Modelo.Wifi;
using StandIn;
using Xunit;

namespace Bralalia.Tests.App
{
    // A new user with a home stores the home Wi-Fi and joins a window through the vinculation wizard.
    [Collection("Server")]
    public class VinculationTests : IDisposable
    {
        const string Compact = "127.0.0.4", CompactV1 = "127.0.0.5";

        public void Dispose()
        {
            Phone.Reset();
            Modelo.Usuarios.UsuarioDatabase.GetDatabase().EliminarAll();
            clsEnvironment.reset();
            Radio.Join("CasaWifi");
        }

        // Registers a new user on the screens, makes a home and syncs it, then opens the wizard
        // with the device of the list's group and row, and stores the home Wi-Fi from its second
        // step (WifisFragmentList -> WifiAssistant1-3).
        static Remote_Data WizardWithHomeWifi(int group, int deviceRow)
        {
            PhoneFixture.Fresh();
            clsEnvironment.Ip_Union = Compact;
            Screen.Launch();
            Phone.Until(() => Screen.Current is ConditionsActivity, 20);
            Phone.Tap("BtnAcept");
            Phone.Until(() => Screen.Current is LoginActivity, 20);
            Phone.Tap("btnGotoReg");
            Phone.Type("txtName", Stand.NewUser());
            Phone.Type("txtPassword", "Secreta1");
            Phone.Type("txtPassword2", "Secreta1");
            Phone.Tap("btnRegister");
            Assert.True(Phone.Until(() => Screen.Current is DrawerActivityPrincipal, 20));
            while (Screen.Dialog != null) Phone.Back();
            var home = new clsCreateHome().createDo(clsEnvironment.Id, clsEnvironment.Pin, "Casa");
            Phone.Menu("action_update");
            Assert.True(Phone.Until(() => clsEnvironment.Home == home.Id_Home, 20));

            Phone.Tap("FBWizard");
            Phone.Tap("fragment_help_window_wizard_start_btn_open");
            // Back from a system screen on the first step, one tap still opens the next step once.
            Phone.Return();
            var fm = ((DrawerActivityPrincipal)Screen.Current).SupportFragmentManager;
            int steps = fm.BackStackEntryCount;
            Phone.Pick("expandableListView", group);
            Phone.Pick("expandableListView", deviceRow);
            Assert.Equal(steps + 1, fm.BackStackEntryCount);
            Phone.Tap("BtnSetWifi");
            Phone.Tap("btnAddWifi");
            Phone.Tap("btn_next");
            SaveScannedWifi("clave-casa-1");
            Assert.True(Phone.Until(() => Phone.View("txtSsidVinculation") is Android.Widget.TextView t && t.Text == "CasaWifi", 10), Screen.Describe());
            return home;
        }

        // The Wi-Fi assistant's steps (WifiAssistant2 -> 3): the scanned network, its password
        // typed twice, then saved.
        internal static void SaveScannedWifi(string password)
        {
            Phone.Tap("btn_wifi_assistant2_scan");
            Phone.Tap("btn_wifi_assistant2_next");
            Phone.Type("tvPass", password);
            Phone.Type("tvPassRep", password);
            Phone.Tap("btnNextWNet3");
            Assert.Equal("Guardar", ((Android.Widget.TextView)Phone.View("btnNextWNet3")).Text);
            Phone.Tap("btnNextWNet3");
        }

        [Fact]
        public void HomeWifiStoredFromTheWizardIsOfferedForTheJoin()
        {
            var home = WizardWithHomeWifi(0, 2);
            var wifi = WifiDatabase.GetDatabase().getList(home.Id_Home).Single();
            Assert.Equal(("CasaWifi", "f4:f2:6d:10:20:30", "clave-casa-1"), (wifi.SSID, wifi.BSSID, wifi.Pass));
            Assert.False(Phone.View("BtnNext").Enabled);
            Phone.Pick("recView", 0);
            Assert.True(Phone.View("BtnNext").Enabled);
        }

        [Fact]
        public void CompactSslJoinsTheHomeThroughTheWizard()
        {
            var home = WizardWithHomeWifi(0, 2);
            JoinThroughTheAccessPoint("BralaLia Compact SSL", Compact);
            var d = Stand.Device(Compact);
            Assert.Equal((home.HomeKey, "CasaWifi", "clave-casa-1"), ((string)d["HomeToken"], (string)d["Ssid"], (string)d["Psk"]));
            Assert.Contains(Output.Lines, l => l.StartsWith("NOTIFICATION: ") && l.Contains("CPT0A0B0C"));

            // Back on the home Wi-Fi, the wizard ends on the window list.
            Phone.Tap("mod_vincassistant5_back_wifi");
            Radio.Join("CasaWifi");
            Phone.Return();
            Phone.Tap("mod_vincassistant5_next");
            Assert.True(Phone.Until(() => WindowListShows(), 20), Screen.Describe());
        }

        // The Compact steps: the home Wi-Fi picked, then the user opens the Wi-Fi settings, joins
        // the device's access point and comes back; the wizard pairs it.
        static void JoinThroughTheAccessPoint(string ssid, string ip)
        {
            Phone.Pick("recView", 0);
            Phone.Tap("BtnNext");
            Phone.Tap("buttonNext");
            Phone.Tap("BtnConnectAP");
            Assert.Contains("ACTIVITY: android.settings.WIFI_SETTINGS", Output.Take());
            Radio.Join(ssid);
            clsEnvironment.Ip_Union = ip;
            Phone.Return();
            // The step checks the Wi-Fi as it resumes; the user waits for the button.
            Assert.True(Phone.Until(() => Phone.View("BtnVinculation").Enabled, 10), Screen.Describe());
            Phone.Tap("BtnVinculation");
            Assert.True(Phone.Until(() => ((DrawerActivityPrincipal)Screen.Current).SupportFragmentManager.Fragments.Any(f => f is VincAssistant5 && f.IsVisible), 60), Screen.Describe());
        }

        static bool WindowListShows() =>
            ((DrawerActivityPrincipal)Screen.Current).SupportFragmentManager.FindFragmentById(Resource.Id.FragmentContainer) is Bralalia.Ventanas.VentanasFragmentPrincipal list
            && list.IsVisible && Screen.Find("recView") != null;

        [Fact]
        public void DualNetworkWizardJoinsThroughTheAccessPointAndEndsOnTheWindowList()
        {
            var home = WizardWithHomeWifi(0, 2);
            // A dual-band home network (no screen marks one) sends the Essential wizard through the
            // window's access point.
            var wifi = WifiDatabase.GetDatabase().getList(home.Id_Home).Single();
            wifi.Dual = true;
            WifiDatabase.GetDatabase().Eliminar(wifi);
            WifiDatabase.GetDatabase().Insertar(wifi);
            clsEnvironment.Ip_Ap_Esp32 = "127.0.0.2";
            Phone.Back();
            Phone.Pick("expandableListView", 3);
            Phone.Pick("expandableListView", 4);
            Phone.Pick("recView", 0);
            Phone.Tap("BtnNext");
            Phone.Check("switch_control");
            int errors = Looper.Errors.Count;
            Phone.Tap("btn_ok");
            Assert.DoesNotContain(Looper.Errors.Skip(errors), e => e is InvalidCastException);
            Phone.Tap("btn_next");
            Phone.Tap("btnconnectap");
            Radio.Join("BDSmart");
            Phone.Return();
            Phone.Tap("btnvinculation");
            Assert.True(Phone.Until(() => Screen.Find("BtnEnd") != null, 60), Screen.Describe());

            Phone.Tap("BtnConnectWifi");
            Radio.Join("CasaWifi");
            Phone.Return();
            Phone.Menu("action_help");
            Assert.Contains("TOAST: " + Apk.String(Resource.String.settings_test_window_toolbar_action_help_toast), Output.Lines);
            Phone.Tap("BtnEnd");
            Assert.True(Phone.Until(() => WindowListShows(), 20), Screen.Describe());
        }

        [Fact]
        public void Esp32WindowsJoinThroughSmartConfigAndAreListed()
        {
            var home = WizardWithHomeWifi(1, 2);
            Phone.Pick("recView", 0);
            Phone.Tap("BtnNext");
            Phone.Tap("btnientorno");
            Assert.True(Phone.Until(() => Phone.View("btnviniedo").Enabled, 60), Screen.Describe());
            Phone.Tap("btnviniedo");
            Assert.True(Phone.Until(() => Screen.Find("vinc_assitant4_btn_end") != null, 90), Screen.Describe());
            Phone.Menu("menu_help_bottombar");
            Assert.Contains("TOAST: " + Apk.String(Resource.String.vinc_assitant_message_parial_help), Output.Lines);
            Phone.Tap("vinc_assitant4_btn_end");
            Assert.True(Phone.Until(() => WindowListShows(), 20), Screen.Describe());
            // The ESP32 devices that were on took the home network and joined the home.
            var names = Stand.Building(home.Id_Home).Rooms.Where(r => r.Room.Windows != null).SelectMany(r => r.Room.Windows).Select(w => "\"" + w.Window.Name + "\"").ToList();
            Assert.Equal(2, names.Count);
            Phone.Menu("bottom_menu_window_update");
            Assert.True(Phone.Until(() => names.All(Screen.Describe().Contains), 20), Screen.Describe());
        }

        [Fact]
        public void CompactV1JoinsTheHomeThroughTheWizard()
        {
            var home = WizardWithHomeWifi(0, 1);
            // The V1 device restarts as it takes the Wi-Fi, so its page gives no answer.
            JoinThroughTheAccessPoint("BralaLia Compact", CompactV1);
            var d = Stand.Device(CompactV1);
            Assert.Equal(("CasaWifi", "clave-casa-1"), ((string)d["Ssid"], (string)d["Psk"]));
            Assert.Equal(CompactV1, Stand.Building(home.Id_Home).Rooms.Single().Room.Windows.Single().Window.Ip);
        }
    }
}
