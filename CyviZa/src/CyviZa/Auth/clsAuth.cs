/*
 * Builds authorization strings. genToken makes a signed HS256 JSON Web Token that carries the user
 * id. basicDo Base64-encodes the user and password, and digestDo Base64-encodes the user with the
 * MD5 hex of the password. genToken, basicDo and digestDo turn any exception into a null result.
 */
using CyviZa.Security;
using System;
using System.Security.Cryptography;
using System.Text;

namespace CyviZa.Auth
{
    class clsAuth
    {
        //---------------------------------------
        public String Token = null;
        //---------------------------------------
        public String genToken(Int32 Id_User, String Key)
        {
            try
            {
                String header = @"{""typ"":""JWT"",""alg"":""HS256""}";

                // The id is written as a JSON number, so Id_User 42 gives {"Id_User":42}.
                String payload = @"{""Id_User"":" + Id_User + "}";

                // Base64url without padding: + becomes -, / becomes _, and = is dropped. The
                // 14-byte payload above gives 20 Base64 characters ending in one =, so 19 remain.
                var headerEncode = Convert.ToBase64String(Encoding.UTF8.GetBytes(header)).Replace('+', '-').Replace('/', '_').Replace("=", "");

                var payloadEncode = Convert.ToBase64String(Encoding.UTF8.GetBytes(payload)).Replace('+', '-').Replace('/', '_').Replace("=", "");

                var TokenBuild = headerEncode + "." + payloadEncode;

                // The key must be Base64 text; if decoding fails it throws, and genToken returns
                // null.
                var key = Convert.FromBase64String(Key);

                var message = Encoding.UTF8.GetBytes(TokenBuild);

                // HMAC-SHA256 over the header.payload text, encoded the same way, forms the third
                // part; the token is also kept in the Token field.
                var signature = Convert.ToBase64String(HashHMAC(key, message)).Replace('+', '-').Replace('/', '_').Replace("=", "");

                Token = TokenBuild + "." + signature;

                return Token;
            }
            catch { return null; }
        }
        //---------------------------------------
        private static byte[] HashHMAC(byte[] key, byte[] message)
        {
            HMACSHA256 hmac = new HMACSHA256(key);

            return hmac.ComputeHash(message);
        }
        //---------------------------------------
        public String basicDo(String User, String Pass)
        {
            try
            {
                // Example: User a and Pass b give a:b, which is encoded as YTpi.
                return base64Zip(User + ":" + Pass);
            }
            catch { return null; }
        }
        //---------------------------------------
        public String digestDo(String User, String Pass)
        {
            try
            {
                CyviZa.Security.MD5 Md5 = new CyviZa.Security.MD5();

                // Same form as basicDo, but the password is replaced by its 32-character lowercase
                // MD5 hex.
                return base64Zip(User + ":" + Md5.GetMd5Hash(Pass));
            }
            catch { return null; }
        }
        //---------------------------------------
        private static String base64Zip(String basic)
        {
            Byte[] Bytes = Encoding.UTF8.GetBytes(basic);

            return Convert.ToBase64String(Bytes);
        }
        //---------------------------------------
        private static String base64Unzip(String basic)
        {
            // Inverse of base64Zip. Invalid Base64 throws FormatException to the caller, because
            // this method has no catch.
            Byte[] Bytes = Convert.FromBase64String(basic);

            return Encoding.UTF8.GetString(Bytes);
        }
        //---------------------------------------
    }
}
