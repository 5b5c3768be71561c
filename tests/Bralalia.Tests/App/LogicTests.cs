using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using Bralalia.Linkers.Ajustes.Configurador.Esp32;
using Bralalia.Linkers.Habitaciones.Insertar;
using Bralalia.Linkers.Window.Editar.Reset;
using Bralalia.Services;
using Bralalia.Tests.Cloud;
using Core.Alarms;
using Core.Communications.Vinculation;
using Core.Environment;
using Core.Servicios.Globals;
using Modelo.Alarmas;
using Modelo.Habitaciones;
using Modelo.Schema;
using Modelo.Servicios;
using Modelo.Ventanas;
using Modelo.Viviendas;
using Pulse.Core.Communication;
using Xunit;

namespace Bralalia.Tests.App
{
    [Collection("Server")]
    public class LogicTests
    {
        static readonly Random Rnd = new Random();

        // Stores the catalogue entries of the codes as clsSchemaGet does after a sync.
        static void AddServices(string Id_Window, int Id_Home, int Room_Code, params string[] Codes)
        {
            foreach (string Code in Codes)
            {
                ServiceTable e = new clsServicios().getServiceElements(Code);
                ServicioDatabase.GetDatabase().Insertar(new ServicioTable
                {
                    Id_Window = Id_Window, Id_Service = Code, Id_Home = Id_Home, Room_Code = Room_Code,
                    Img_Servicio = e.Img_Service, Img2_Servicio = e.Img_Service2, Nombre_Servicio = e.Name,
                    Activo = Convert.ToInt32(e.Active), Visible = Convert.ToInt32(e.Visible), Grupo = e.Group,
                    Element = e.Element, Id = e.Id, Title = e.Title, Orden = e.Order, GroupFragment = e.GroupFragment
                });
            }
        }

        [Fact]
        public void ServiceTabsFollowTheServiceIdTheDeviceAndTheLevel()
        {
            int home = Rnd.Next(100000, 900000), room = Rnd.Next(100000, 900000);
            var esp32 = new VentanaTable { Id_Window = "E32" + Guid.NewGuid().ToString("N").Substring(0, 7) };
            var compact = new VentanaTable { Id_Window = "CPT" + Guid.NewGuid().ToString("N").Substring(0, 6) };
            AddServices(esp32.Id_Window, home, room, "S1", "S3", "S8");
            AddServices(compact.Id_Window, home, room, "S3");

            // Tabs in catalogue order: S3 (1), S1 (2), S8 (6, the lock).
            var s = new clsService(esp32);
            Assert.Equal(3, s.numTabs());
            Assert.IsType<Bralalia.Services.Window.Essential.Persiana.ServicesFragmentPersiana>(s.getFragmentService(0, esp32));
            Assert.IsType<Bralalia.Services.Window.Apertura.ServicesFragmentApertura>(s.getFragmentService(1, esp32));
            Assert.Equal("ServicesFragmentCerradura", s.getFragmentService(2, esp32).GetType().Name);
            Assert.IsType<Bralalia.Services.Window.Compact.Persiana.ServicesFragmentPersiana>(new clsService(compact).getFragmentService(0, compact));

            var h = new ViviendaTable { Id_Home = home };
            Assert.IsType<Bralalia.Services.Home.Compact.Persiana.ServicesFragmentPersianaHome>(new clsService(h).getFragmentServiceHome(0, h));
            Assert.IsType<Bralalia.Services.AperturaHomeService.Apertura.ServicesFragmentAperturaHome>(new clsService(h).getFragmentServiceHome(1, h));

            // A room without services still gets one page: the "no services" one.
            var empty = new HabitacionTable { Id_Home = home, Id_Room = room + 1 };
            var r = new clsService(empty);
            Assert.Equal(0, r.numTabs());
            Assert.IsType<Bralalia.Services.Home.None.ServicesRoomFragmentNone>(r.getFragmentServiceRoom(0, empty));

            ServicioDatabase.GetDatabase().deleteHome(home);
        }

        [Fact]
        public void RoomInsertStoresTheServersRoomLocally()
        {
            Stand.Login();
            int h = Stand.Home().Id_Home;
            HabitacionDatabase.GetDatabase().deleteHome(h);

            Assert.True(LinkerRoomInsertar.insertDo("Cocina", "planta baja"));
            var server = Stand.Building(h).Rooms.Select(x => x.Room).Single(x => x.Name == "Cocina");
            var local = HabitacionDatabase.GetDatabase().GetAllByVivienda(h, clsEnvironment.Id).ToList().Single(x => x.Name == "Cocina");
            Assert.Equal(server.Id_Room, local.Id_Room);
            Assert.Equal("planta baja", local.Description);

            clsEnvironment.Pin = "no-es-el-pin";
            Assert.False(LinkerRoomInsertar.insertDo("Baño", ""));
            Assert.NotNull(LinkerRoomInsertar.Error_Message);
            Assert.Single(HabitacionDatabase.GetDatabase().GetAllByVivienda(h, clsEnvironment.Id).ToList(), x => x.Name == "Cocina");
        }

