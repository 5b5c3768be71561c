using System;
using System.Collections.Generic;
using System.Linq;
using Bralalia.Tests.Cloud;
using Core.Communications.Vinculation;
using Core.Environment;
using Core.Operations;
using Modelo.Calibration;
using Modelo.Usuarios;
using StandIn;
using Xunit;

namespace Bralalia.Tests.App
{
    // A fresh phone signed in as a new user with one home; the tests join devices to it.
    public sealed class ServicesPhone : IDisposable
    {
        public readonly string User = Stand.NewUser(), Pass = "Secreta1";
        public readonly CyviZa.Create_Home.Remote_Data Home;

        public ServicesPhone()
        {
            PhoneFixture.Fresh();
            Stand.Login(User, Pass);
            Home = new CyviZa.Create_Home.clsCreateHome().createDo(clsEnvironment.Id, clsEnvironment.Pin, "Casa");
            Screen.Launch();
            Phone.Until(() => Screen.Current is Conditions.ConditionsActivity, 25);
            Phone.Tap("BtnAcept");
            Phone.Until(() => Screen.Current is Login.LoginActivity, 20);
            Phone.Type("txtUsername", User);
            Phone.Type("txtPassword", Pass);
            Phone.Tap("btnLogin");
            Phone.Until(() => Screen.Current is DrawerActivityPrincipal && clsEnvironment.Home == Home.Id_Home, 30);
        }

        public void Dispose()
        {
            Phone.Reset();
            UsuarioDatabase.GetDatabase().EliminarAll();
            clsEnvironment.reset();
        }
    }

    // The service screens of a window, a room and a home drive the device stand-ins
    // (state read back from GET /standin/devices) and show their readings.
    [Collection("Server")]
    public class ServicesTests : IClassFixture<ServicesPhone>
    {
        const string Remote = "127.0.0.2", Local = "127.0.0.3", Compact = "127.0.0.4";
        readonly ServicesPhone _phone;

        public ServicesTests(ServicesPhone phone)
        {
            _phone = phone;
            Assert.True(Screen.Current is DrawerActivityPrincipal, Screen.Describe());
            // Esp32 windows: one on another Wi-Fi (cloud only), one on the phone's Wi-Fi (local).
            Join(Remote, "MiWifi");
            Join(Local, Radio.Current.Joined);
            Phone.Menu("action_update");
            Output.Take();
        }

        void Join(string ip, string ssid)
        {
            clsVAssistant.clear();
            clsVAssistant.addWifi("aa:bb:cc:dd:ee:ff", ssid, "clave-wifi", false);
            clsEnvironment.Ip_Ap_Esp32 = ip;
            clsVAssistant.vinculationAp(null, _phone.Home.HomeKey);
        }

        int RoomId => Stand.Building(_phone.Home.Id_Home).Rooms.Single().Room.Id_Room;

        static string Id(string ip) => (string)Stand.Device(ip)["Id"];
        static double State(string ip, int op) => (double)Stand.Device(ip)["State"][op.ToString()];
        static double Stored(string ip) => Modelo.BlickState.BlickStateDatabase.GetDatabase().GetValue(Id(ip), clsOperations.OP_OSCILO_STATE);
        static bool Toast(int text) => Output.Any(l => l == "TOAST: " + Apk.String(text));
        static bool NoToast() => !Output.Any(l => l.StartsWith("TOAST:"));
        static string Text(string id) => ((Android.Widget.TextView)Phone.View(id)).Text;
        static string Img(string id) => Apk.Name("Drawable", ((Android.Widget.ImageView)Phone.View(id)).ImageResource) ?? "";

        // The window's name as listed (tests elsewhere may rename a device's window).
        string Name(string ip) => Stand.Building(_phone.Home.Id_Home).Rooms.SelectMany(r => r.Room.Windows).Single(w => w.Window.Id_Window == Id(ip)).Window.Name;

