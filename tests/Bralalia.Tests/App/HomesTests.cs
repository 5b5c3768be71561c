using System;
using System.Collections.Generic;
using System.Linq;
using AndroidX.RecyclerView.Widget;
using Bralalia.Conditions;
using Bralalia.Habitaciones;
using Bralalia.Login;
using Bralalia.Principal.Utils;
using Bralalia.Services.Home;
using Bralalia.Tests.Cloud;
using Bralalia.Ventanas;
using Bralalia.Viviendas;
using Core.Environment;
using CyviZa.Associate_User;
using CyviZa.Create_Home;
using CyviZa.Generate_Invitation;
using CyviZa.Get_Buildings;
using CyviZa.Login;
using CyviZa.Register;
using Modelo.Control_Configuration;
using Modelo.Habitaciones;
using Modelo.Usuarios;
using Modelo.Ventanas;
using Modelo.Viviendas;
using Modelo.WindowConnection;
using StandIn;
using Xunit;
using Fragment = AndroidX.Fragment.App.Fragment;

namespace Bralalia.Tests.App
{
    // A phone as just installed whose user (made on the server with one home, "Casa") signs in
    // through the login screen. Needs the server stand-in (stubs/start).
    public sealed class HomesPhone : IDisposable
    {
        public readonly string User = Stand.NewUser(), Pass = "Secreta1";
        public readonly CyviZa.Create_Home.Remote_Data Home;

        public HomesPhone()
        {
            PhoneFixture.Fresh();
            var l = Stand.Login(User, Pass);
            Home = new clsCreateHome().createDo(l.Id_User, l.Pin, "Casa");
            clsEnvironment.Id = 0;
            Screen.Launch();
            Phone.Until(() => Screen.Current is ConditionsActivity, 25);
            Phone.Tap("BtnAcept");
            Phone.Until(() => Screen.Current is LoginActivity, 20);
            SignIn(User, Pass);
            Phone.Until(() => Screen.Current is DrawerActivityPrincipal && clsEnvironment.Home == Home.Id_Home, 30);
        }

        public static void SignIn(string user, string pass)
        {
            Phone.Type("txtUsername", user);
            Phone.Type("txtPassword", pass);
            Phone.Tap("btnLogin");
        }

        // The app force-stopped and started again, in a new process: no session in memory.
        public static void Restart()
        {
            Phone.Reset();
            clsEnvironment.reset();
            clsEnvironment.Ip_Internet = clsEnvironment.Ip_Union = clsEnvironment.Ip_Configurador = "127.0.0.1";
            global::Firebase.Messaging.FirebaseMessagingService.Start();
            Screen.Launch();
        }

        public void Dispose()
        {
            Phone.Reset();
            UsuarioDatabase.GetDatabase().EliminarAll();
            clsEnvironment.reset();
        }
    }

    [Collection("Server")]
    public class HomesTests : IClassFixture<HomesPhone>
    {
        readonly HomesPhone _phone;

