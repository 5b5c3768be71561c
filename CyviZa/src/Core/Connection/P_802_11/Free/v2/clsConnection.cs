using System;
using System.Collections.Generic;
using System.Net.Sockets;
using System.Text;

namespace Core.Connection.P_802_11.Free.v2
{
    /// <summary>
    /// Conexión TCP sin cifrar con una ventana de la red local. Las respuestas del dispositivo son
    /// líneas terminadas en "\r\n".
    /// </summary>
    public class clsConnection
    {
        protected TcpClient Client = null;
        protected System.IO.Stream Stream = null;

        protected int Timeout = 5000;

        public virtual bool Connect(Addresing Address)
        {
            try
            {
                closeConnection();

                Client = new TcpClient();
                if (!Client.ConnectAsync(Address.Ip, Address.Port).Wait(Timeout))
                {
                    closeConnection();
                    return false;
                }

                Client.SendTimeout = Timeout;
                Client.ReceiveTimeout = Timeout;
                Stream = Client.GetStream();
                return true;
            }
            catch
            {
                closeConnection();
                return false;
            }
        }

        /// <summary>
        /// Devuelve false si no hay conexión o falla el envío.
        /// </summary>
        public bool send(byte[] data)
        {
            try
            {
                if (Stream == null) return false;

                Stream.Write(data, 0, data.Length);
                Stream.Flush();
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Espera la respuesta hasta el fin de línea (o el cierre, o el timeout) y la devuelve en
        /// líneas; vacío si no llega nada.
        /// </summary>
        public string[] listen()
        {
            StringBuilder Reply = new StringBuilder();

            try
            {
                byte[] buffer = new byte[1024];
                int read;

                while ((read = Stream.Read(buffer, 0, buffer.Length)) > 0)
                {
                    Reply.Append(Encoding.UTF8.GetString(buffer, 0, read));
                    if (Reply.ToString().Contains("\n")) break;
                }
            }
            catch
            {
            }

            List<string> lines = new List<string>();
            foreach (string line in Reply.ToString().Split('\n'))
            {
                string l = line.TrimEnd('\r');
                if (l.Length > 0) lines.Add(l);
            }
            return lines.ToArray();
        }

        public void closeConnection()
        {
            try
            {
                if (Stream != null) Stream.Dispose();
                if (Client != null) Client.Close();
            }
            catch
            {
            }

            Stream = null;
            Client = null;
        }
    }
}
