/*
 * Converts text to and from the Base64 form of its UTF-8 bytes, so hi becomes aGk=. No key is
 * involved.
 */
using System;
using System.Text;

namespace CyviZa.Security
{
    class Crypto
    {
        //---------------------------------------
        public String Encrypt(String txt)
        {
            try
            {
                String Cifrado = String.Empty;
                // A null txt throws here, and the catch returns null.
                Byte[] Encoding = System.Text.Encoding.UTF8.GetBytes(txt);
                Cifrado = Convert.ToBase64String(Encoding);
                return Cifrado;
            }
            catch { return null; }
        }
        //---------------------------------------
        public String Decryted(String txt)
        {
            try
            {
                String Descifrado = String.Empty;
                // Null or non-Base64 input throws, and the catch turns it into null.
                Byte[] Encoding = Convert.FromBase64String(txt);
                Descifrado = System.Text.Encoding.UTF8.GetString(Encoding);
                return Descifrado;
            }
            catch { return null; }
        }
        //---------------------------------------
    }
}
