using System;
using System.Collections.Generic;
using System.Linq;
using AndroidX.RecyclerView.Widget;
using Bralalia.Ajustes.Associate;
using Bralalia.Ajustes.Invitation;
using Bralalia.Alarmas;
using Bralalia.Conditions;
using Bralalia.Integration;
using Bralalia.Login;
using Bralalia.Principal;
using Bralalia.Tests.Cloud;
using Core.Background.Alarm;
using Core.Communications.Vinculation;
using Core.Environment;
using Core.Operations;
using CyviZa.Associate_User;
using CyviZa.Create_Home;
using CyviZa.Generate_Invitation;
using CyviZa.List_Associates;
using CyviZa.Notifications.Delete;
using CyviZa.Login;
using CyviZa.Register;
using Modelo.Alarmas;
using Modelo.Notifications;
using Modelo.Ventanas;
using Modelo.WindowConnection;
using StandIn;
using Xunit;
using Fragment = AndroidX.Fragment.App.Fragment;

namespace Bralalia.Tests.App
{
    // A new phone with a new owner signed in, whose home (the active one) has the device at
    // 127.0.0.2 as a window on the home Wi-Fi. Needs the server stand-in (stubs/start).
    public sealed class OwnerPhone : IDisposable
    {
        public readonly string User = Stand.NewUser(), Pass = "Secreta1";
        public readonly CyviZa.Create_Home.Remote_Data Home;
        public readonly CyviZa.Login.Remote_Data Owner;

        public OwnerPhone()
        {
            PhoneFixture.Fresh();
            Owner = Stand.Login(User, Pass);
            Home = Stand.Home();
            // The device joins on the phone's Wi-Fi (radio.json), as the wizard does.
            clsVAssistant.clear();
            clsVAssistant.addWifi("f4:f2:6d:10:20:30", "CasaWifi", "clave-wifi", false);
            clsEnvironment.Ip_Ap_Esp32 = "127.0.0.2";
            clsVAssistant.vinculationAp(null, Home.HomeKey);
            clsEnvironment.reset();
            clsEnvironment.Ip_Internet = "127.0.0.1";
            Screen.Launch();
            Phone.Until(() => Screen.Current is ConditionsActivity, 25);
            Phone.Tap("BtnAcept");
            SignIn(User, Pass);
        }

        public static void SignIn(string user, string pass)
        {
            Phone.Until(() => Screen.Current is LoginActivity, 20);
            Phone.Type("txtUsername", user);
            Phone.Type("txtPassword", pass);
            Phone.Tap("btnLogin");
            Phone.Until(() => Screen.Current is DrawerActivityPrincipal && clsEnvironment.Home > 0, 30);
            while (Screen.Dialog != null) Phone.Back();
        }

        public void Dispose()
        {
            Phone.Reset();
            Modelo.Usuarios.UsuarioDatabase.GetDatabase().EliminarAll();
            clsEnvironment.reset();
        }
    }

    [Collection("Server")]
    public class AlarmsAndSharingTests : IClassFixture<OwnerPhone>
    {
        readonly OwnerPhone _phone;

        public AlarmsAndSharingTests(OwnerPhone phone)
        {
            _phone = phone;
            if (!(Screen.Current is DrawerActivityPrincipal) || clsEnvironment.Id != phone.Owner.Id_User)
            {
                if (Screen.Current is DrawerActivityPrincipal) Phone.Menu("action_logout");
                OwnerPhone.SignIn(phone.User, phone.Pass);
            }
            Assert.Equal(phone.Home.Id_Home, clsEnvironment.Home);
            // Each return to the app syncs, and the sync offers the 1.5.0 migration's dialog.
            while (Screen.Dialog != null) Phone.Back();
            Phone.Menu("action_cover");
            Output.Take();
        }

        static DrawerActivityPrincipal Main => (DrawerActivityPrincipal)Screen.Current;

        static T Shown<T>() where T : Fragment
        {
            IEnumerable<Fragment> All(IList<Fragment> list) => list.Where(f => f.IsVisible).SelectMany(f => new[] { f }.Concat(All(f.ChildFragmentManager.Fragments)));
            return All(Main.SupportFragmentManager.Fragments).OfType<T>().LastOrDefault();
        }

