// Stand-in for the maker's encryption library: decrypts the password kept in ms.xml.
using System;
using System.Security.Cryptography;
using System.Text;

namespace Melmeza.MiracleService.Encrypt
{
    public static class MS_Encrypt
    {
        // The stand-in's key text. ms.xml's password is made with (see the README):
        // printf '<password>' | openssl enc -aes-128-ecb -K $(printf 'ExportGenStandIn' | md5sum | cut -d' ' -f1) -base64
        private const string sKeyText = "ExportGenStandIn";

        /// <summary>
        /// Base64 text to AES-128 (ECB, PKCS7) plain text. The key is the MD5 hash of the key text
        /// when useHashing is true, else the key text's UTF-8 bytes. A wrong value throws.
        /// </summary>
        public static string Decrypt(string cipherText, bool useHashing)
        {
            byte[] bCipher = Convert.FromBase64String(cipherText);
            byte[] bKey = Encoding.UTF8.GetBytes(sKeyText);

            if (useHashing)
            {
                using (MD5 md5 = MD5.Create())
                {
                    bKey = md5.ComputeHash(bKey);
                }
            }

            using (Aes aes = Aes.Create())
            {
                aes.Key = bKey;
                aes.Mode = CipherMode.ECB;
                aes.Padding = PaddingMode.PKCS7;
                using (ICryptoTransform decryptor = aes.CreateDecryptor())
                {
                    byte[] bPlain = decryptor.TransformFinalBlock(bCipher, 0, bCipher.Length);
                    return Encoding.UTF8.GetString(bPlain);
                }
            }
        }
    }
}
