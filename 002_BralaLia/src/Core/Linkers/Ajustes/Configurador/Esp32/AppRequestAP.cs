namespace Core.Linkers.Ajustes.Configurador.Esp32
{
    /// <summary>
    /// Access-point setup request serialized to JSON by JUnionAP.
    /// </summary>
    class AppRequestAP
    {
        public string Ssid;
        public string Psk;
        public string HomeToken;
    }

}