        static string Text(string id) => ((Android.Widget.TextView)Phone.View(id)).Text;

        static bool Toast(int text) => Output.Any(l => l == "TOAST: " + Main.GetString(text));

        static void ToolbarTo(IToolBarListener screen, string item)
        {
            Assert.NotNull(screen);
            Phone.Menu(item);
            Looper.Settle();
        }

        internal static List<string> Rows(RecyclerView list) =>
            Enumerable.Range(0, list.ChildCount).Select(i => string.Join(" ", Screen.Walk(list.GetChildAt(i)).OfType<Android.Widget.TextView>().Select(t => t.Text))).ToList();

        [Fact]
        public void AlarmArmedOnTheScreenAlertsOnAnOpenWindowUntilDisarmed()
        {
            // The user arms the alarm, then a window opens: the alarm polling that arming started
            // gives the app's alert notification.
            var room = Stand.Building(_phone.Home.Id_Home).Rooms.Single().Room;
            Phone.Tap("NavItemAlarm");
            Phone.Tap("imgActivated");
            Assert.True(Phone.Until(() => Text("txtAlarmState") == Main.GetString(Resource.String.alarm_state_on)));
            Assert.True(AlarmaDatabase.GetDatabase().Exist(_phone.Home.Id_Home));
            // Returning to the app keeps the one scan loop that arming started.
            for (int i = 0; i < 3; i++) Phone.Return();
            Phone.Wait(1);
            Assert.Equal(1, Android.App.Service.LiveThreads(typeof(AlarmService)));
            new CyviZa.Remote_Actuator.Remote_Actuator().setDo(clsEnvironment.Id, clsEnvironment.Pin, _phone.Home.Id_Home, room.Id_Room, room.Windows.Single().Window.Id_Window, clsOperations.OP_WINDOW_OPEN, null, "hoy");
            Assert.True(Phone.Until(() => Output.Any(l => l.StartsWith("NOTIFICATION: Alerta Activada: Casa")), 40));

            Phone.Tap("imgActivated");
            Assert.True(Phone.Until(() => Text("txtAlarmState") == Main.GetString(Resource.String.alarm_state_off)));
            Assert.False(AlarmaDatabase.GetDatabase().Exist(_phone.Home.Id_Home));
        }

        [Fact]
        public void PushTokenStoredAtLoginIsDeletedAndRegisteredAgainFromTheNotificationsScreen()
        {
            string token = Android.App.Application.Context.GetSharedPreferences("Tokens", Android.Content.FileCreationMode.Private).GetString("PushInstanceToken", null);
            Assert.False(string.IsNullOrEmpty(token));
            Assert.True(NotificationDatabase.GetDatabase().Exist(clsEnvironment.Id));
            Phone.Tap("NavItemAlarm");
            Phone.Tap("panelNotificaciones");
            var sw = (Android.Widget.Switch)Phone.View("switchNotificaciones");
            Assert.True(sw.Checked);

            // Off: the server forgets the token (a second delete finds nothing).
            Phone.Check("switchNotificaciones");
            Assert.True(Phone.Until(() => Screen.Dialog == null && !sw.Checked));
            Assert.False(new clsDeleteNotification().deleteDo(clsEnvironment.Id, clsEnvironment.Pin, token, "android").Ack);

            // On again: registered again (refresh), so the server has it to delete.
            Phone.Check("switchNotificaciones");
            Assert.True(Phone.Until(() => Screen.Dialog == null && sw.Checked));
            Assert.True(new clsDeleteNotification().deleteDo(clsEnvironment.Id, clsEnvironment.Pin, token, "android").Ack);
        }

