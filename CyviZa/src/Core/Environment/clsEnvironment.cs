namespace Core.Environment
{
    /// <summary>
    /// Estado de la sesión de la app: usuario, vivienda activa, tokens y los flags que comparten
    /// las actividades y los servicios en segundo plano.
    /// </summary>
    public static class clsEnvironment
    {
        //Servidor
        public static int Port = 22222;
        public static string Version = "v3";

        //Direcciones fijas de la red (las pruebas y el host las apuntan a 127.0.0.1)
        public static string Ip_Internet = "8.8.8.8";
        public static string Ip_Ap_Esp32 = "192.168.4.1";
        public static string Ip_Union = "172.20.81.1";
        public static string Ip_Configurador = "192.168.100.1";

        //Sesión
        public static int Id = 0;
        public static int Home = 0;
        public static string Pin = null;
        public static string Puk = null;
        public static string User = null;
        public static string Pass = null;
        public static string HomeToken = null;
        public static string HexaToken = null;

        //Último login
        public static int Login_Id = 0;
        public static string Login_User = null;
        public static bool Remember = false;

        public static string Lang = "en-UK";
        public static int ConnectivityMode = 0;

        //Última posición y estado recibidos de los sensores
        public static double C_Blind = 0;
        public static int C_State = 0;

        //Servicios en segundo plano
        public static bool Connection_Service = false;
        public static bool Connection_Service_Continue = false;
        public static bool END_Connection_Service = false;
        public static bool Alarm_Service = false;
        public static bool Alarm_Service_Continue = false;
        public static bool END_Alarm_Service = false;

        //Ciclo de vida de la app
        public static bool WizardSemaphore = false;
        public static bool LOCK_ECOSYSTEM = true; // true: el próximo OnResume del drawer carga los datos del usuario
        public static bool BackPressed = false;
        public static bool InWhiteList = false;
        public static bool InBackground = false;
        public static bool Exit = false;
        public static bool NewDeviceToken = false;

        //Primera lectura hecha en los fragmentos de servicio
        public static bool CurrentState = false;
        public static bool CurrentCo2 = false;
        public static bool CurrentBlind = false;
        public static bool CurrentLight = false;
        public static bool CurrentTemp = false;

        /// <summary>
        /// Borra la sesión antes de un nuevo login. Remember y los ajustes de red se conservan.
        /// </summary>
        public static void reset()
        {
            Id = 0;
            Home = 0;
            Pin = null;
            Puk = null;
            User = null;
            Pass = null;
            HomeToken = null;
            HexaToken = null;
            Login_Id = 0;
            Login_User = null;
            ConnectivityMode = 0;
            C_Blind = 0;
            C_State = 0;
            CurrentState = false;
            CurrentCo2 = false;
            CurrentBlind = false;
            CurrentLight = false;
            CurrentTemp = false;
            LOCK_ECOSYSTEM = true;
        }
    }
}
