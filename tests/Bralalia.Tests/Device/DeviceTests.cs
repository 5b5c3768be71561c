using System.Linq;
using Bralalia.Tests.Cloud;
using Core.Communications;
using Core.Communications.Vinculation;
using Core.Environment;
using Core.Services;
using CyviZa.Remote_Sensor_Window;
using Modelo.Ifjj;
using Modelo.Ventanas;
using Xunit;

namespace Bralalia.Tests.Device
{
    [Collection("Server")]
    public class DeviceTests
    {
        [Fact]
        public void BlindCommandsSentLocallyChangeTheStateThatIsRead()
        {
            var l = Stand.Login();
            var h = Stand.Home();
            Stand.Join("127.0.0.2", h.HomeKey);
            var room = Stand.Building(h.Id_Home).Rooms.Single().Room;
            var w = room.Windows.Single().Window;
            var window = new VentanaTable { Id_Window = w.Id_Window, Ip = w.Ip, Id_Home = h.Id_Home, Name = w.Name };
            IfjjDatabase.GetDatabase().truncate();   // sessions cached by earlier runs belong to another server

            Assert.True(new Bajar(h.Id_Home, room.Id_Room, window, true).run());
            Assert.Equal(0.0, (double)Stand.Device(w.Ip)["State"]["6"]);
            Assert.True(new Subir(h.Id_Home, room.Id_Room, window, true).run());
            // The device and the cloud report the same state.
            var read = new clsRemoteSensorWindow().getDo(l.Id_User, l.Pin, h.Id_Home, room.Id_Room, w.Id_Window, "6");
            Assert.Equal(100, read.Sensor_Data.Single().Sensors.Single().Value);
            var state = new clsCommunication().getState(window, 6, "r-1");
            Assert.Equal("r-1", state.Id_Request);
            Assert.True(state.State);

            // No device at the address: the send fails after its retry.
            window.Ip = "127.0.0.9";
            var up = new Subir(h.Id_Home, room.Id_Room, window, true);
            Assert.False(up.run());
            Assert.Equal(Core.Errors.clsErrorCode.getErrorMessage(753), up.Error_Message);
        }

        [Fact]
        public void Esp32AccessPointJoinDeliversTokenAndWifi()
        {
            Stand.Login();
            var h = Stand.Home();
            clsVAssistant.clear();
            clsVAssistant.addWifi("aa:bb:cc:dd:ee:01", "Casa-5G", "clave wifi", false);
            clsEnvironment.Ip_Ap_Esp32 = "127.0.0.3";
            Assert.True(clsVAssistant.vinculationAp(clsEnvironment.Ip_Ap_Esp32, clsEnvironment.HomeToken));

            var d = Stand.Device("127.0.0.3");
            Assert.Equal(h.HomeKey, (string)d["HomeToken"]);
            Assert.Equal("Casa-5G", (string)d["Ssid"]);
            Assert.Equal("clave wifi", (string)d["Psk"]);
            var window = Stand.Building(h.Id_Home).Rooms.Single().Room.Windows.Single().Window;
            Assert.Equal((string)d["Id"], window.Id_Window);
            Assert.Equal("127.0.0.3", window.Ip);
        }
    }
}
