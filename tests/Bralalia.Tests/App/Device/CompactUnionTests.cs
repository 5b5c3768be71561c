using System.Linq;
using Bralalia.Linkers.Ajustes;
using Bralalia.Tests.Cloud;
using Core.Environment;
using Xunit;

namespace Bralalia.Tests.Device
{
    // The Compact device's configuration is app code (002), so this test joins with the app (App/**).
    [Collection("Server")]
    public class CompactUnionTests
    {
        const string Ip = "127.0.0.4";

        [Fact]
        public void CompactConfigurationDeliversTokenAndWifi()
        {
            Stand.Login();
            var h = Stand.Home();
            clsEnvironment.HexaToken = h.MasterKey;
            clsEnvironment.Ip_Union = Ip;

            // SSL model: the home's own token over TCP, then the Wi-Fi by POST.
            Assert.True(LinkerUnion.startUnion("BralaLia Compact SSL", "Casa", "clave wifi"));
            var d = Stand.Device(Ip);
            Assert.Equal(h.HomeKey, (string)d["HomeToken"]);
            Assert.Equal("Casa", (string)d["Ssid"]);
            Assert.Equal("clave wifi", (string)d["Psk"]);
            Assert.Equal(Ip, Stand.Building(h.Id_Home).Rooms.Single().Room.Windows.Single().Window.Ip);

            // V1 model: a fixed key instead of the home's, then the Wi-Fi by GET.
            var other = Stand.Home("Otra");
            Assert.True(LinkerUnion.startUnion("BralaLia Compact", "Otra wifi", "otra clave"));
            Assert.Equal("Otra wifi", (string)Stand.Device(Ip)["Ssid"]);
            Assert.Equal(Ip, Stand.Building(other.Id_Home).Rooms.Single().Room.Windows.Single().Window.Ip);
            Assert.False(LinkerUnion.startUnion("Otro equipo", "Otra wifi", "otra clave"));
        }
    }
}
