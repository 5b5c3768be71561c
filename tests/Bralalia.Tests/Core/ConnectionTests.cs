using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using Core.Connection.P_802_11;
using Xunit;

namespace Bralalia.Tests.CoreLib
{
    [Collection("Core")]
    public class ConnectionTests
    {
        [Fact]
        public void SendAndListenExchangeLinesWithTheDevice()
        {
            using Loopback device = new Loopback(reply: "3.1\r\nOK\r\n");
            var connection = new global::Core.Connection.P_802_11.Free.v2.clsConnection();

            Assert.True(connection.Connect(new Addresing("127.0.0.1", device.Port)));
            Assert.True(connection.send(Encoding.UTF8.GetBytes("HELLO\r\n")));
            Assert.Equal(new[] { "3.1", "OK" }, connection.listen());
            Assert.Equal("HELLO\r\n", device.Received);

            connection.closeConnection();
            Assert.False(connection.send(Encoding.UTF8.GetBytes("HELLO\r\n")));
        }

        [Fact]
        public void PingAndConnectTellAnOpenPortFromAClosedOne()
        {
            int closedPort;
            using (Loopback device = new Loopback())
            {
                using var ping = new global::Core.Connection.Ping.Free.clsConnection();
                Assert.True(ping.ping(new global::Core.Connection.Ping.Free.Addresing("127.0.0.1", device.Port), 2000));
                closedPort = device.Port;
            }

            using var ping2 = new global::Core.Connection.Ping.Free.clsConnection();
            Assert.False(ping2.ping(new global::Core.Connection.Ping.Free.Addresing("127.0.0.1", closedPort)));
            Assert.False(new global::Core.Connection.P_802_11.Free.v1.clsConnection().Connect(new Addresing("127.0.0.1", closedPort)));
        }
    }
}
