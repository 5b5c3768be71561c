/*
 * Encrypts and decrypts text with Rijndael in ECB mode, using 256-bit blocks and zero padding, and
 * Base64-encodes the cipher bytes. On every call the constructor's key string is turned into bytes
 * with UTF-8 and used as both key and IV. It must therefore encode to a length Rijndael accepts;
 * 32 bytes fits the 256-bit sizes set here.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace CyviZa.Security
{
    public class Rijndael
    {
        //---------------------------------------
        String DESTINATION = null;
        //---------------------------------------
        public Rijndael(String Key) { DESTINATION = Key; }
        //---------------------------------------
        public String Encrypt(String s)
        {
            String encrypted;

            var myRijndael = new RijndaelManaged();

            var encoding = Encoding.UTF8;

            // The key bytes come straight from the UTF-8 text with no derivation, so a
            // 32-character ASCII string gives a 32-byte key.
            byte[] Key = encoding.GetBytes(DESTINATION);

            byte[] IV = encoding.GetBytes(DESTINATION);

            // Decrypt uses the same key size, block size, mode and padding; without that match the
            // bytes do not round-trip.
            myRijndael.KeySize = 256;
            myRijndael.BlockSize = 256;
            myRijndael.Mode = CipherMode.ECB;
            // Zero padding fills the last 32-byte block with zero bytes. For example, 5 bytes of
            // UTF-8 text become one 32-byte block, which is 44 Base64 characters.
            myRijndael.Padding = PaddingMode.Zeros;

            using (var MS = new MemoryStream())
            {
                using (var encryptor = myRijndael.CreateEncryptor(Key, IV))
                {
                    using (var crypto = new CryptoStream(MS, encryptor, CryptoStreamMode.Write))
                    {
                        using (var sWriter = new StreamWriter(crypto))
                        {
                            sWriter.Write(s);
                        }
                    }
                
                    // Read after the CryptoStream closes, because the final padded block is
                    // written only on close; ToArray still works on the closed MemoryStream.
                    encrypted = Convert.ToBase64String(MS.ToArray());
                }
            }

            myRijndael.Clear();

            return encrypted;
        }
        //---------------------------------------
        public String Decrypt(String s)
        {
            String decrypted;

            var myRijndael = new RijndaelManaged();

            var encoding = Encoding.UTF8;

            byte[] Key = encoding.GetBytes(DESTINATION);

            byte[] IV = encoding.GetBytes(DESTINATION);

            myRijndael.Mode = CipherMode.ECB;
            // Zero padding is not removed on decryption, so the result can end with NUL
            // characters.
            myRijndael.Padding = PaddingMode.Zeros;
            myRijndael.KeySize = 256;
            myRijndael.BlockSize = 256;

            // Input that is not valid Base64 throws here; this class has no catch, so the
            // exception reaches the caller.
            using (var MS = new MemoryStream(Convert.FromBase64String(s)))
            {
                using (var encryptor = myRijndael.CreateDecryptor(Key, IV))
                {
                    using (var cs = new CryptoStream(MS, encryptor, CryptoStreamMode.Read))
                    {
                        using (var reader = new StreamReader(cs))
                        {
                            decrypted = reader.ReadToEnd();
                        }
                    }
                }
            }

            myRijndael.Clear();

            return decrypted;
        }
        //---------------------------------------
    }
}
//===============================================
