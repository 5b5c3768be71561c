/*
 * Unwraps Remote_Data from a JSON reply shaped as ServerValidationCode. Parse failures and empty
 * or null input return null.
 */
using System;
using Newtonsoft.Json;

namespace CyviZa.OAuth2.Validation_Code
{
    public class JValidationCode
    {
        public Remote_Data unzip(String JSON)
        {
            try
            {
                ServerValidationCode serverValidationCode = new ServerValidationCode();

                serverValidationCode = JsonConvert.DeserializeObject<ServerValidationCode>(JSON);

                return serverValidationCode.Remote_Data;
            }
            catch
            {
                return null;
            }
        }
    }
}