        public HomesTests(HomesPhone phone)
        {
            _phone = phone;
            Assert.True(Screen.Current is DrawerActivityPrincipal && phone.Home.Id_Home == clsEnvironment.Home, Screen.Describe());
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

        static bool Toast(int text) => Output.Any(l => l == "TOAST: " + Main.GetString(text));

        static List<string> Rows(string list = "recView") => AlarmsAndSharingTests.Rows((RecyclerView)Phone.View(list));

        internal static int Row(string start) => Rows().FindIndex(r => r.StartsWith(start));

        // The window E32D4E5F60 (device 127.0.0.3) joined to the home and synced, its edit screen open.
        static void OpenWindowEditor(string homeKey)
        {
            Stand.Join("127.0.0.3", homeKey);
            Phone.Menu("action_update");
            Phone.Tap("NavItemWindow");
            Phone.LongTap("recView", Row(VentanaDatabase.GetDatabase().Get("E32D4E5F60").Name));
            Assert.NotNull(Shown<VentanasFragmentEditar>());
        }

        static Window Window(int home) =>
            Stand.Building(home).Rooms.SelectMany(r => r.Room.Windows ?? new Windows[0]).Select(w => w.Window).SingleOrDefault(w => w.Id_Window == "E32D4E5F60");

        [Fact]
        public void ActiveHomeOpensItsServices()
        {
            Phone.Tap("NavItemHome");
            Phone.Pick("recView", Row("Casa"));
            Assert.NotNull(Shown<ServicesFragmentPrincipalHome>());
            Phone.Back();
            Assert.NotNull(Shown<ViviendasFragmentRecycler>());
        }

        [Fact]
        public void WizardOpenedFromTheHomesListShowsItsHelp()
        {
            Phone.Tap("NavItemHome");
            Phone.Tap("FBWizard");
            Assert.Contains("url=file:///android_asset/Help/wizard_start.html page=\"Asistente de vinculación\"", Screen.Describe());
            Phone.Tap("fragment_help_window_wizard_start_btn_open");
            Phone.Menu("action_help");
            Assert.NotNull(Shown<DialogFragmentHelp>());
        }

        [Fact]
        public void ExitFromTheWizardShowsSettings()
        {
            Phone.Tap("FBWizard");
            Phone.Tap("fragment_help_window_wizard_start_btn_open");
            Phone.Pick("expandableListView", 0);
            Phone.Pick("expandableListView", 2);
            Phone.Tap("BtnExit");
            Assert.True(Phone.Until(() => Main.SupportFragmentManager.FindFragmentById(Resource.Id.FragmentContainer) is Bralalia.Ajustes.AjustesFragmentPrincipal a && a.IsVisible), Screen.Describe());
        }

        [Fact]
        public void BottomToolbarKeepsTheItemsOfTheScreenShown()
        {
            static bool OnBar(string item) => Main.BottomToolbar.Menu.FindItem(Apk.Id("Id", item)) != null;
            new clsCreateHome().createDo(clsEnvironment.Id, clsEnvironment.Pin, "Playa");
            new CyviZa.Create_Room.clsCreateRoom().createDo(clsEnvironment.Id, clsEnvironment.Pin, _phone.Home.Id_Home, "Salon", "");
            Phone.Menu("action_update");
            Phone.Tap("NavItemHome");
            Phone.Pick("recView", Row("Playa"));
            Assert.True(OnBar("actCrearCasSin") && OnBar("actActualizarView"));

            Phone.Tap("NavItemRoom");
            Phone.LongTap("recView", 0);
            Assert.NotNull(Shown<HabitacionesFragmentEditar>());
            Phone.Back();
            Assert.True(OnBar("bottom_menu_device"));
            Phone.Pick("recView", 0);
            Assert.NotNull(Shown<Bralalia.Services.Room.ServicesFragmentPrincipalRoom>());
            Phone.Back();
            Assert.True(OnBar("bottom_menu_device") && OnBar("bottom_menu_room_update"));

            Phone.Tap("NavItemAjustes");
            Phone.Tap("panelemail");
            Phone.Back();
            Phone.Tap("panelAssociate");
            Phone.Back();
            Assert.False(OnBar("menu_associate") || OnBar("menu_generate_invitation"));
        }

        [Fact]
        public void ReverseSwitchIsKeptForTheHomeBeingEdited()
        {
            Phone.Tap("NavItemHome");
            Phone.LongTap("recView", Row("Casa"));
            Phone.Check("swtReverseHome");
            Assert.True(ControlDatabase.GetDatabase().Existe(clsEnvironment.Id, _phone.Home.Id_Home));
            Phone.Check("swtReverseHome");
            Assert.False(ControlDatabase.GetDatabase().Existe(clsEnvironment.Id, _phone.Home.Id_Home));

            // On a home that is not the active one, the switch acts on that home.
            var other = new clsCreateHome().createDo(clsEnvironment.Id, clsEnvironment.Pin, "Huerto");
            Phone.Menu("action_update");
            while (Screen.Dialog != null) Phone.Back();
            Phone.Tap("NavItemHome");
            Phone.LongTap("recView", Row("Huerto"));
            Phone.Check("swtReverseHome");
            Assert.True(ControlDatabase.GetDatabase().Existe(clsEnvironment.Id, other.Id_Home));
            Assert.False(ControlDatabase.GetDatabase().Existe(clsEnvironment.Id, _phone.Home.Id_Home));
        }

        [Fact]
        public void AssociateLeavesAHomeFromItsEditScreen()
        {
            string name = Stand.NewUser();
            new clsUserRegister().registerDo(new CyviZa.Temporally_Token.TToken().getToken(name).Remote_Data.Token, "clave1");
            var o = new clsLogin().loginDo(name, "clave1");
            var other = new clsCreateHome().createDo(o.Id_User, o.Pin, "Ajena");
            var inv = new clsGenerateInvitation().generateDo(o.Id_User, o.Pin, other.Id_Home);
            Assert.True(new clsAssociateUser().associateDo(clsEnvironment.Id, clsEnvironment.Pin, inv.Invitation).Ack);
            Phone.Menu("action_update");
            Phone.Tap("NavItemHome");
            Phone.LongTap("recView", Row("Ajena"));

            Phone.Menu("actDesvincularseCas");
            Phone.Tap("positive");
            Assert.True(Phone.Until(() => Toast(Resource.String.home_successfully_left)));
            Assert.Null(Stand.Building(other.Id_Home));
            Assert.Null(ViviendaDatabase.GetDatabase().Get(other.Id_Home));
            Assert.True(Phone.Until(() => Shown<ViviendasFragmentRecycler>() != null));
            Assert.Equal(-1, Row("Ajena"));
        }

        [Fact]
        public void ChangesFromAnotherPhoneArriveWithTheHomesRefresh()
        {
            var extra = new clsCreateHome().createDo(clsEnvironment.Id, clsEnvironment.Pin, "Campo");
            new CyviZa.Create_Room.clsCreateRoom().createDo(clsEnvironment.Id, clsEnvironment.Pin, extra.Id_Home, "Patio", "");
            Phone.Tap("NavItemHome");
            Assert.Equal(-1, Row("Campo"));

            Phone.Menu("actActualizarView");
            Assert.True(Phone.Until(() => Row("Campo") >= 0));
            Assert.Contains(HabitacionDatabase.GetDatabase().GetAll().ToList(), r => r.Id_Home == extra.Id_Home && r.Name == "Patio");
        }

        [Fact]
        public void WindowNameAndRoomEditedOnItsEditScreen()
        {
            new CyviZa.Create_Room.clsCreateRoom().createDo(clsEnvironment.Id, clsEnvironment.Pin, _phone.Home.Id_Home, "Cocina", "");
            OpenWindowEditor(_phone.Home.HomeKey);
            Phone.Type("txtNombreVentana", "Norte");
            var rooms = ((Android.Widget.Spinner)Phone.View("cmbHabitacion")).Adapter;
            Phone.Pick("cmbHabitacion", Enumerable.Range(0, rooms.Count).First(i => rooms.GetItem(i).ToString() == "Cocina"));

            Phone.Menu("mnu_save");
            Assert.True(Phone.Until(() => Toast(Resource.String.message_data_send_correct)));
            Assert.Equal("Norte", Window(_phone.Home.Id_Home).Name);
            Assert.Contains(Stand.Building(_phone.Home.Id_Home).Rooms, r => r.Room.Name == "Cocina" && r.Room.Windows.Any(w => w.Window.Id_Window == "E32D4E5F60"));
            Assert.Equal("Norte", VentanaDatabase.GetDatabase().Get("E32D4E5F60").Name);
        }

        [Fact]
        public void WindowDeletedOnItsEditScreen()
        {
            // Delete is offered for a disconnected window: the device is off.
            Stand.Join("127.0.0.3", _phone.Home.HomeKey);
            Stand.Power("127.0.0.3", false);
            try
            {
                OpenWindowEditor(_phone.Home.HomeKey);
                Phone.Menu("mnu_delete");
                Phone.Tap("positive");
                Assert.True(Phone.Until(() => Toast(Resource.String.message_data_send_correct), 20));
                Assert.Null(Window(_phone.Home.Id_Home));
                Assert.True(Phone.Until(() => VentanaDatabase.GetDatabase().Get("E32D4E5F60") == null && Shown<VentanasFragmentEditar>() == null));
            }
            finally { Stand.Power("127.0.0.3", true); }
        }

        [Fact]
        public void WindowResetOnItsEditScreen()
        {
            OpenWindowEditor(_phone.Home.HomeKey);
            Phone.Menu("mnu_reset");
            Phone.Tap("positive");
            Assert.True(Phone.Until(() => Output.Any(l => l.StartsWith("TOAST: " + Main.GetString(Resource.String.message_window_restart_1))), 25));
            Assert.Null(Window(_phone.Home.Id_Home));
            Assert.Null((string)Stand.Device("127.0.0.3")["HomeToken"]);
            Assert.True(Phone.Until(() => VentanaDatabase.GetDatabase().Get("E32D4E5F60") == null && Shown<VentanasFragmentEditar>() == null));
        }

        [Fact]
        public void HomeWifiResetRemovesOnlyTheActiveHomesNetwork()
        {
            var other = new clsCreateHome().createDo(clsEnvironment.Id, clsEnvironment.Pin, "Playa");
            Modelo.Wifi.WifiDatabase.GetDatabase().Insertar(new Modelo.Wifi.WifiTable { Id_Home = other.Id_Home, Name = "PlayaWifi", SSID = "PlayaWifi" });
            Modelo.Wifi.WifiDatabase.GetDatabase().Insertar(new Modelo.Wifi.WifiTable { Id_Home = other.Id_Home, Name = "CasaWifi", SSID = "CasaWifi" });
            Modelo.Wifi.WifiDatabase.GetDatabase().Insertar(new Modelo.Wifi.WifiTable { Id_Home = _phone.Home.Id_Home, Name = "CasaWifi", SSID = "CasaWifi" });
            Phone.Tap("NavItemAjustes");
            Phone.Tap("panelWifi");
            Phone.Pick("listWifis", 0);
            Phone.Tap("btnResetWifi");
            Assert.True(Phone.Until(() => Toast(Resource.String.wifi_reset)));
            Assert.Equal(Main.GetString(Resource.String.Wifi_NoConfig), ((Android.Widget.TextView)Phone.View("txtSsidActual")).Text);
            Assert.Empty(Modelo.Wifi.WifiDatabase.GetDatabase().getList(_phone.Home.Id_Home).ToList());
            Assert.Equal(new[] { "CasaWifi", "PlayaWifi" }, Modelo.Wifi.WifiDatabase.GetDatabase().getList(other.Id_Home).Select(w => w.SSID).OrderBy(s => s));
        }

        [Fact]
        public void ConnectionPassOnReturningToTheAppRefreshesTheOpenWindowListAndEditor()
        {
            Stand.Join("127.0.0.3", _phone.Home.HomeKey);
            Phone.Menu("action_update");
            Phone.Tap("NavItemWindow");
            var list = Phone.View("recView");
            // Back from a system screen: the drawer's monitor makes its pass and rebuilds the list.
            Phone.Return();
            Assert.True(Phone.Until(() => Screen.Find("recView") is Android.Views.View v && v != list));

            // Editor opened while the window's connection is stored as lost: delete is offered
            // until the next pass finds the window.
            var con = WindowConnectionDatabase.GetDatabase().Get("E32D4E5F60");
            con.Active = false;
            WindowConnectionDatabase.GetDatabase().Actualizar(con);
            Phone.LongTap("recView", Row(VentanaDatabase.GetDatabase().Get("E32D4E5F60").Name));
            Assert.Contains("mnu_delete,", Screen.Describe());
            Phone.Return();
            Assert.True(Phone.Until(() => Screen.Describe().Contains("mnu_delete (disabled)")));
        }

        [Fact]
        public void WholeHomeResetGoesOnPastAWindowTheCloudNoLongerHas()
        {
            Stand.Join("127.0.0.3", _phone.Home.HomeKey);
            Stand.Join("127.0.0.2", _phone.Home.HomeKey);
            Phone.Menu("action_update");
            var schema = Modelo.Schema.SchemaDatabase.GetDatabase();
            Assert.True(Phone.Until(() => schema.GetAllByHome(_phone.Home.Id_Home).Count() == 2));
            var windows = schema.GetAllByHome(_phone.Home.Id_Home).ToList();
            Assert.True(new CyviZa.Administration.Reset.Reset_Window().setDo(clsEnvironment.Id, clsEnvironment.Pin, _phone.Home.Id_Home, windows[0].Id_Room, windows[0].Id_Window, Core.Operations.clsOperations.OP_RESET, DateTime.Now.ToString()).Ack);
            Phone.Tap("NavItemAjustes");
            Phone.Tap("panelreset");
            Phone.Tap("btnResetHome");
            Phone.Tap("positive");
            Assert.True(Phone.Until(() => Output.Any(l => l == "TOAST: " + Core.Errors.clsErrorCode.getErrorMessage(751))));
            Assert.Null(VentanaDatabase.GetDatabase().Get(windows[1].Id_Window));
        }

        [Fact]
        public void WholeHomeResetFromSettings()
        {
            Stand.Join("127.0.0.3", _phone.Home.HomeKey);
            Phone.Menu("action_update");
            Phone.Tap("NavItemAjustes");
            Phone.Tap("panelreset");
            Phone.Tap("btnResetHome");
            Phone.Tap("positive");
            Assert.True(Phone.Until(() => Toast(Resource.String.reset_home_done)));
            Assert.Null(Window(_phone.Home.Id_Home));
            Assert.Null((string)Stand.Device("127.0.0.3")["HomeToken"]);
            Assert.Null(VentanaDatabase.GetDatabase().Get("E32D4E5F60"));
        }
    }

