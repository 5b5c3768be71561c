/*
 * Parses a token refresh reply into ServerRefreshToken, whose Remote_Data carries Pin, Expires_in,
 * Ack and Error; returns null if parsing throws.
 */
using System;
using Newtonsoft.Json;

namespace CyviZa.Refresh_Token
{
    public class JRefreshToken
    {
        public ServerRefreshToken unzip(String JSON)
        {
            try
            {
                ServerRefreshToken s = new ServerRefreshToken();
                s = JsonConvert.DeserializeObject<ServerRefreshToken>(JSON);
                return s;
            }
            catch
            {
                return null;
            }
        }
    }
}
