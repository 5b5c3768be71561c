using Bralalia.Linkers.Ajustes;
using Bralalia.Tests.Cloud;
using Core.Environment;
using Core.Errors;
using Xunit;

namespace Bralalia.Tests.Device
{
    // The Compact device's configuration is app code (Bralalia), so this test joins with the app (App/**).
    // Its V1 and SSL paths run through the wizard (VinculationTests).
    [Collection("Server")]
    public class CompactUnionTests
    {
        const string Ip = "127.0.0.4";

        [Fact]
        public void AnAccessPointOfNoCompactModelIsNotConfigured()
        {
            Stand.Login();
            Stand.Home();
            clsEnvironment.Ip_Union = Ip;

            Assert.False(LinkerUnion.startUnion("Otro equipo", "Otra wifi", "otra clave"));
            Assert.Equal(clsErrorCode.getErrorMessage(clsErrorCode.HTTP_PM), LinkerUnion.Error_Message);
            Assert.NotEqual("Otra wifi", (string)Stand.Device(Ip)["Ssid"]);
        }

        [Fact]
        public void ADeviceThatRefusesTheTokensIsNotConfigured()
        {
            Stand.Login();
            Stand.Home();
            clsEnvironment.Ip_Union = "127.0.0.1";
            LinkerUnion.Error_Message = null;

            using (new Bralalia.Tests.CoreLib.Loopback(Core.Connection.Globals.Ports.LOCAL, "{\"Device_Data\":{\"Ack\":false}}\r\n"))
                Assert.False(LinkerUnion.startUnion("BralaLia Compact", "Otra wifi", "otra clave"));
            Assert.Equal(clsErrorCode.getErrorMessage(clsErrorCode.HTTP_COMMUNICATION_ERROR), LinkerUnion.Error_Message);
        }
    }
}
