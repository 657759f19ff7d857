using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using EFatura.Utility;
using Dorlevel.EFatura.DataObjects.Utility;
using Dorlevel.Framework.Utils.Extensions;

namespace Dorlevel.EFatura.Utility;

public static class Conversions
{
    /// <summary>
    /// Convert a UTF-8 byte array to string
    /// </summary>
    /// <param name="characters"></param>
    /// <returns></returns>
    public static string UTF8ByteArrayToString(byte[] characters)
    {
        UTF8Encoding encoding = new UTF8Encoding();
        return encoding.GetString(characters);
    }

    /// <summary>
    /// Convert String To UTF8 ByteArray
    /// </summary>
    /// <param name="pXmlString"></param>
    /// <returns></returns>
    public static byte[] StringToUTF8ByteArray(this string pXmlString)
    {
        UTF8Encoding encoding = new UTF8Encoding();
        return encoding.GetBytes(pXmlString);
    }

    /// <summary>
    /// Convert A ByteArray To SByteArray
    /// </summary>
    /// <param name="bytes"></param>
    /// <returns></returns>
    public static sbyte[] ByteArrayToSbyteArray(byte[] bytes)
    {
        return ByteArrayToSbyteArray(bytes, bytes.Count());
    }

    /// <summary>
    /// Convert A ByteArray To SByteArray
    /// </summary>
    /// <param name="bytes"></param>
    /// <param name="count">Byte dizi lenght'i</param>
    /// <returns></returns>
    public static sbyte[] ByteArrayToSbyteArray(byte[] bytes, int count)
    {
        sbyte[] sbytes = new sbyte[count];
        System.Buffer.BlockCopy(bytes, 0, sbytes, 0, count);
        return sbytes;
    }

    /// <summary>
    /// Sbyte dizisini Byte dizisine dönüştürür
    /// </summary>
    /// <param name="sbytes"></param>
    /// <returns></returns>
    public static byte[] SByteArrayToByteArray(sbyte[] sbytes)
    {
        return SByteArrayToByteArray(sbytes, sbytes.Count());
    }

    /// <summary>
    /// Sbyte dizisini Byte dizisine dönüştürür
    /// </summary>
    /// <param name="sbytes"></param>
    /// <param name="count">SByte dizi lenght'i</param>
    /// <returns></returns>
    public static byte[] SByteArrayToByteArray(sbyte[] sbytes, int count)
    {
        byte[] bytes = new byte[count];
        System.Buffer.BlockCopy(sbytes, 0, bytes, 0, count);
        return bytes;
    }

    /// <summary>
    /// Xml içeriğinde LineCountNumeric bir decimal değer oluşturuyor. Bunun içerisinden 4,5 gibi değer ayırt edip 4'e düşürüyor.
    /// </summary>
    /// <param name="bytes"></param>
    /// <returns></returns>
    public static string XmlByteArrayToString(byte[] bytes)
    {
        try
        {
            var tempFilePath = EnvelopeHelper.Instance.GetTempFileName();
            File.WriteAllBytes(tempFilePath, bytes);

            using var fs = new FileStream(tempFilePath, FileMode.Open);
            var doc = new XmlDocument { PreserveWhitespace = true };
            doc.Load(fs);

            var nsmgr = new XmlNamespaceManager(doc.NameTable);
            nsmgr.AddNamespace("ds", "http://www.w3.org/2000/09/xmldsig#");
            nsmgr.AddNamespace("ext", "urn:oasis:names:specification:ubl:schema:xsd:CommonExtensionComponents-2");
            nsmgr.AddNamespace("cbc", "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2");

            var xmlNodeList = doc.SelectNodes("//cbc:LineCountNumeric", nsmgr);
            if (xmlNodeList != null && xmlNodeList.Count > 0)
            {
                foreach (XmlNode node in xmlNodeList)
                {
                    if (node != null && node.InnerText.Contains("."))
                    {
                        node.InnerText = decimal.Parse(node.InnerText, CultureInfo.InvariantCulture).ToInt().ToString();
                    }
                        
                }
            }

            var result = doc.OuterXml;
            doc = null;

            EDocFileHelper.Instance.AddTempFile(tempFilePath);

            return result;
        }
        catch (Exception)
        {
            return UTF8ByteArrayToString(bytes);
        }
    }
}
