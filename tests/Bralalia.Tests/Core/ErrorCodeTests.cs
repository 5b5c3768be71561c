using Core.Errors;
using Xunit;

namespace Bralalia.Tests.CoreLib
{
    public class ErrorCodeTests
    {
        [Fact]
        public void EveryCodeTheAppPassesHasItsOwnText()
        {
            int[] codes = { 155, 750, 751, 752, 753, 755, 756, 759, 760, 766, 767, 771, 772, 773, 774, 775, 776, 777, 778,
                            779, 780, 781, 782, 785, 786, 789, 791, 792, 793, clsErrorCode.ANDROID_ERROR,
                            clsErrorCode.HTTP_COMMUNICATION_ERROR, clsErrorCode.JSON_CONNECT, clsErrorCode.SERVER_INCONSIST_HOME,
                            clsErrorCode.CODIGO_ERROR_CONEXION, clsErrorCode.CODIGO_ERROR_INICIALIZANDO_CONEXIONES,
                            clsErrorCode.CODIGO_ERROR_OPERACION_CANCELADA, clsErrorCode.HTTP_HOME_REGISTER, clsErrorCode.HTTP_PM,
                            clsErrorCode.UNKNOWN_ERROR, clsErrorCode.WINDOW_ACTIVE_ERROR, clsErrorCode.ALARM_ACTIVATE_ERROR,
                            clsErrorCode.ALARM_DEACTIVE_ERROR, Codes2.UpdatesFailCancelled };

            foreach (int code in codes)
                Assert.NotEqual("Error " + code + ".", clsErrorCode.getErrorMessage(code));

            foreach (int code in new[] { 0, 901, clsErrorCode.GET_BUILDINGS_NOT_HOMES })
                Assert.NotEqual("Error " + code + ".", clsErrorCode.getMessage(code));
        }

        [Fact]
        public void ConnectFailureGivesTheNoServerText()
        {
            string text = "Error de comunicación con PRIREBEX. No se puede establecer una conexión con el servidor.";

            Assert.Equal(text, clsErrorCode.getErrorMessage(756));
            // The REST clients report a connect failure as Error.Code 900; the app shows it with getMessage.
            Assert.Equal(text, clsErrorCode.getMessage(900));
            Assert.Contains("4242", clsErrorCode.getMessage(4242));
        }
    }
}