    [Collection("Server")]
    public class SessionTests : IClassFixture<HomesPhone>
    {
        readonly HomesPhone _phone;

        public SessionTests(HomesPhone phone)
        {
            _phone = phone;
            Output.Take();
        }

        [Fact]
        public void SignedInWithRememberTheSessionIsRestoredAtStart()
        {
            while (Screen.Dialog != null) Phone.Back();
            Phone.Menu("action_logout");
            Assert.True(Phone.Until(() => Screen.Current is LoginActivity));
            Phone.Check("checkBoxCredenciales");
            HomesPhone.SignIn(_phone.User, _phone.Pass);
            Assert.True(Phone.Until(() => Screen.Current is DrawerActivityPrincipal));
            int id = clsEnvironment.Id;

            HomesPhone.Restart();
            Assert.True(Phone.Until(() => Screen.Current is DrawerActivityPrincipal && clsEnvironment.Home == _phone.Home.Id_Home, 30), Screen.Describe());
            Assert.Equal(id, clsEnvironment.Id);
            while (Screen.Dialog != null) Phone.Back();
            Phone.Menu("action_user");
            Assert.Contains(_phone.User, Screen.Describe());
        }
    }

    [Collection("Server")]
    public class LogoutTests : IClassFixture<HomesPhone>
    {
        readonly HomesPhone _phone;

