using System;
using System.Linq;
using System.Threading.Tasks;
using Bralalia.Linkers.Ajustes.Configurador.Esp32;
using Bralalia.Services;
using Bralalia.Tests.Cloud;
using Core.Communications.Vinculation;
using Core.Environment;
using Core.Servicios.Globals;
using Modelo.Habitaciones;
using Modelo.Servicios;
using Modelo.Ventanas;
using Modelo.Viviendas;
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
    }
}
