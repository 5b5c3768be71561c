using System;
using System.Linq;
using Core.Environment;
using Core.Operations;
using Core.Services;
using Modelo.Ifjj;
using Modelo.Servicios;
using Modelo.Ventanas;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Bralalia.Tests.CoreLib
{
    [Collection("Core")]
    public class CommunicationTests
    {
        /// <summary>
        /// A window on 127.0.0.1 with a valid Ifjj session, so the local path needs no server.
        /// </summary>
        static VentanaTable LocalWindow()
        {
            VentanaTable window = new VentanaTable { Id_Window = "TESTCORE1", Ip = "127.0.0.1" };
            IfjjTable session = new IfjjTable { Id_Window = window.Id_Window, Idl_Session = "abcdefghij", Expire_In = DateTime.Now.AddHours(1).ToString() };
            if (IfjjDatabase.GetDatabase().Existe(window.Id_Window)) IfjjDatabase.GetDatabase().Actualizar(session);
            else IfjjDatabase.GetDatabase().Insertar(session);
            return window;
        }

        /// <summary>
        /// The op travels as "p" + session[0..p) + op + session[p..): the session has no digits.
        /// </summary>
        static int SentOp(string line)
        {
            Assert.EndsWith("\r\n", line);
            string op = (string)JObject.Parse(line)["Op"];
            return int.Parse(new string(op.Skip(1).Where(char.IsDigit).ToArray()));
        }

        [Fact]
        public void OpenAndCloseSendTheirOwnCommandToTheWindow()
        {
            VentanaTable window = LocalWindow();

            using (Loopback device = new Loopback(global::Core.Connection.Globals.Ports.LOCAL))
            {
                Assert.True(new Open(0, 0, window, true).run());
                Assert.Equal(clsOperations.OP_WINDOW_OPEN, SentOp(device.Received));
            }

            using (Loopback device = new Loopback(global::Core.Connection.Globals.Ports.LOCAL))
            {
                Assert.True(new Close(0, 0, window, true).run());
                Assert.Equal(clsOperations.OP_WINDOW_CLOSE, SentOp(device.Received));
            }
        }

        [Fact]
        public void ARemoteActuatorGoesToTheCloudNotToTheWindow()
        {
            Assert.True(Loopback.HostIsLoopback("api.home-service.example"), "the cloud names map to 127.0.0.1 (stubs/setup)");

            int port = clsEnvironment.Port;
            using Loopback device = new Loopback(global::Core.Connection.Globals.Ports.LOCAL);
            using Loopback cloud = new Loopback(read: false);
            try
            {
                clsEnvironment.Port = cloud.Port;
                Assert.False(new Bajar(1, 0, LocalWindow(), false).run());
            }
            finally { clsEnvironment.Port = port; }

            Assert.True(cloud.Connections > 0);
            Assert.Equal(0, device.Connections);
        }

        [Fact]
        public void UpdateSensorHomeReadsTheServicesOfTheHomeAsked()
        {
            Assert.True(Loopback.HostIsLoopback("www.hope-service.example"), "the cloud names map to 127.0.0.1 (stubs/setup)");

            int home = new Random().Next(100000, 900000);
            string window = "TEST" + home;
            ServicioDatabase.GetDatabase().Insertar(new ServicioTable { Id_Service = "S2", Id_Window = window, Id_Home = home, Title = "T", Activo = 1 });

            int port = clsEnvironment.Port, active = clsEnvironment.Home;
            using Loopback cloud = new Loopback(read: false);
            try
            {
                clsEnvironment.Port = cloud.Port;
                clsEnvironment.Home = home + 1;
                UpdateSensorHome.First = true;
                new UpdateSensorHome().update(home);
            }
            finally
            {
                clsEnvironment.Port = port;
                clsEnvironment.Home = active;
                ServicioDatabase.GetDatabase().deleteWindow(window);
            }

            // The home's S2 service makes a sensor request; with the active home's (none) there is none.
            Assert.True(cloud.Connections > 0);
        }
    }
}
