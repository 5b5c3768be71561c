/*
 * Wraps the platform MD5 to hash text as lowercase hexadecimal and to check text against a stored
 * hex digest. Each instance creates one hasher and reuses it for every call.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace CyviZa.Security
{
    class MD5
    {
        //---------------------------------------
        private System.Security.Cryptography.MD5 md5Hash;
        //---------------------------------------
        public String hash { get; set; }
        //---------------------------------------
        public MD5() { md5Hash = System.Security.Cryptography.MD5.Create(); }
        //---------------------------------------
        public String GetMd5Hash(String input)
        {
            // Hashes the UTF-8 bytes of the input; the 16-byte digest becomes 32 hex characters,
            // two per byte, for example 0x0A as 0a.
            Byte[] data = md5Hash.ComputeHash(UTF8Encoding.UTF8.GetBytes(input));

            StringBuilder sBuilder = new StringBuilder();

            for (Int32 i = 0; i < data.Length; i++)
            {
                // Convert each byte to hexadecimal string.
                sBuilder.Append(data[i].ToString("x2"));
            }

            // Return hexadecimal string.
            return sBuilder.ToString();
        }
        //---------------------------------------
        public Boolean VerifyMd5Hash(String input, String hash)
        {
            // Recomputes the digest of input with the same lowercase hex form, so it can be
            // compared with the stored text.
            String hashOfInput = GetMd5Hash(input);

            // Ordinal comparison that ignores case, so a stored digest in uppercase still matches.
            StringComparer comparer = StringComparer.OrdinalIgnoreCase;

            if (0 == comparer.Compare(hashOfInput, hash)) { return true; }
            else { return false; }
        }
        //---------------------------------------
    }
}
