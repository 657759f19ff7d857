using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using AlvoDex.Helper;

namespace AlvoDex.Common.Utility
{
    /// <summary>
    /// AES-256-CBC with PKCS7 padding. The key is the SHA-256 of this project's key
    /// (Constant.Key) joined with the caller's key; the 16-byte IV leads the cipher text.
    /// </summary>
    public static class Crypto
    {
        public static string DecryptStringFromBytes(byte[] cipherText, string key)
        {
            using (var aes = Aes.Create())
            using (var sha = SHA256.Create())
            {
                aes.Key = sha.ComputeHash(Encoding.UTF8.GetBytes(Constant.Key + key));
                aes.IV = cipherText.Take(16).ToArray();
                using (var decryptor = aes.CreateDecryptor())
                using (var stream = new CryptoStream(new MemoryStream(cipherText, 16, cipherText.Length - 16), decryptor, CryptoStreamMode.Read))
                using (var reader = new StreamReader(stream, Encoding.UTF8))
                    return reader.ReadToEnd();
            }
        }
    }
}