        void OpenWindow(string ip)
        {
            Phone.Tap("NavItemWindow");
            string id = Name(ip);
            int row = -1;
            Phone.Until(() =>
            {
                var list = (AndroidX.RecyclerView.Widget.RecyclerView)Phone.View("recView");
                row = Enumerable.Range(0, list.ChildCount).FirstOrDefault(k => Screen.Walk(list.GetChildAt(k)).OfType<Android.Widget.TextView>().Any(t => t.Text == id), -1);
                return row >= 0;
            }, 10);
            Assert.True(row >= 0, Screen.Describe());
            Phone.Pick("recView", row);
        }

        static void OpenRoom() { Phone.Tap("NavItemRoom"); Phone.Pick("recView", 0); }
        static void OpenHome() { Phone.Tap("NavItemHome"); Phone.Pick("recView", 0); }

        // Shows the tab of the services pager that holds the view id.
        static void Tab(string id)
        {
            var pager = (AndroidX.ViewPager.Widget.ViewPager)Phone.View("Main_ViewPager");
            for (int i = 0; i < pager.Adapter.Count && Screen.Find(id) == null; i++) Phone.Pick("Main_ViewPager", i);
        }

        [Fact]
        public void BlindRaisedLoweredAndStoppedFromWindowRoomAndHome()
        {
            OpenWindow(Local);
            Phone.Tap("controlUp");
            Assert.Equal(100, State(Local, 6));
            Phone.Tap("controlDown");
            Assert.Equal(0, State(Local, 6));
            Phone.Tap("controlStop");
            OpenWindow(Remote);
            Tab("controlUp");
            Phone.Tap("controlUp");
            Assert.Equal(100, State(Remote, 6));
            Assert.True(NoToast(), string.Join("\n", Output.Lines));

            OpenRoom();
            Tab("OffButton");
            Phone.Tap("OffButton");
            Assert.Equal(0, State(Local, 6) + State(Remote, 6));
            Phone.Tap("OnButton");
            Assert.Equal(200, State(Local, 6) + State(Remote, 6));
            Phone.Tap("StopButton");

            OpenHome();
            Tab("control_down");
            Phone.Tap("control_down");
            Assert.Equal(0, State(Local, 6) + State(Remote, 6));
            Phone.Tap("control_up");
            Assert.Equal(200, State(Local, 6) + State(Remote, 6));
            Phone.Tap("control_stop");
            Assert.True(NoToast(), string.Join("\n", Output.Lines));
        }

        [Fact]
        public void CompactBlindShowsThePositionItIsSentTo()
        {
            clsEnvironment.HexaToken = _phone.Home.MasterKey;
            clsEnvironment.Ip_Union = Compact;
            Assert.True(Bralalia.Linkers.Ajustes.LinkerUnion.startUnion("BralaLia Compact SSL", "MiWifi", "clave wifi"));
            Phone.Menu("action_update");
            OpenWindow(Compact);

            Phone.Tap("ControlUp");
            Assert.Equal(100, State(Compact, 6));
            Assert.True(Phone.Until(() => Img("ImgBlind").EndsWith("opened"), 12));
            Phone.Tap("ImgMiddle");
            Assert.Equal(50, State(Compact, 6));
            Assert.True(Phone.Until(() => Img("ImgBlind").EndsWith("middle"), 8));
            Phone.Tap("ControlDown");
            Assert.Equal(0, State(Compact, 6));
            Assert.True(Phone.Until(() => Img("ImgBlind").EndsWith("closed"), 8));
        }

        [Fact]
        public void LongPressOnStopPutsTheBlindInCalibrationMode()
        {
            OpenWindow(Local);
            Phone.LongTap("controlStop");
            Assert.True(Toast(Resource.String.CALIBRATION_MODE), string.Join("\n", Output.Lines));
        }

