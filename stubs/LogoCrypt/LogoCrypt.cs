// Stand-in for the maker's LogoCrypt library (see README), which TalroVia uses to make the Trustedkey
// header of its calls to the 64-bit helper and to open the login blob that the mobile app sends.
// A small working replacement: AES-256-CBC under a key of this project's own, a random IV before the
// cipher text, all in Base64.
using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

public static class LogoCrypt
{
    /// <summary>The secret the mobile app's login blob (LoginRequest.Auth) is encrypted with.</summary>
    public const string MobileErpLoginInfoSecretKey = "TalroVia mobile login secret";

    /// <summary>Encrypts the value under MobileErpLoginInfoSecretKey; every call gives a fresh text.</summary>
    public static string GenerateKey(string value)
    {
        using var aes = Aes.Create();
        aes.Key = SHA256.HashData(Encoding.UTF8.GetBytes(MobileErpLoginInfoSecretKey));
        aes.GenerateIV();
        var cipher = aes.EncryptCbc(Encoding.UTF8.GetBytes(value), aes.IV);
        return Convert.ToBase64String(aes.IV.Concat(cipher).ToArray());
    }

    /// <summary>Opens a text made with the given secret; false when it is not one.</summary>
    public static bool DecryptKey(string encrypted, string secretKey, out string decrypted)
    {
        decrypted = null;
        try
        {
            var data = Convert.FromBase64String(encrypted);
            using var aes = Aes.Create();
            aes.Key = SHA256.HashData(Encoding.UTF8.GetBytes(secretKey));
            decrypted = Encoding.UTF8.GetString(aes.DecryptCbc(data.AsSpan(16), data.AsSpan(0, 16)));
            return true;
        }
        catch (Exception ex) when (ex is FormatException or CryptographicException or ArgumentException)
        {
            return false;
        }
    }
}
