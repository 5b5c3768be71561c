using System.Linq;
using Core.Environment;
using CyviZa.Notifications.Delete;
using CyviZa.Notifications.Refresh;
using CyviZa.Notifications.Register;
using CyviZa.OAuth2.Delete_Connection;
using CyviZa.OAuth2.Get_Connections;
using CyviZa.OAuth2.Validation_Code;
using CyviZa.Wifis.Add;
using CyviZa.Wifis.Delete;
using CyviZa.Wifis.Get;
using Xunit;

namespace Bralalia.Tests.Cloud
{
    [Collection("Server")]
    public class ServiceTests
    {
        [Fact]
        public void NotificationTokenRegisteredRefreshedAndDeleted()
        {
            var l = Stand.Login();
            Assert.True(new clsRegisterNotification().registerDo(l.Id_User, l.Pin, "tok-a-" + l.Id_User, "android").Ack);
            Assert.True(new clsRefreshNotification().refreshDo(l.Id_User, l.Pin, "tok-b-" + l.Id_User, "tok-a-" + l.Id_User, "android").Ack);
            // The refresh sent the new token: it is the one the user can delete.
            Assert.True(new clsDeleteNotification().deleteDo(l.Id_User, l.Pin, "tok-b-" + l.Id_User, "android").Ack);
        }

        [Fact]
        public void OAuth2ValidationConnectionsAndDelete()
        {
            var l = Stand.Login();
            var h = Stand.Home("Casa OAuth");
            var code = new clsValidationCode().createDo(l.Pin, h.Id_Home);
            Assert.True(code.Ack);
            Assert.Equal(h.Id_Home, code.Id_Home);

            var c = new clsGetConnections().getDo(l.Pin).Connection_Data.Single();
            Assert.Equal(code.Code, c.Authorization_Code);

            Assert.True(new clsDeleteConnection().createDo(l.Pin, code.Code).Ack);
            Assert.Empty(new clsGetConnections().getDo(l.Pin).Connection_Data);
        }

        [Fact]
        public void WifisAddGetDeleteForAHomeThatIsNotTheActiveOne()
        {
            var l = Stand.Login();
            var first = Stand.Home("Primera");
            var second = Stand.Home("Segunda");   // now the active home
            Assert.True(new clsAddWifi().add(l.Pin, first.Id_Home, "WifiUno", "11:22:33:44:55:66", "DEV1").Ack);
            Assert.True(new clsAddWifi().add(l.Pin, second.Id_Home, "WifiDos", "66:55:44:33:22:11", "DEV2").Ack);

            // Each home gets its own list, whichever home is active (clsSchemaGet asks once per home).
            Assert.Equal("DEV1", new clsGetWifis().get(l.Pin, first.Id_Home).Wifi_Data.Single().DeviceId);
            Assert.Equal("WifiDos", new clsGetWifis().get(l.Pin, second.Id_Home).Wifi_Data.Single().Ssid);

            Assert.True(new clsDeleteWifi().delete(l.Id_User, l.Pin, first.Id_Home, "WifiUno", "11:22:33:44:55:66", "DEV1").Ack);
            Assert.Empty(new clsGetWifis().get(l.Pin, first.Id_Home).Wifi_Data);

            // A network name with characters that a query string reserves is stored whole.
            Assert.True(new clsAddWifi().add(l.Pin, first.Id_Home, "Casa & Co #2", "11:22:33:44:55:66", "DEV1").Ack);
            Assert.Equal("Casa & Co #2", new clsGetWifis().get(l.Pin, first.Id_Home).Wifi_Data.Single().Ssid);
        }

        [Fact]
        public void UserConnectedDisconnectedAndStates()
        {
            var l = Stand.Login();
            var h = Stand.Home();
            Assert.True(new CyviZa.User_Connected.User_Connected().setDo(l.Id_User, l.Pin, h.Id_Home, "13/12/2026 10:00:00").Ack);
            var on = new CyviZa.Get_User_Connected.Get_User_Connected().getDo(l.Id_User, l.Pin, h.Id_Home);
            Assert.True(on.Active);
            Assert.Equal("13/12/2026 10:00:00", on.Date);

            Assert.True(new CyviZa.User_Disconnected.User_Disconnected().setDo(l.Id_User, l.Pin, h.Id_Home, "13/12/2026 11:00:00").Ack);
            Assert.False(new CyviZa.Get_User_Connected.Get_User_Connected().getDo(l.Id_User, l.Pin, h.Id_Home).Active);

            // Both calls go to the port that clsEnvironment names, as the connection does; nothing answers there here.
            int port = clsEnvironment.Port;
            clsEnvironment.Port = 1;
            try
            {
                Assert.NotEqual(true, new CyviZa.User_Disconnected.User_Disconnected().setDo(l.Id_User, l.Pin, h.Id_Home, "13/12/2026 12:00:00")?.Ack);
                Assert.NotEqual(true, new CyviZa.Get_User_Connected.Get_User_Connected().getDo(l.Id_User, l.Pin, h.Id_Home)?.Ack);
            }
            finally { clsEnvironment.Port = port; }
        }
    }
}
