using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace Dorlevel.Framework.SsoService.SsoContracts.Security;

/// <summary>
/// Encrypts stored secrets (passwords) as base64 text: a random IV followed by the cipher text,
/// with a key derived from this suite's own passphrase. T is the symmetric algorithm (AesManaged).
/// </summary>
public static class CipherUtility
{
    private const string Passphrase = "Dorlevel.SsoContracts.CipherUtility";
    private static readonly byte[] Salt = Encoding.ASCII.GetBytes("Dorlevel.Salt.9.0");

    public static string Encrypt<T>(string value) where T : SymmetricAlgorithm, new()
    {
        using (var algorithm = CreateAlgorithm<T>())
        {
            algorithm.GenerateIV();
            using (var encryptor = algorithm.CreateEncryptor())
            {
                var plain = Encoding.UTF8.GetBytes(value);
                var cipher = encryptor.TransformFinalBlock(plain, 0, plain.Length);
                return Convert.ToBase64String(algorithm.IV.Concat(cipher).ToArray());
            }
        }
    }

    /// <summary>
    /// Empty text stays empty: an unset password is stored as "".
    /// </summary>
    public static string Decrypt<T>(string value) where T : SymmetricAlgorithm, new()
    {
        if (string.IsNullOrEmpty(value))
            return value;
        using (var algorithm = CreateAlgorithm<T>())
        {
            var data = Convert.FromBase64String(value);
            var ivLength = algorithm.BlockSize / 8;
            algorithm.IV = data.Take(ivLength).ToArray();
            using (var decryptor = algorithm.CreateDecryptor())
            {
                return Encoding.UTF8.GetString(decryptor.TransformFinalBlock(data, ivLength, data.Length - ivLength));
            }
        }
    }

    private static T CreateAlgorithm<T>() where T : SymmetricAlgorithm, new()
    {
        var algorithm = new T();
        using (var keyBytes = new Rfc2898DeriveBytes(Passphrase, Salt, 10000, HashAlgorithmName.SHA256))
        {
            algorithm.Key = keyBytes.GetBytes(algorithm.KeySize / 8);
        }
        return algorithm;
    }
}