        [Fact]
        public async Task Esp32LinkingSendsTheHomeTokenOnTheApAndOnTheHomeNetwork()
        {
            Stand.Login();
            var hk = Stand.Home();
            clsVAssistant.clear();
            clsVAssistant.addWifi("aa:bb:cc:dd:ee:ff", "MiWifi", "clave-wifi", false);
            LinkerUnionEsp32.LinkControl.clear();

            // On the device's access point: token and home Wi-Fi to the AP address.
            clsEnvironment.Ip_Ap_Esp32 = "127.0.0.3";
            Assert.True(await LinkerUnionEsp32.localRequest(true));
            Assert.Equal(hk.HomeKey, (string)Stand.Device("127.0.0.3")["HomeToken"]);
            Assert.Equal("MiWifi", (string)Stand.Device("127.0.0.3")["Ssid"]);

            // On the home network: smart config finds the devices, each one gets the token.
            LinkerUnionEsp32.LinkControl.clear();
            Assert.True(await LinkerUnionEsp32.execute());
            Assert.True(await LinkerUnionEsp32.localRequest(false));
            int found = Modelo.Device.DeviceDatabase.GetDatabase().getHome(hk.Id_Home).Count();
            Assert.True(found > 0);
            Assert.Equal(found, LinkerUnionEsp32.LinkControl.get().Count(i => i.Connection));
            Assert.Equal(hk.HomeKey, (string)Stand.Device("127.0.0.2")["HomeToken"]);
        }

        [Fact]
        public void WindowResetForgetsTheWindowOnceTheServerAcknowledges()
        {
            var l = Stand.Login();
            var hk = Stand.Home();
            Stand.Join("127.0.0.2", hk.HomeKey);
            var room = Stand.Building(hk.Id_Home).Rooms.Single().Room;
            var w = new VentanaTable { Id_Window = room.Windows.Single().Window.Id_Window, Id_Home = hk.Id_Home, Ip = "127.0.0.2" };
            // The rows a sync leaves for the window.
            foreach (var old in SchemaDatabase.GetDatabase().Get(w.Id_Window).ToList()) SchemaDatabase.GetDatabase().Eliminar(old);
            VentanaDatabase.GetDatabase().Eliminar(w);
            VentanaDatabase.GetDatabase().Insertar(w);
            SchemaDatabase.GetDatabase().Insertar(new SchemaTable { Id_Home = hk.Id_Home, Id_Room = room.Id_Room, Id_User = l.Id_User, Id_Window = w.Id_Window });

            Assert.True(LinkerWindowReset.reset_Do(w), LinkerWindowReset.Error_Message);
            Assert.False(VentanaDatabase.GetDatabase().Existe(w.Id_Window));
            Assert.False(SchemaDatabase.GetDatabase().Existe(w.Id_Window));
            Assert.Null((string)Stand.Device("127.0.0.2")["HomeToken"]);
        }

        [Fact]
        public void AlarmOnStoresTheHomeAlarmScanReportsOnlyAlertsAndOffRemovesIt()
        {
            var l = Stand.Login();
            var hk = Stand.Home();
            Stand.Join("127.0.0.2", hk.HomeKey);
            int h = hk.Id_Home;
            var alarm = new clsAlarm();
            foreach (var a in AlarmaDatabase.GetDatabase().GetAll().ToList()) AlarmaDatabase.GetDatabase().Eliminar(a);

            Assert.True(alarm.Activation());
            Assert.True(AlarmaDatabase.GetDatabase().Exist(h));

            // Opening state 0 for every window: nothing to report is null, not an empty list.
            var w = Stand.Building(h).Rooms.Single().Room;
            new CyviZa.Remote_Actuator.Remote_Actuator().setDo(l.Id_User, l.Pin, h, w.Id_Room, w.Windows.Single().Window.Id_Window, 54, null, "hoy");
            Assert.Null(alarm.scanAlarm(h, l.Id_User, l.Pin));
            new CyviZa.Remote_Actuator.Remote_Actuator().setDo(l.Id_User, l.Pin, h, w.Id_Room, w.Windows.Single().Window.Id_Window, 53, null, "hoy");
            Assert.Equal(w.Windows.Single().Window.Id_Window, alarm.scanAlarm(h, l.Id_User, l.Pin).Single().Alert.Id_Window);

            Assert.True(alarm.DeActivation());
            Assert.False(AlarmaDatabase.GetDatabase().Exist(h));
        }

        [Fact]
        public void CompactPageGetsTheWifiByGetAndByPost()
        {
            var listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:18099/");
            listener.Start();
            string seen = null;
            Task server = Task.Run(() =>
            {
                for (int i = 0; i < 2; i++)
                {
                    var c = listener.GetContext();
                    seen = c.Request.HttpMethod + " " + c.Request.Url.PathAndQuery + " " + new StreamReader(c.Request.InputStream).ReadToEnd();
                    c.Response.StatusCode = i == 0 ? 200 : 500;
                    c.Response.Close();
                }
            });

            var get = new clsHttpGet();
            Assert.False(get.loadURL("device.example/firstset.cgi"));
            Assert.True(get.loadURL("http://127.0.0.1:18099/firstset.cgi?SSID=Mi%20Wifi"));
            Assert.True(get.sendGet());
            Assert.StartsWith("GET /firstset.cgi?SSID=Mi%20Wifi", seen);

            var post = new clsHttpGet();
            post.loadURL("http://127.0.0.1:18099/firstset.html");
            Assert.False(post.sendPost("Mi Wifi", "cl@ve&1"));
            Assert.Contains("SSID=Mi%20Wifi&PWD=cl%40ve%261", seen);
            listener.Stop();
        }
    }
}
