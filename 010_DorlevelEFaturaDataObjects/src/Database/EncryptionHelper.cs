using System;
using System.Security.Cryptography;
using System.Text;

namespace Dorlevel.EFatura.DataObjects.Database
{
    /// <summary>
    /// Opens values that were stored encrypted: base64 of a 16-byte IV followed by the AES-CBC
    /// cipher text of the UTF-8 value, under this project's own key.
    /// </summary>
    public static class EncryptionHelper
    {
        private static readonly byte[] Key = SHA256.Create().ComputeHash(Encoding.UTF8.GetBytes("Dorlevel.EFatura.DataObjects.EncryptionHelper"));

        public static string DecryptClear(string cipherText)
        {
            if (string.IsNullOrEmpty(cipherText))
                return string.Empty;

            var data = Convert.FromBase64String(cipherText);
            using (var aes = Aes.Create())
            {
                aes.Key = Key;
                var iv = new byte[16];
                Buffer.BlockCopy(data, 0, iv, 0, iv.Length);
                aes.IV = iv;
                using (var decryptor = aes.CreateDecryptor())
                {
                    var plain = decryptor.TransformFinalBlock(data, iv.Length, data.Length - iv.Length);
                    return Encoding.UTF8.GetString(plain);
                }
            }
        }
    }
}
