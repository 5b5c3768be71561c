using System.Linq;
using Core.Environment;
using Core.Operations;
using CyviZa.Associate_Room;
using CyviZa.Create_Room;
using CyviZa.Delete_Service;
using CyviZa.Delete_Window;
using CyviZa.Get_Services;
using CyviZa.Home_Connection;
using CyviZa.Ifjj;
using CyviZa.Last_Update;
using CyviZa.Remote_Multisensor;
using CyviZa.Remote_Sensor;
using CyviZa.Remote_Sensor_Home;
using CyviZa.Remote_Sensor_Room;
using CyviZa.Remote_Sensor_Window;
using CyviZa.Set_Services;
using CyviZa.Update_Window;
using Xunit;

namespace Bralalia.Tests.Cloud
{
    [Collection("Server")]
    public class WindowTests
    {
        const string Ip = "127.0.0.2";

        // A logged-in user with a home that holds the device at Ip as its window.
        static (CyviZa.Login.Remote_Data User, int Home, int Room, string Window) Setup()
        {
            var l = Stand.Login();
            var h = Stand.Home();
            Stand.Join(Ip, h.HomeKey);
            var room = Stand.Building(h.Id_Home).Rooms.Single().Room;
            return (l, h.Id_Home, room.Id_Room, room.Windows.Single().Window.Id_Window);
        }

        [Fact]
        public void ActuatorsChangeTheStateThatSensorsReport()
        {
            var (l, h, r, w) = Setup();
            Assert.Equal(Ip, Stand.Building(h).Rooms[0].Room.Windows[0].Window.Ip);

            new CyviZa.Remote_Actuator.Remote_Actuator().setDo(l.Id_User, l.Pin, h, r, w, clsOperations.OP_UP, null, "hoy");
            var win = new clsRemoteSensorWindow().getDo(l.Id_User, l.Pin, h, r, w, "6");
            Assert.Equal(100, win.Sensor_Data.Single().Sensors.Single().Value);

            new CyviZa.Remote_Actuator.Remote_Actuator().setDo(l.Id_User, l.Pin, h, r, null, clsOperations.OP_DOWN, null, "hoy");
            var room = new clsRemoteSensorRoom().getDo(l.Id_User, l.Pin, h, r, "6,4");
            Assert.Equal(0, room.Sensor_Data.Single().Sensors.First(s => s.Op == clsOperations.OP_POSITION_BLIND).Value);
            Assert.Equal(2, room.Sensor_Data.Single().Sensors.Length);

            new CyviZa.Remote_Actuator.Remote_Actuator().setDo(l.Id_User, l.Pin, h, 0, null, clsOperations.OP_WINDOW_OPEN, null, "hoy");
            Assert.Equal(1, new clsRemoteSensorHome().getDo(l.Id_User, l.Pin, h, "2").Sensor_Data.Single().Sensors.Single().Value);
            Assert.Equal(1, new clsRemoteSensor().getDo(l.Id_User, l.Pin, h, clsOperations.OP_APERTURA, w).Value);
            var multi = new clsRemoteMultisensor().getDo(l.Id_User, l.Pin, h, clsOperations.OP_APERTURA, w + ",NOEXISTE");
            Assert.Equal(1, multi.Windows_Success_Data.Single().Value);
            Assert.Equal("NOEXISTE", multi.Windows_Failure_Data.Single().Id_Window);
            Assert.Equal(1.0, (double)Stand.Device(Ip)["State"]["2"]);
        }

        [Fact]
        public void WindowEditServicesConnectionsAndDelete()
        {
            var (l, h, r, w) = Setup();
            Assert.True(new clsUpdateWindow().updateDo(l.Id_User, l.Pin, h, r, w, "Ventana norte", "dormitorio").Ack);
            var r2 = new clsCreateRoom().createDo(l.Id_User, l.Pin, h, "Dormitorio", "").Id_Room;
            Assert.True(new clsAssociateRoom().associateDo(l.Id_User, l.Pin, h, r2, w).Ack);
            var moved = Stand.Building(h).Rooms.Single(x => x.Room.Id_Room == r2).Room.Windows.Single().Window;
            Assert.Equal("Ventana norte", moved.Name);

            Assert.True(new clsSetServices().setDo(l.Id_User, l.Pin, h, r2, w, "S9").Ack);
            Assert.Contains("S9", new clsGetServices().getDo(l.Id_User, l.Pin, h, r2, w).Services);
            Assert.True(new clsDeleteService().deleteDo(l.Id_User, l.Pin, h, r2, w, "S9").Ack);
            Assert.DoesNotContain("S9", new clsGetServices().getDo(l.Id_User, l.Pin, h, r2, w).Services);

            Assert.Equal(w, new clsLastUpdate().getDo(l.Id_User, l.Pin, h, r2, w).Id_Window);
            Assert.Equal(w, new CyviZa.Window_Connected.Window_Connected().getDo(l.Id_User, l.Pin, h, r2, w).Window_Data.Single().Id_Window);
            Assert.Equal(Ip, new HomeConnection().connections(l.Id_User, l.Pin, h).Window_Data.Single().Ip);
            var ifjj = new clsIfjj().getDo(l.Id_User, l.Pin, h, w);
            Assert.True(ifjj.Ack);
            Assert.True(ifjj.Idl_Session.Length >= 8);

            Assert.True(new clsDeleteWindow().deleteDo(l.Id_User, l.Pin, h, r2, w).Ack);
            Assert.Empty(Stand.Building(h).Rooms.SelectMany(x => x.Room.Windows));
        }
    }
}