        [Fact]
        public void InvitationCodeMadeByTheOwnerLetsAnotherUserJoinTheHome()
        {
            Phone.Tap("NavItemAjustes");
            Phone.Tap("panelemail");
            ToolbarTo(Shown<InvitationActivity>(), "menu_generate_invitation");
            Assert.True(Phone.Until(() => Text("txtDateInvitation") == Main.GetString(Resource.String.content_date_invitation)));
            string code = Text("txtInvitation").Replace("Ø", "0");

            // The other user (with a home of its own, so that it signs in to an active home), on
            // this phone after signing out.
            string guest = Stand.NewUser();
            new clsUserRegister().registerDo(new CyviZa.Temporally_Token.TToken().getToken(guest).Remote_Data.Token, "clave1");
            var g = new clsLogin().loginDo(guest, "clave1");
            new clsCreateHome().createDo(g.Id_User, g.Pin, "Suya");
            Phone.Menu("action_logout");
            OwnerPhone.SignIn(guest, "clave1");
            Phone.Tap("NavItemAjustes");
            Phone.Tap("panelAssociate");
            Phone.Type("txtInvitation", code);
            ToolbarTo(Shown<AssociateFragment>(), "menu_associate");
            Assert.True(Phone.Until(() => Toast(Resource.String.message_updated)), string.Join("\n", Output.Lines));
            Assert.NotNull(Stand.Building(_phone.Home.Id_Home));
            Phone.Menu("action_logout");
        }

        [Fact]
        public void WrongInvitationCodeIsRefusedWithItsText()
        {
            Phone.Tap("NavItemAjustes");
            Phone.Tap("panelAssociate");
            Phone.Type("txtInvitation", "ZZZZZZZZ");
            ToolbarTo(Shown<AssociateFragment>(), "menu_associate");
            Assert.True(Phone.Until(() => Output.Any(l => l == "TOAST: El código de invitación no es válido.")), string.Join("\n", Output.Lines));
        }

        [Fact]
        public void OwnerRemovesAnAssociateFromTheList()
        {
            string guest = Stand.NewUser();
            new clsUserRegister().registerDo(new CyviZa.Temporally_Token.TToken().getToken(guest).Remote_Data.Token, "clave1");
            var g = new clsLogin().loginDo(guest, "clave1");
            var inv = new clsGenerateInvitation().generateDo(clsEnvironment.Id, clsEnvironment.Pin, _phone.Home.Id_Home);
            Assert.True(new clsAssociateUser().associateDo(g.Id_User, g.Pin, inv.Invitation).Ack);

            Phone.Menu("action_leave");
            int row = Rows((RecyclerView)Phone.View("recyclerViewLeave")).FindIndex(r => r.Contains(guest));
            Phone.Pick("recyclerViewLeave", row);
            Phone.Tap("positive");
            Assert.True(Phone.Until(() => Toast(Resource.String.leave_associate_ok)));
            var left = new clsListAssociates().getDo(clsEnvironment.Id, clsEnvironment.Pin, _phone.Home.Id_Home);
            Assert.True(left.Ack);
            Assert.DoesNotContain(left.List_Associates ?? new Associates[0], a => a.User.User == guest);
            // The reloaded list is the drawer's screen: the next one replaces it.
            Phone.Tap("NavItemAjustes");
            Assert.Null(Screen.Find("recyclerViewLeave"));
        }

        [Fact]
        public void IntegrationConnectionListedAndDeleted()
        {
            Assert.True(Bralalia.Linkers.OAuth2.LinkerValidationCode.get_do());
            Phone.Tap("NavItemInt");
            Phone.Pick("tabLayout", 1);
            var list = (RecyclerView)Phone.View("recycler1");
            Assert.Contains(Rows(list), r => r.Contains("Casa"));
            Phone.Pick("recycler1", 0);
            ToolbarTo(Shown<AjustesConnectionsFragmentEdit>(), "deleteConnection");
            Phone.Tap("positive");
            Assert.True(Phone.Until(() => Toast(Resource.String.Information_DeleteConnection)));
            Assert.True(Phone.Until(() => list.GetAdapter().ItemCount == 0), string.Join("\n", Rows(list)));
            Assert.DoesNotContain(Rows((RecyclerView)Phone.View("recycler1")), r => r.Contains("Casa"));
        }

