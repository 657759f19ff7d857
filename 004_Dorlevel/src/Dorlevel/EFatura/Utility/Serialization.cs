/*
 * Extension helpers that turn objects into XML and back with XmlSerializer. Serializing needs the
 * object to supply its own namespace prefixes, while a string being deserialized is first UTF-8
 * encoded and passed to the byte-array overload.
 */
using System;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using Dorlevel.EFatura.Interface;

namespace Dorlevel.EFatura.Utility;

public static class Serialization
{
    /// <summary>
    /// IXmlSerializerNamespace interface'ini implement eden bir nesneyi serialize eder
    /// </summary>
    /// <param name="obj"></param>
    /// <returns></returns>
    public static string SerializeObject(this object obj)
    {
        // Objects without the interface are rejected up front, because GetNamespaces decides the
        // prefixes written.
        if (!(obj is IXmlSerializerNamespace))
            throw new Exception(obj.GetType() + "Object must implement IXmlSerializerNamespace interface.");

        var xmlNs = (obj as IXmlSerializerNamespace).GetNamespaces();

        var xtSer = new XmlSerializer(obj.GetType());
        using var ms = new MemoryStream();
        // UTF8Encoding(false) writes no byte order mark, so the decoded string has no leading
        // U+FEFF.
        using var xw = new XmlTextWriter(ms, new UTF8Encoding(false));
        xtSer.Serialize(xw, obj, xmlNs);
        GC.Collect();
        return System.Text.Encoding.UTF8.GetString(ms.ToArray());
    }

    public static object DeSerializeObject(byte[] data, Type type)
    {
        var xtSer = new XmlSerializer(type);
        using var ms = new MemoryStream(data);
        using var xr = XmlReader.Create(ms);
        return xtSer.Deserialize(xr);
    }

    public static object DeSerializeObject(this string xml, Type type)
    {
        // Expands a self-closing ext:ExtensionContent element, such as "<ext:ExtensionContent />",
        // into an explicit open and close pair before deserializing.
        xml = System.Text.RegularExpressions.Regex.Replace(xml, @"<ext:ExtensionContent\s*/>", "<ext:ExtensionContent></ext:ExtensionContent>",
                   System.Text.RegularExpressions.RegexOptions.IgnoreCase | System.Text.RegularExpressions.RegexOptions.Multiline | System.Text.RegularExpressions.RegexOptions.IgnorePatternWhitespace);
        return DeSerializeObject(Dorlevel.EFatura.Utility.Conversions.StringToUTF8ByteArray(xml), type);
    }
}
