using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using AndroidX.RecyclerView.Widget;
using Bralalia.Alarmas;
using Bralalia.Conditions;
using Bralalia.Habitaciones;
using Bralalia.Integration;
using Bralalia.Leave_Associates;
using Bralalia.Login;
using Bralalia.Services;
using Bralalia.Tests.Cloud;
using Bralalia.Ventanas;
using Bralalia.Viviendas;
using Core.Environment;
using CyviZa.Associate_User;
using CyviZa.Create_Home;
using CyviZa.Generate_Invitation;
using CyviZa.Login;
using CyviZa.Register;
using Modelo.Habitaciones;
using Modelo.Viviendas;
using StandIn;
using Xunit;
using Fragment = AndroidX.Fragment.App.Fragment;

namespace Bralalia.Tests.App
{
    // A fresh user signed in on the phone stand-in, with one home made on the server and synced
    // (the active home). Needs the server stand-in (stubs/start).
    public sealed class ScreensPhone
    {
        public readonly string User = Stand.NewUser(), Pass = "Secreta1";
        public readonly CyviZa.Create_Home.Remote_Data Home;

        public ScreensPhone()
        {
            var dir = Path.Combine(Path.GetTempPath(), "bralalia-screens-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            Apk.DataDir = dir;
            Environment.SetEnvironmentVariable("HOME", dir);
            PhoneFixture.OpenNewDatabases();
            typeof(SplashActivity).Assembly.GetType("Java.Interop.__TypeRegistrations", true)
                .GetMethod("RegisterPackages", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, null);
            Stand.Login(User, Pass);
            Home = new clsCreateHome().createDo(clsEnvironment.Id, clsEnvironment.Pin, "Casa");
            global::Firebase.Messaging.FirebaseMessagingService.Start();
            Screen.Launch();
            Phone.Until(() => Screen.Current is ConditionsActivity || Screen.Current is LoginActivity, 25);
            if (Screen.Current is ConditionsActivity) Phone.Tap("BtnAcept");
            Phone.Until(() => Screen.Current is LoginActivity, 20);
            Phone.Type("txtUsername", User);
            Phone.Type("txtPassword", Pass);
            Phone.Tap("btnLogin");
            Phone.Until(() => Screen.Current is DrawerActivityPrincipal && clsEnvironment.Home == Home.Id_Home, 30);
        }
    }

    [Collection("Server")]
    public class ScreensTests : IClassFixture<ScreensPhone>
    {
        readonly ScreensPhone _phone;

        public ScreensTests(ScreensPhone phone)
        {
            _phone = phone;
            Assert.True(Screen.Current is DrawerActivityPrincipal && phone.Home.Id_Home == clsEnvironment.Home, Screen.Describe());
            Phone.Menu("action_cover");
            Output.Take();
        }

        static DrawerActivityPrincipal Main => (DrawerActivityPrincipal)Screen.Current;

        // The visible screen of type T, nested screens included.
        static T Shown<T>() where T : Fragment
        {
            IEnumerable<Fragment> All(IList<Fragment> list) => list.Where(f => f.IsVisible).SelectMany(f => new[] { f }.Concat(All(f.ChildFragmentManager.Fragments)));
            return All(Main.SupportFragmentManager.Fragments).OfType<T>().LastOrDefault();
        }

        static bool Toast(int text) => Output.Any(l => l == "TOAST: " + Main.GetString(text));

        static List<string> Rows(RecyclerView list) => AlarmsAndSharingTests.Rows(list);

        [Fact]
        public void DrawerItemsOpenTheirScreensOnTheActiveHome()
        {
            Phone.Tap("NavItemRoom");
            Assert.NotNull(Shown<HabitacionesFragmentPrincipal>());
            var pager = (AndroidX.ViewPager.Widget.ViewPager)Phone.View("view_pager_habitaciones");
            Assert.Equal("Casa", pager.Adapter.GetPageTitle(pager.CurrentItem));
            Assert.NotNull(Shown<HabitacionesFragmentRecycler>());
            Phone.Tap("NavItemWindow");
            Assert.NotNull(Shown<VentanasFragmentPrincipal>());
            Phone.Tap("NavItemAlarm");
            Assert.NotNull(Shown<AlarmasFragmentPrincipal>());
            Assert.False(string.IsNullOrEmpty(((Android.Widget.TextView)Phone.View("txtAlarmState")).Text));
            Phone.Tap("NavItemInt");
            Assert.NotNull(Shown<AjustesIntegrationFragmentPrincipal>());
        }