        [Fact]
        public void WindowOpenedAndClosedFromWindowRoomAndHome()
        {
            var room = RoomId;
            Assert.True(new CyviZa.Set_Services.clsSetServices().setDo(clsEnvironment.Id, clsEnvironment.Pin, _phone.Home.Id_Home, room, Id(Remote), "S5").Ack);
            // The room's screen stores the new state of each window of the room.
            Phone.Menu("action_update");
            OpenRoom();
            Tab("open_oscilo");
            foreach (var (button, value) in new[] { ("open_oscilo", 1.0), ("close_oscilo", 0.0) })
            {
                Phone.Tap(button);
                Assert.Equal((value, value), (Stored(Remote), Stored(Local)));
            }
            // The local window, closed, in a room of its own.
            int patio = new CyviZa.Create_Room.clsCreateRoom().createDo(clsEnvironment.Id, clsEnvironment.Pin, _phone.Home.Id_Home, "Patio", "").Id_Room;
            Assert.True(new CyviZa.Associate_Room.clsAssociateRoom().associateDo(clsEnvironment.Id, clsEnvironment.Pin, _phone.Home.Id_Home, patio, Id(Local)).Ack);
            new CyviZa.Remote_Actuator.Remote_Actuator().setDo(clsEnvironment.Id, clsEnvironment.Pin, _phone.Home.Id_Home, patio, Id(Local), clsOperations.OP_WINDOW_CLOSE, null, DateTime.Now.ToString());
            try
            {
                Phone.Menu("action_update");
                OpenWindow(Remote);
                Tab("openOscilo");
                Phone.Tap("openOscilo");
                Assert.Equal(1, State(Remote, 2));
                Assert.True(Toast(Resource.String.windows_opening));
                Phone.Tap("closeOscilo");
                Assert.Equal(0, State(Remote, 2));
                Assert.True(Toast(Resource.String.windows_closing));

                // The room's screen moves the windows of that room only.
                OpenRoom();
                Tab("open_oscilo");
                Phone.Tap("open_oscilo");
                Assert.Equal((1.0, 0.0), (State(Remote, 2), State(Local, 2)));
                Phone.Tap("close_oscilo");
                Assert.Equal(0, State(Remote, 2));

                OpenHome();
                Tab("open_oscilo");
                Phone.Tap("open_oscilo");
                Assert.Equal(1, State(Remote, 2));
                Phone.Tap("close_oscilo");
                Assert.Equal(0, State(Remote, 2));
            }
            finally
            {
                new CyviZa.Associate_Room.clsAssociateRoom().associateDo(clsEnvironment.Id, clsEnvironment.Pin, _phone.Home.Id_Home, room, Id(Local));
                new CyviZa.Delete_Room.clsDeleteRoom().deleteDo(clsEnvironment.Id, clsEnvironment.Pin, _phone.Home.Id_Home, patio);
                new CyviZa.Delete_Service.clsDeleteService().deleteDo(clsEnvironment.Id, clsEnvironment.Pin, _phone.Home.Id_Home, room, Id(Remote), "S5");
                Phone.Menu("action_update");
            }
        }

        // The image of the row of the list that names the window.
        static string RowImg(string list, string img, string name) => Screen.Walk(Phone.View(list)).OfType<Android.Views.ViewGroup>()
            .Where(g => g.ChildCount == 2 && Screen.Walk(g).OfType<Android.Widget.TextView>().Any(t => t.Text == name))
            .SelectMany(g => Screen.Walk(g)).OfType<Android.Widget.ImageView>().Where(v => v.Id == Apk.Id("Id", img))
            .Select(v => Apk.Name("Drawable", v.ImageResource)).FirstOrDefault();

