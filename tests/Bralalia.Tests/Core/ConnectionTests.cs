using System;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading.Tasks;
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

        [Fact]
        public void TlsRefusesADeviceWithAnUntrustedCertificate()
        {
            using RSA key = RSA.Create(2048);
            var request = new CertificateRequest("CN=127.0.0.1", key, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
            var san = new SubjectAlternativeNameBuilder();
            san.AddIpAddress(IPAddress.Loopback);
            request.CertificateExtensions.Add(san.Build());
            using X509Certificate2 created = request.CreateSelfSigned(DateTimeOffset.Now.AddDays(-1), DateTimeOffset.Now.AddDays(1));
            using X509Certificate2 cert = X509CertificateLoader.LoadPkcs12(created.Export(X509ContentType.Pfx), null);

            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            Task server = Task.Run(() =>
            {
                try
                {
                    using TcpClient client = listener.AcceptTcpClient();
                    using SslStream ssl = new SslStream(client.GetStream());
                    ssl.AuthenticateAsServer(cert);
                }
                catch { }
            });

            var connection = new global::Core.Connection.P_802_11.Ssl.AP_Esp32.clsConnection();
            bool connected = connection.Connect(new global::Core.Connection.P_802_11.Ssl.AP_Esp32.Addresing("127.0.0.1", ((IPEndPoint)listener.LocalEndpoint).Port));

            Assert.False(connected);
            Assert.False(connection.send(Encoding.UTF8.GetBytes("{}\r\n")));
            listener.Stop();
            server.Wait(3000);
        }
    }
}
