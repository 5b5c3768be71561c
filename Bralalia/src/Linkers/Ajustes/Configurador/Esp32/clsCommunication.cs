/*
 * Pushes a one-line JSON payload to a device at a given IP on port 443. send carries only a home
 * token, while sendAP adds an access-point SSID and key. Both run the blocking connect, write and
 * close on a pool thread, pause half a second, and report true unless a step threw.
 */
using System;
using System.Text;
using System.Threading.Tasks;
using Core.Connection.P_802_11.Ssl;
using Core.Linkers.Ajustes.Configurador.Esp32;
using Core.Linkers.Ajustes.Configurador.Esp32.St;
using Modelo.Device;

namespace Bralalia.Linkers.Ajustes.Configurador.Esp32
{
    public class clsCommunication
    {
        /// <summary>
        /// One connection object is shared by both methods and reused on every call.
        /// </summary>
        protected clsConnection Connection = new clsConnection();
        public String Version;

        public async Task<Boolean> send(String Ip, String HomeToken)
        {
            try
            {
                await Task.Run(() =>
                {
                    Connection.Connect(new Addresing(Ip, 443));

                    var union = new JUnion();
                    String json = union.zip(HomeToken);
                    json = json + "\r\n";
                    this.Connection.send(Encoding.UTF8.GetBytes(json));
                    this.Connection.closeConnection();

                    // The 500 ms pause runs inside the task, so the awaiting caller resumes only
                    // after it.
                    Task.Delay(500).Wait();
                });

               // Exceptions thrown inside Task.Run surface at the await, which is how the catch
               // below turns any connect or send failure into false.
               return true;

            }catch(Exception ex)
            {
                return false;
            }
        }

        public async Task<Boolean> sendAP(String ip, String home_token, String ssid, String psk)
        {
            try
            {
                await Task.Run(() =>
                {
                    this.Connection.Connect(new Addresing(ip, 443));

                    var union = new Core.Administration.Union.Esp32.AP.JUnion();
                    var json = union.zip(home_token, ssid, psk);
                    json = json + "\r\n";
                    this.Connection.send(Encoding.UTF8.GetBytes(json));
                    this.Connection.closeConnection();

                    Task.Delay(500).Wait();
                });

                return true;
            }
            catch (Exception ex)
            {
                return false;
            }


        }
    }
}
