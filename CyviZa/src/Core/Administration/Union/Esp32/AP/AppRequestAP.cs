namespace Core.Administration.Union.Esp32.AP
{
    /// <summary>
    /// Access-point setup request serialized to JSON by JUnion.
    /// </summary>
    class AppRequestAP
    {
        public string Ssid;
        public string Psk;
        public string HomeToken;
    }

}