        [Fact]
        public void StatusIconsReportInternetAndTheHomeNetwork()
        {
            Phone.Tap("ImgIntStatus");
            Assert.True(Phone.Until(() => Toast(Resource.String.ConInternet)));
            Phone.Tap("ImgLocalStatus");
            Assert.True(Phone.Until(() => Toast(Resource.String.NoConRedLocal)));

            // The joined network (radio.json) stored as the home's Wi-Fi; an address ping refuses.
            Modelo.Wifi.WifiDatabase.GetDatabase().Insertar(new Modelo.Wifi.WifiTable { Id_Home = _phone.Home.Id_Home, Name = "CasaWifi", SSID = "CasaWifi" });
            clsEnvironment.Ip_Internet = "127.0.0.256";
            try
            {
                Output.Take();
                Phone.Tap("ImgIntStatus");
                Assert.True(Phone.Until(() => Toast(Resource.String.NoConInternet)));
                Phone.Tap("ImgLocalStatus");
                Assert.True(Phone.Until(() => Toast(Resource.String.ConRedLocal)));
            }
            finally { clsEnvironment.Ip_Internet = "127.0.0.1"; }
        }

        [Fact]
        public void ConnectionMonitorOfTheDrawerPutsBackTheWindowsAddressAndState()
        {
            string window = Stand.Building(_phone.Home.Id_Home).Rooms.Single().Room.Windows.Single().Window.Id_Window;
            VentanaDatabase.GetDatabase().ActualizarIp(new IpTable { CodVentana = window, Ip = "127.0.0.99" });
            Assert.Equal("127.0.0.99", VentanaDatabase.GetDatabase().Get(window).Ip);
            var con = WindowConnectionDatabase.GetDatabase().Get(window);
            con.Active = con.Local = false;
            WindowConnectionDatabase.GetDatabase().Actualizar(con);

            // What the drawer does on pause and resume; the first pass runs at once, off the UI thread.
            var intent = new Android.Content.Intent(Main, typeof(HomeConnectionService));
            Main.StopService(intent);
            Main.StartService(intent);
            Assert.True(Phone.Until(() => VentanaDatabase.GetDatabase().Get(window).Ip == "127.0.0.2", 20));
            Assert.True(Phone.Until(() => WindowConnectionDatabase.GetDatabase().Get(window).Active));
        }

        [Fact]
        public void BlickServiceOfTheDrawerReportsTheWindowsActivityAfterItsFirstDelay()
        {
            // The window is used from elsewhere after the sign-in's sync (stand-in: closed through
            // the cloud); the service that the drawer started at sign-in stores what the server
            // reports once its first delay (97 s) is over.
            var room = Stand.Building(_phone.Home.Id_Home).Rooms.Single().Room;
            string window = room.Windows.Single().Window.Id_Window;
            new CyviZa.Remote_Actuator.Remote_Actuator().setDo(clsEnvironment.Id, clsEnvironment.Pin, _phone.Home.Id_Home, room.Id_Room, window, clsOperations.OP_WINDOW_CLOSE, null, "hoy");
            string date = new CyviZa.Window_Connected.Window_Connected().getDo(clsEnvironment.Id, clsEnvironment.Pin, _phone.Home.Id_Home, 0, null).Window_Data.Single().Date;
            Assert.NotEqual(date, WindowConnectionDatabase.GetDatabase().Get(window).Date);
            Assert.True(Phone.Until(() => WindowConnectionDatabase.GetDatabase().Get(window).Date == date, 100));

            // A reply that the server refuses (a wrong Pin) is a failure, not a sync.
            Assert.False(Bralalia.Linkers.HomeActive.LinkerHomeActive.getActive(clsEnvironment.Id, "otro-pin", _phone.Home.Id_Home));
        }

