using Core.Errors;
using Xunit;

namespace Bralalia.Tests.CoreLib
{
    public class ErrorCodeTests
    {
        [Fact]
        public void ConnectFailureGivesTheNoServerText()
        {
            string text = "Error de comunicación con PRIREBEX. No se puede establecer una conexión con el servidor.";

            Assert.Equal(text, clsErrorCode.getErrorMessage(756));
            // The REST clients report a connect failure as Error.Code 900; the app shows it with getMessage.
            Assert.Equal(text, clsErrorCode.getMessage(clsErrorCode.CONNECT_FAILURE));
        }
    }
}