        [Fact]
        public void HomeMadeInTheInsertScreenIsCreatedAndListed()
        {
            string name = "Casa " + Guid.NewGuid().ToString("N").Substring(0, 6);
            Phone.Tap("NavItemHome");
            Phone.Menu("actCrearCasSin");
            Phone.Type("txtInsertNombreCasa", name);
            Phone.Menu("actSaveMenuItem");

            Assert.True(Phone.Until(() => Shown<ViviendasFragmentRecycler>() != null && Shown<ViviendasFragmentInsertar>() == null));
            Assert.True(Toast(Resource.String.home_inserted_successfully));
            var home = ViviendaDatabase.GetDatabase().GetAll().ToList().Single(v => v.Name == name);
            Assert.Equal(name, Stand.Building(home.Id_Home).Name);
            Assert.Contains(Rows((RecyclerView)Phone.View("recView")), row => row.StartsWith(name));
        }

        [Fact]
        public void HomeEditedAndDeletedFromItsEditScreen()
        {
            var extra = new clsCreateHome().createDo(clsEnvironment.Id, clsEnvironment.Pin, "Otra");
            Phone.Menu("action_update");
            Phone.Tap("NavItemHome");
            var list = (RecyclerView)Phone.View("recView");
            int row = Rows(list).FindIndex(r => r.StartsWith("Otra"));
            list.GetChildAt(row).PerformLongClick();
            Looper.Settle();

            Phone.Type("txtInsertNombreCasa_Edit", "Playa");
            Phone.Menu("actSaveMenuItem");
            Assert.True(Phone.Until(() => Toast(Resource.String.home_successfully_modified)));
            Assert.Equal("Playa", Stand.Building(extra.Id_Home).Name);
            Assert.Equal("Playa", ViviendaDatabase.GetDatabase().Get(extra.Id_Home).Name);
            Assert.True(Phone.Until(() => Shown<ViviendasFragmentEditar>() == null));
            list = (RecyclerView)Phone.View("recView");
            row = Rows(list).FindIndex(r => r.StartsWith("Playa"));
            list.GetChildAt(row).PerformLongClick();
            Looper.Settle();

            Phone.Menu("actEliminarPerVoG");
            Phone.Tap("positive");
            Assert.True(Phone.Until(() => Toast(Resource.String.home_successfully_deleted)));
            Assert.Null(Stand.Building(extra.Id_Home));
            Assert.Null(ViviendaDatabase.GetDatabase().Get(extra.Id_Home));
            Assert.True(Phone.Until(() => Shown<ViviendasFragmentEditar>() == null));
            Assert.DoesNotContain(Rows((RecyclerView)Phone.View("recView")), r => r.StartsWith("Playa"));
        }

        [Fact]
        public void HomeGoneFromTheServerIsNotRenamedLocally()
        {
            var gone = new clsCreateHome().createDo(clsEnvironment.Id, clsEnvironment.Pin, "Vieja");
            Phone.Menu("action_update");
            Phone.Tap("NavItemHome");
            var list = (RecyclerView)Phone.View("recView");
            list.GetChildAt(Rows(list).FindIndex(r => r.StartsWith("Vieja"))).PerformLongClick();
            Looper.Settle();
            Assert.True(new CyviZa.Delete_Home.clsDeleteHome().deleteDo(clsEnvironment.Id, clsEnvironment.Pin, gone.Id_Home).Ack);

            Phone.Type("txtInsertNombreCasa_Edit", "Nueva");
            Phone.Menu("actSaveMenuItem");
            Assert.True(Phone.Until(() => Output.Any(l => l.StartsWith("TOAST:"))));
            Assert.False(Toast(Resource.String.home_successfully_modified));
            Assert.Equal("Vieja", ViviendaDatabase.GetDatabase().Get(gone.Id_Home).Name);
            Assert.NotNull(Shown<ViviendasFragmentEditar>());
        }