        public LogoutTests(HomesPhone phone)
        {
            _phone = phone;
            Output.Take();
        }

        [Fact]
        public void BackOnTheLoginScreenAfterLoggingOutOrAtStartClosesTheApp()
        {
            while (Screen.Dialog != null) Phone.Back();
            Phone.Menu("action_logout");
            Assert.True(Phone.Until(() => Screen.Current is LoginActivity));
            Phone.Back();
            Assert.True(Phone.Until(() => Screen.Current == null), Screen.Describe());

            // Signed in without "Recordar", the user gets the login screen at the next start, and
            // Back there closes the app too.
            Screen.Launch();
            Assert.True(Phone.Until(() => Screen.Current is LoginActivity, 20), Screen.Describe());
            HomesPhone.SignIn(_phone.User, _phone.Pass);
            Assert.True(Phone.Until(() => Screen.Current is DrawerActivityPrincipal && clsEnvironment.Home > 0, 30));
            HomesPhone.Restart();
            Assert.True(Phone.Until(() => Screen.Current is LoginActivity, 20), Screen.Describe());
            Phone.Back();
            Assert.True(Phone.Until(() => Screen.Current == null), Screen.Describe());
        }
    }

    [Collection("Server")]
    public class PasswordTests : IClassFixture<HomesPhone>
    {
        readonly HomesPhone _phone;