        [Fact]
        public void OpeningStateShownOnWindowRoomAndHome()
        {
            Assert.True(new CyviZa.Remote_Actuator.Remote_Actuator().setDo(clsEnvironment.Id, clsEnvironment.Pin, _phone.Home.Id_Home, RoomId, Id(Local), clsOperations.OP_WINDOW_OPEN, null, DateTime.Now.ToString()).Ack);
            string name = Name(Local);
            OpenWindow(Local);
            Tab("Window");
            Assert.True(Phone.Until(() => Img("Window") == "right_service_logo", 10));
            OpenRoom();
            Tab("imgenable");
            Assert.True(Phone.Until(() => RowImg("isFragment_apertura_list2", "imgenable", name) == "window1_open", 10));
            OpenHome();
            Tab("btnImagenVentana");
            Assert.True(Phone.Until(() => RowImg("isFragment_apertura_home_list", "btnImagenVentana", name) == "window1_open", 10));
            new CyviZa.Remote_Actuator.Remote_Actuator().setDo(clsEnvironment.Id, clsEnvironment.Pin, _phone.Home.Id_Home, RoomId, Id(Local), clsOperations.OP_WINDOW_CLOSE, null, DateTime.Now.ToString());
        }

        // Turns the lock tab's switch on and presses the lock.
        static void Lock(string swtch, string button)
        {
            Tab(button);
            Phone.Check(swtch);
            Phone.Tap(button);
        }

        [Fact]
        public void LockClosesS8WindowsFromWindowRoomAndHome()
        {
            // Remote offers S8 in devices.json; Local offers it for this test.
            var room = RoomId;
            void OpenBoth() { foreach (string ip in new[] { Local, Remote }) new CyviZa.Remote_Actuator.Remote_Actuator().setDo(clsEnvironment.Id, clsEnvironment.Pin, _phone.Home.Id_Home, room, Id(ip), clsOperations.OP_WINDOW_OPEN, null, DateTime.Now.ToString()); }
            Assert.True(new CyviZa.Set_Services.clsSetServices().setDo(clsEnvironment.Id, clsEnvironment.Pin, _phone.Home.Id_Home, room, Id(Local), "S8").Ack);
            try
            {
                Phone.Menu("action_update");
                OpenBoth();
                OpenWindow(Local);
                Lock("switch_control", "img_control_open_lock");
                Assert.Equal(0, State(Local, 2));
                OpenWindow(Remote);
                Lock("switch_control", "img_control_open_lock");
                Assert.Equal(0, State(Remote, 2));

                OpenBoth();
                OpenRoom();
                Lock("switch_control", "img_control_open_lock");
                Assert.Equal(0, State(Local, 2) + State(Remote, 2));

                OpenBoth();
                OpenHome();
                Lock("switchcontrol", "ControlOpenLock");
                Assert.Equal(0, State(Local, 2) + State(Remote, 2));
            }
            finally
            {
                new CyviZa.Delete_Service.clsDeleteService().deleteDo(clsEnvironment.Id, clsEnvironment.Pin, _phone.Home.Id_Home, room, Id(Local), "S8");
                Phone.Menu("action_update");
            }
        }

        [Fact]
        public void HomeOpeningListShowsAWindowOpenedElsewhere()
        {
            string name = Name(Local);
            OpenHome();
            Tab("btnImagenVentana");
            foreach (var (op, img) in new[] { (clsOperations.OP_WINDOW_CLOSE, "window1_close"), (clsOperations.OP_WINDOW_OPEN, "window1_open") })
            {
                new CyviZa.Remote_Actuator.Remote_Actuator().setDo(clsEnvironment.Id, clsEnvironment.Pin, _phone.Home.Id_Home, RoomId, Id(Local), op, null, DateTime.Now.ToString());
                Assert.True(Phone.Until(() => RowImg("isFragment_apertura_home_list", "btnImagenVentana", name) == img, 12), img);
            }
            new CyviZa.Remote_Actuator.Remote_Actuator().setDo(clsEnvironment.Id, clsEnvironment.Pin, _phone.Home.Id_Home, RoomId, Id(Local), clsOperations.OP_WINDOW_CLOSE, null, DateTime.Now.ToString());
        }