        [Fact]
        public void RoomMadeEditedAndDeletedOnTheRoomsScreen()
        {
            Phone.Tap("NavItemRoom");
            Phone.Menu("bottom_menu_device");
            Phone.Type("txtNombre", "Salon");
            Phone.Type("txtDescripcion", "Planta baja");
            Phone.Menu("bottom_menu_save_room_edit");
            Assert.True(Phone.Until(() => Toast(Resource.String.room_inserted_successfully)));
            Assert.True(Phone.Until(() => Shown<HabitacionesFragmentInsertar>() == null && Shown<HabitacionesFragmentRecycler>() != null));
            var room = Stand.Building(_phone.Home.Id_Home).Rooms.Select(r => r.Room).Single(r => r.Name == "Salon");
            var list = (RecyclerView)Phone.View("recView");
            int row = Rows(list).FindIndex(r => r.StartsWith("Salon"));
            Assert.True(row >= 0);

            list.GetChildAt(row).PerformLongClick();
            Looper.Settle();
            Phone.Type("txtNombre", "Cocina");
            Phone.Menu("bottom_menu_save_room_edit");
            Assert.True(Phone.Until(() => Toast(Resource.String.room_successfully_modified)));
            Assert.Equal("Cocina", Stand.Building(_phone.Home.Id_Home).Rooms.Single(r => r.Room.Id_Room == room.Id_Room).Room.Name);
            Assert.True(Phone.Until(() => Rows((RecyclerView)Phone.View("recView")).Any(r => r.StartsWith("Cocina"))));

            Phone.Menu("bottom_menu_device_delete_room");
            Phone.Tap("positive");
            Assert.True(Phone.Until(() => Toast(Resource.String.room_successfully_deleted)));
            Assert.DoesNotContain(Stand.Building(_phone.Home.Id_Home).Rooms, r => r.Room.Id_Room == room.Id_Room);
            Assert.False(HabitacionDatabase.GetDatabase().Exist(room.Id_Room, _phone.Home.Id_Home));
        }

        [Fact]
        public void WindowServicesTabsOpenForAWindow()
        {
            Stand.Join("127.0.0.3", _phone.Home.HomeKey);
            Phone.Menu("action_update");
            Phone.Tap("NavItemWindow");
            Phone.Pick("recView", 0);
            var services = Shown<ServicesFragmentPrincipal>();
            Assert.NotNull(services);
            Assert.Equal("E32D4E5F60", services.ventana.Id_Window);
            Assert.True(((Google.Android.Material.Tabs.TabLayout)Phone.View("Main_TabLayout")).TabCount > 0);
        }

        [Fact]
        public void AppInfoShowsThePhonesWifiMac()
        {
            Phone.Menu("app_info");
            Assert.Contains(" MAC: 3c:28:6d:5e:7f:90", Screen.Describe());
            Phone.Back();
        }

        [Fact]
        public void IntegrationCodeTabShowsAValidationCode()
        {
            Phone.Tap("NavItemInt");
            Phone.Menu("readRefresh");
            var code = (Android.Widget.TextView)Phone.View("TxtValidationCode");
            Assert.True(Phone.Until(() => !string.IsNullOrEmpty(code.Text)));
        }

        [Fact]
        public void OwnerSeesTheAssociatesList()
        {
            string guest = Stand.NewUser();
            new clsUserRegister().registerDo(new CyviZa.Temporally_Token.TToken().getToken(guest).Remote_Data.Token, "clave1");
            var g = new clsLogin().loginDo(guest, "clave1");
            var inv = new clsGenerateInvitation().generateDo(clsEnvironment.Id, clsEnvironment.Pin, _phone.Home.Id_Home);
            Assert.True(new clsAssociateUser().associateDo(g.Id_User, g.Pin, inv.Invitation).Ack);

            Phone.Menu("action_leave");
            Assert.NotNull(Shown<LeaveFragmentPrincipal>());
            Assert.Contains(guest, Rows((RecyclerView)Phone.View("recyclerViewLeave")));
        }
    }
}
