/*
 * Defines fixed identifiers for the controller's services. Each service has a short code, an icon
 * file name and a display name, and three integer constants give the service category. All of them
 * are compile-time constants.
 */
namespace Controlador.Servicios
{
    static class clsServiceTypes
    {
        /// <summary>
        /// Each group of three covers one service: a code from S1 to S8, its icon file, then its
        /// name. Const values are copied into the code that uses them when it is compiled, so any
        /// dependent assembly must be rebuilt after a change here.
        /// </summary>
        public const string SERVICE_SUBIR = "S1";
        public const string IMG_SUBIR = "ic_up.png";
        public const string NAME_SUBIR = "SUBIR";
        public const string SERVICE_BAJAR = "S2";
        public const string IMG_BAJAR = "ic_down.png";
        public const string NAME_BAJAR = "BAJAR";
        public const string SERVICE_STOP = "S3";
        public const string IMG_STOP = "ic_stop.png";
        public const string NAME_STOP = "STOP";
        public const string SERVICE_APERTURA = "S4";
        public const string IMG_APERTURA = "ic_window_closed.png";
        public const string NAME_APERTURA = "APERTURA";
        public const string SERVICE_TEMPERATURA = "S5";
        public const string IMG_TEMPERATURA = "ic_temperatura.png";
        public const string NAME_TEMPERATURA = "TEMPERATURA";
        public const string SERVICE_FOTO = "S6";
        public const string IMG_FOTO = "ic_photo.png";
        public const string NAME_FOTO = "FOTO";
        public const string SERVICE_STREAMING = "S7";
        public const string IMG_STREAMING = "ic_film.png";
        public const string NAME_STREAMING = "STREAMING";
        public const string SERVICE_HUMEDAD = "S8";
        public const string IMG_HUMEDAD = "ic_film.png";
        public const string NAME_HUMEDAD = "STREAMING";

        /// <summary>
        /// Category numbers 1 to 3, kept apart from the S-code strings above.
        /// </summary>
        public const int TYPE_SENSOR = 1;
        public const int TYPE_ACTUADOR = 2;
        public const int TYPE_MULTIMEDIA = 3;
    }
}