        [Fact]
        public void EssentialBlindCalibrationStartsEndsAndResets()
        {
            OpenWindow(Local);
            Phone.Tap("calibrationStart");
            Assert.False(CalibrationDatabase.GetDatabase().Get(Id(Local)).Calibrated);
            Phone.Tap("calibrationEnd");
            Assert.True(CalibrationDatabase.GetDatabase().Get(Id(Local)).Calibrated);
            Phone.Tap("calibrationReset");
            Assert.False(CalibrationDatabase.GetDatabase().isCalibrated(Id(Local)));
        }

        // The window, room and home screens of one sensor each show what the device reads.
        void Readings(string[] window, string[] room, string[] home, params int[] ops)
        {
            string[] want = ops.Select(op => State(Remote, op).ToString(System.Globalization.CultureInfo.InvariantCulture)).ToArray();
            bool Shows(string[] ids) => ids.Select(Text).SequenceEqual(want);
            OpenWindow(Remote);
            Tab(window[0]);
            Assert.True(Phone.Until(() => Shows(window), 12), Screen.Describe());
            OpenRoom();
            Tab(room[0]);
            Assert.True(Phone.Until(() => Shows(room), 12), Screen.Describe());
            OpenHome();
            Tab(home[0]);
            Assert.True(Phone.Until(() => Shows(home), 12), Screen.Describe());
        }

        [Fact]
        public void LightLevelShownOnWindowRoomAndHome() =>
            Readings(new[] { "txtServicesLight" }, new[] { "txtLight" }, new[] { "txtLight" }, 57);

        [Fact]
        public void TemperatureAndHumidityShownOnWindowRoomAndHome() =>
            Readings(new[] { "txtServicesTemp", "txtServicesHumidity" }, new[] { "txtTemperatura", "txtHumedad" }, new[] { "tv_temperatura_sala", "tv_humedad_sala" }, 4, 5);

        [Fact]
        public void Co2AndVocShownOnWindowRoomAndHome()
        {
            Readings(new[] { "txtServicesCo2", "txtServicesCo2Voc" }, new[] { "txtCo2", "tvVoc" }, new[] { "txtMostrarCo2", "txtMostrarCo2Voc" }, 58, 59);

            // The window's VOC bands, from the best to the worst.
            var co2 = new Bralalia.Services.Window.Co2.ServicesFragmentCo2 { tvVocStateBar = new Android.Widget.TextView(Screen.Current) };
            foreach (var (voc, label) in new[] { (100, Resource.String.servicesVoc_excelente), (200, Resource.String.servicesVoc_bueno), (400, Resource.String.servicesVoc_aceptable), (500, Resource.String.servicesVoc_contaminado) })
            {
                co2.selectVocColor(voc);
                Assert.Equal(Apk.String(label), co2.tvVocStateBar.Text);
            }
        }

        [Fact]
        public void SensorPushIsShownOnTheWindow()
        {
            Phone.Push(new Dictionary<string, string> { ["title"] = "sensor", ["body"] = Id(Remote) + ";4,30.5;5,60;" });
            OpenWindow(Remote);
            Tab("txtServicesTemp");
            Assert.Equal("30.5", Text("txtServicesTemp"));
            Assert.Equal("60", Text("txtServicesHumidity"));

            // The last reading needs no ';' after it.
            Phone.Push(new Dictionary<string, string> { ["title"] = "sensor", ["body"] = Id(Remote) + ";4,31.5;5,61" });
            OpenWindow(Remote);
            Tab("txtServicesTemp");
            Assert.Equal("31.5", Text("txtServicesTemp"));
            Assert.Equal("61", Text("txtServicesHumidity"));
        }

        [Fact]
        public void PushWithoutTitleIsShownAsANotification()
        {
            Phone.Push(new Dictionary<string, string> { ["body"] = "Hola sin titulo" });
            Assert.Contains(Output.Lines, l => l.StartsWith("NOTIFICATION: ") && l.EndsWith("Hola sin titulo"));
        }
    }
}