        [Fact]
        public void DisconnectedWindowCheckFindsTheWindowOnTheHomeNetworkWithoutInternet()
        {
            string window = Stand.Building(_phone.Home.Id_Home).Rooms.Single().Room.Windows.Single().Window.Id_Window;
            var con = WindowConnectionDatabase.GetDatabase().Get(window);
            con.Active = con.Local = false;
            WindowConnectionDatabase.GetDatabase().Actualizar(con);
            WindowConnectionDatabase.GetDatabase().GetMode(_phone.Home.Id_Home);
            var wifi = new Modelo.DeviceWifi.DeviceWifiTable { Device_Id = window, Id_Home = _phone.Home.Id_Home, Ssid = "CasaWifi" };
            if (!Modelo.DeviceWifi.DeviceWifiDatabase.GetDatabase().update(wifi)) Modelo.DeviceWifi.DeviceWifiDatabase.GetDatabase().insert(wifi);

            // The drawer's one-minute check, restarted: no internet, so the window's port on the
            // home network is probed.
            clsEnvironment.Ip_Internet = "127.0.0.256";
            try
            {
                var intent = new Android.Content.Intent(Main, typeof(WinDisconnectedService));
                Main.StopService(intent);
                Main.StartService(intent);
                Assert.True(Phone.Until(() => WindowConnectionDatabase.GetDatabase().Get(window).Local, 20));
            }
            finally { clsEnvironment.Ip_Internet = "127.0.0.1"; }
        }
    }

    // A new phone whose home's window has no Wi-Fi record (version 1.5.0's migration), while
    // another home, with a network of the same name, is the active one.
    [Collection("Server")]
    public class WifiMigrationTests : IClassFixture<OwnerPhone>
    {
        readonly OwnerPhone _phone;

        public WifiMigrationTests(OwnerPhone phone) => _phone = phone;

        static bool Welcome() => Screen.Describe().Contains("DIALOG: \"" + Apk.String(Resource.String.Welcome) + "\"");

        [Fact]
        public void SyncOffersTheHomeWifiAndSavesItForTheWindowOfThatHome()
        {
            string window = Stand.Building(_phone.Home.Id_Home).Rooms.Single().Room.Windows.Single().Window.Id_Window;
            var other = new clsCreateHome().createDo(clsEnvironment.Id, clsEnvironment.Pin, "Otra");
            Phone.Menu("action_update");
            Assert.True(Phone.Until(Welcome), Screen.Describe());
            Phone.Tap("negative");
            Phone.Tap("NavItemHome");
            Phone.LongTap("recView", HomesTests.Row("Otra"));
            Phone.Check("swtActiveHome");
            Phone.Menu("actSaveMenuItem");
            Assert.True(Phone.Until(() => clsEnvironment.Home == other.Id_Home), Screen.Describe());
            // The active home already holds a network of the same name.
            Modelo.Wifi.WifiDatabase.GetDatabase().Insertar(new Modelo.Wifi.WifiTable { Id_Home = other.Id_Home, Name = "CasaWifi", SSID = "CasaWifi", BSSID = "f4:f2:6d:10:20:30", Pass = "otra" });

            Phone.Menu("action_update");
            Assert.True(Phone.Until(Welcome), Screen.Describe());
            // The active home has no windows, so the sync may offer the wizard over it first
            // (unless a wizard is marked open); the user closes it.
            if (Screen.Find("fragment_help_window_btn_close") != null) Phone.Tap("fragment_help_window_btn_close");
            Phone.Tap("positive");
            VinculationTests.SaveScannedWifi("clave-wifi");

            Assert.True(Phone.Until(() => Modelo.UpdateActions.UpdateActionsDatabase.GetDatabase().existByUser(clsEnvironment.Id)), Screen.Describe());
            Assert.Equal("clave-wifi", Modelo.Wifi.WifiDatabase.GetDatabase().Get(_phone.Home.Id_Home).Pass);
            Phone.Menu("action_update");
            Assert.False(Phone.Until(Welcome, 5));
            // The window's Wi-Fi is in the cloud, and so back from the sync, under its own home.
            Assert.Contains(new CyviZa.Wifis.Get.clsGetWifis().get(clsEnvironment.Pin, _phone.Home.Id_Home).Wifi_Data, w => w.DeviceId == window);
            Assert.Equal("CasaWifi", Modelo.DeviceWifi.DeviceWifiDatabase.GetDatabase().Get(_phone.Home.Id_Home).Single(w => w.Device_Id == window).Ssid);
        }
    }
}
