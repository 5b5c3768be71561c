using System.Collections.Generic;

namespace Core.Errors
{
    /// <summary>
    /// Textos de error de la app por código. getErrorMessage da los códigos propios de la app;
    /// getMessage los que devuelve el servidor (Error.Code) o el dispositivo.
    /// </summary>
    public static class clsErrorCode
    {
        //Códigos de la app
        public const int ANDROID_ERROR = 794;
        public const int HTTP_COMMUNICATION_ERROR = 795;
        public const int JSON_CONNECT = 796;
        public const int SERVER_INCONSIST_HOME = 797;
        public const int CODIGO_ERROR_CONEXION = 798;
        public const int CODIGO_ERROR_INICIALIZANDO_CONEXIONES = 799;
        public const int CODIGO_ERROR_OPERACION_CANCELADA = 800;
        public const int HTTP_HOME_REGISTER = 801;
        public const int HTTP_PM = 802;
        public const int UNKNOWN_ERROR = 803;
        public const int WINDOW_ACTIVE_ERROR = 804;
        public const int ALARM_ACTIVATE_ERROR = 805;
        public const int ALARM_DEACTIVE_ERROR = 806;

        //Códigos del servidor
        public const int GET_BUILDINGS_NOT_HOMES = 100;
        public const int CONNECT_FAILURE = 900;
        public const int HOME_NOT_VALID = 901;

        static readonly Dictionary<int, string> Messages = new Dictionary<int, string>()
        {
            { 155, "Sin conexión a internet. No se puede generar la invitación." },
            { 750, "No se ha podido obtener la lectura del sensor." },
            { 751, "No se ha podido completar la operación." },
            { 752, "No se ha recibido respuesta del servidor." },
            { 753, "No se ha podido enviar la orden a la ventana por la red local." },
            { 755, "No hay conexión a internet." },
            { 756, "Error de comunicación con PRIREBEX. No se puede establecer una conexión con el servidor." },
            { 759, "Operación cancelada." },
            { 760, "No se han podido guardar los cambios." },
            { 766, "Usuario o contraseña incorrectos." },
            { 767, "No se ha podido iniciar la sesión." },
            { 771, "No hay ventanas desconectadas." },
            { 772, "El servidor no ha devuelto el estado de las ventanas." },
            { 773, "No se han podido actualizar los datos de las viviendas." },
            { 774, "No se ha podido guardar el usuario registrado." },
            { 775, "No han subido todas las ventanas de la habitación." },
            { 776, "No han bajado todas las ventanas de la habitación." },
            { 777, "No se han parado todas las ventanas de la habitación." },
            { 778, "No se ha podido añadir el servicio." },
            { 779, "No se ha podido borrar el servicio." },
            { 780, "La ventana no está en modo calibración." },
            { 781, "La ventana ya está calibrada." },
            { 782, "No hay datos de temperatura." },
            { 785, "Debe iniciar sesión." },
            { 786, "No hay habitaciones." },
            { 789, "No se ha podido restablecer la red Wi-Fi." },
            { 791, "No se ha podido cambiar la vista." },
            { 792, "La calibración solo se puede hacer desde la red local de la ventana." },
            { 793, "No se puede borrar la vivienda activa." },
            { ANDROID_ERROR, "Error interno de la aplicación." },
            { HTTP_COMMUNICATION_ERROR, "Error de comunicación con el dispositivo." },
            { JSON_CONNECT, "Respuesta no válida o sin conexión con el servidor." },
            { SERVER_INCONSIST_HOME, "Los datos de la vivienda no coinciden con los del servidor." },
            { CODIGO_ERROR_CONEXION, "No hay conexión a internet." },
            { CODIGO_ERROR_INICIALIZANDO_CONEXIONES, "No se han podido cargar las conexiones." },
            { CODIGO_ERROR_OPERACION_CANCELADA, "Operación cancelada." },
            { HTTP_HOME_REGISTER, "No se ha podido registrar la vivienda en el dispositivo." },
            { HTTP_PM, "No se han podido enviar los datos de la red al dispositivo." },
            { UNKNOWN_ERROR, "Error desconocido." },
            { WINDOW_ACTIVE_ERROR, "No se ha podido activar la vivienda." },
            { ALARM_ACTIVATE_ERROR, "No se ha podido activar la alarma." },
            { ALARM_DEACTIVE_ERROR, "No se ha podido desactivar la alarma." },
            { Codes2.UpdatesFailCancelled, "Actualización cancelada." },
            { 0, "El servidor no ha devuelto una respuesta válida." },
            { GET_BUILDINGS_NOT_HOMES, "No hay viviendas." },
            { 101, "La sesión ha caducado. Vuelva a iniciar sesión." },
            { 102, "El usuario ya existe o no es válido." },
            { 103, "No se ha encontrado en el servidor." },
            { 104, "El código de registro no es válido o ha caducado." },
            { 105, "El código de invitación no es válido." },
            { 106, "El nombre o el dato indicado no es válido." },
            { 107, "Solo el creador de la vivienda puede hacerlo." },
            { 108, "La habitación tiene ventanas. No se puede borrar." },
            { 109, "El token de notificaciones del dispositivo no es válido." },
            { HOME_NOT_VALID, "No hay una vivienda válida seleccionada." },
        };

        public static string getErrorMessage(int code)
        {
            string message;
            if (Messages.TryGetValue(code, out message))
                return message;

            return "Error " + code + ".";
        }

        /// <summary>
        /// Texto de un código del servidor; 900 es el fallo de conexión de los clientes REST.
        /// </summary>
        public static string getMessage(int code)
        {
            if (code == CONNECT_FAILURE)
                return getErrorMessage(756);

            return getErrorMessage(code);
        }
    }

    public static class Codes2
    {
        public const int UpdatesFailCancelled = 807;
    }
}