        public PasswordTests(HomesPhone phone)
        {
            _phone = phone;
            Output.Take();
        }

        [Fact]
        public void PasswordChangedOnItsScreenLogsInAndTheOldOneIsRefused()
        {
            while (Screen.Dialog != null) Phone.Back();
            Phone.Tap("NavItemAjustes");
            Phone.Tap("panelAcceso");
            Phone.Type("txtPasswordAcceso", "Nueva2");
            Phone.Type("txtPasswordAcceso2", "Nueva2");
            Phone.Tap("btnSaveAcceso");
            Assert.True(Phone.Until(() => Output.Lines.Contains("TOAST: " + Apk.String(Resource.String.password_changed))), Screen.Describe());

            Phone.Menu("action_logout");
            Assert.True(Phone.Until(() => Screen.Current is LoginActivity));
            HomesPhone.SignIn(_phone.User, "Nueva2");
            Assert.True(Phone.Until(() => Screen.Current is DrawerActivityPrincipal && clsEnvironment.Home == _phone.Home.Id_Home, 30), Screen.Describe());
            Assert.False(new clsLogin().loginDo(_phone.User, _phone.Pass).Ack);
        }
    }

    [Collection("Server")]
    public class DeleteUserTests : IClassFixture<HomesPhone>
    {
        readonly HomesPhone _phone;

        public DeleteUserTests(HomesPhone phone)
        {
            _phone = phone;
            Output.Take();
        }

        [Fact]
        public void DeletedUserIsGoneFromServerAndPhone()
        {
            while (Screen.Dialog != null) Phone.Back();
            Phone.Menu("action_delete");
            Phone.Tap("positive");
            Assert.True(Phone.Until(() => Screen.Current is LoginActivity));
            Assert.Contains("TOAST: " + Apk.String(Resource.String.IDas_Sesion), Output.Lines);
            Assert.False(new clsLogin().loginDo(_phone.User, _phone.Pass).Ack);
            Assert.DoesNotContain(UsuarioDatabase.GetDatabase().GetAll().ToList(), u => u.User == _phone.User);
        }
    }
}
