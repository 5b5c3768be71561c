namespace Core.Connection.P_802_11.Ssl.AP_Esp32
{
    /// <summary>
    /// Conexión TLS con el punto de acceso del ESP32 (clsEnvironment.Ip_Ap_Esp32).
    /// </summary>
    public class clsConnection : Ssl.clsConnection
    {
    }
}
