using System;
using System.IO;
using System.Text;
using System.Security.Cryptography;

namespace Dorlevel.EFatura.Utility;

public static class MD5Hash
{
    /// <summary>
    /// byte dizini string'e dönüştürür.
    /// </summary>
    /// <param name="data"></param>
    /// <returns></returns>
    private static string ByteToHex(byte[] data)
    {
        var sb = new StringBuilder();
        for (var i = 0; i < data.Length; i++)
            sb.Append(data[i].ToString("x2"));
        return sb.ToString();
    }

    /// <summary>
    /// byte dizisinden MD5 hash alır.
    /// </summary>
    /// <param name="buffer"></param>
    /// <returns></returns>
    public static string GetMD5Hash(byte[] buffer)
    {
        var md5 = new MD5CryptoServiceProvider();
        return ByteToHex(md5.ComputeHash(buffer));
    }

    /// <summary>
    /// FileStream'den MD5 hash alır.
    /// </summary>
    /// <param name="file"></param>
    /// <returns></returns>
    public static string GetMD5Hash(FileStream file)
    {
        var md5 = new MD5CryptoServiceProvider();
        return ByteToHex(md5.ComputeHash(file));
    }

    /// <summary>
    /// Dosya adından(Path'te belirtilen) MD5 hash alır.
    /// </summary>
    /// <param name="filePath"></param>
    /// <returns></returns>
    public static string GetMD5Hash(string filePath)
    {
        //Dosyayı açıyoruz
        using (var fs = new FileStream(filePath, FileMode.Open, FileAccess.Read))
        {
            return GetMD5Hash(fs); // fs dosyasının MD5 değerini döndürüyor.
        }
    }

    /// <summary>
    /// byte dizisi ve hash bilgisine göre dosyayı doğrular
    /// </summary>
    /// <param name="buffer"></param>
    /// <param name="hash"></param>
    /// <returns></returns>
    public static bool VerifyMD5Hash(this byte[] buffer, string hash)
    {
        var hashOfInput = GetMD5Hash(buffer);

        return StringComparer.OrdinalIgnoreCase.Compare(hashOfInput, hash) == 0;
    }

    /// <summary>
    /// FileStream ve hash bilgisine göre dosyayı doğrular
    /// </summary>
    /// <param name="file"></param>
    /// <param name="hash"></param>
    /// <returns></returns>
    public static bool VerifyMD5Hash(FileStream file, string hash)
    {
        var hashOfInput = GetMD5Hash(file); //Dosyanın FileStreami üzerinden hesaplanmasını sağlıyoruz.

        //Elimizdeki hash ile karşılaştırma işlemi yapmak için
        return StringComparer.OrdinalIgnoreCase.Compare(hashOfInput, hash) == 0;
    }

    /// <summary>
    /// Path'te belirtilen dosyanın MD5 Hash'ine göre doğrulama işlemi yapar.
    /// </summary>
    /// <param name="filePath"></param>
    /// <param name="hash"></param>
    /// <returns></returns>
    public static bool VerifyMd5Hash(string filePath, string hash)
    {
        var hashOfInput = GetMD5Hash(filePath);

        return StringComparer.OrdinalIgnoreCase.Compare(hashOfInput, hash) == 0;
    }
}
