/*
 * Exchanges a home's credentials with a device on the local port over two connection objects.
 * ConnectionV1 carries a single connect-send-read-close round in get_Run. ConnectionV2 first sends
 * a HELLO line through init, which records the device's Version, and then sends the same packed
 * credentials in post_Run. Each request is one CRLF-terminated UTF-8 line, and the reply is read
 * back by the same JUnion that packed the request. Any exception makes a method return false.
 */
using System;
using System.Text;

using Core.Connection.P_802_11.Free.v1;
using Core.Connection.P_802_11.Free.v2;
using Core.Linkers.Ajustes.Configurador.Compact;
using Modelo.Habitaciones;
using Newtonsoft.Json;

namespace Core.Linkers.Ajustes.Configurador
{
    public class clsCommunication
    {
        /// <summary>
        /// ConnectionV1 is used only by get_Run, and ConnectionV2 only by init and post_Run.
        /// </summary>
        protected Core.Connection.P_802_11.Free.v1.clsConnection ConnectionV1 = new Core.Connection.P_802_11.Free.v1.clsConnection();
        protected Core.Connection.P_802_11.Free.v2.clsConnection ConnectionV2 = new Core.Connection.P_802_11.Free.v2.clsConnection();

        /// <summary>
        /// Holds the first element of the HELLO reply and stays null until an init call gets that
        /// far.
        /// </summary>
        public string Version;

        public clsCommunication()
        {
        }

        /// <summary>
        /// ConnectionV2 must already be connected, since nothing here connects it. An empty reply
        /// throws on response[0] and ends in false.
        /// </summary>
        public bool init(string Ip)
        {
            try
            {
                string[] response = null;

                string request = "HELLO";
                request += "\r\n";

                ConnectionV2.send(Encoding.UTF8.GetBytes(request));
                response = ConnectionV2.listen();
                Version = response[0];

                return true;
            }
            catch (Exception e)
            { return false; }
        }

        public bool get_Run(string Ip, int Id_Home, string HomeToken, string HexaToken)
        {
            try
            {

                // If the connection fails, nothing is sent and the method returns false.
                if (ConnectionV1.Connect(new Core.Connection.P_802_11.Addresing(Ip, Core.Connection.Globals.Ports.LOCAL)))
                {
                    JUnion Converter = new JUnion();

                    string request = Converter.zip(Id_Home, HomeToken, HexaToken);
                    request += "\r\n";

                    ConnectionV1.send(Encoding.UTF8.GetBytes(request));

                    // True only when the device acknowledges the tokens.
                    bool Ack = Converter.unzip(ConnectionV1.listen());
                    ConnectionV1.closeConnection();

                    return Ack;

                }
                else return false;

            }
            catch (Exception e)
            { return false; }
        }

        public bool post_Run(string Ip, int Id_Home, string HomeToken, string HexaToken)
        {
            try
            {
                ConnectionV2.Connect(new Core.Connection.P_802_11.Addresing(Ip, Core.Connection.Globals.Ports.LOCAL));
                // init runs after Connect, so the HELLO exchange and the Version update happen on
                // the same connection before the tokens are sent.
                init(Ip);

                JUnion Converter = new JUnion();

                string request = Converter.zip(Id_Home, HomeToken, HexaToken);
                request += "\r\n";

                ConnectionV2.send(Encoding.UTF8.GetBytes(request));

                bool Ack = Converter.unzip(ConnectionV2.listen());
                ConnectionV2.closeConnection();

                // Pauses half a second after closing before reporting the device's ack.
                System.Threading.Thread.Sleep(500);
                return Ack;
            }
            catch
            { return false; }
        }

    }


}
