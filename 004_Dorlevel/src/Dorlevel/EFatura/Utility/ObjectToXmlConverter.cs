/*
 * Serializes an object to tab-indented UTF-8 XML text with XmlSerializer by writing into a memory
 * stream and then decoding its bytes back into a string.
 */
using System;
using System.IO;
using System.Runtime.Serialization;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using Dorlevel.EFatura.Utility;

namespace Dorlevel.EFatura.Utility
{
    public static class ObjectToXmlConverter
    {
        /// <summary>
        /// Sınıfları Xml Şemalarına göre serialize ediyor.
        /// </summary>
        /// <typeparam name="T">
        /// Serialize edilecek nesnenin sınıfı
        /// </typeparam>
        /// <param name="serializableObj">
        /// Serialize edilmiş Xml verisi.
        /// </param>
        public static string Render<T>(T serializableObj)
        {
            // Checks only the static type T for the Serializable attribute, so types without it
            // are rejected before any XML is written.
            if (!typeof(T).IsSerializable)
            {
                throw new SerializationException(string.Format("{0} is not marked Serializable.", typeof(T)));
            }

            var xmlSerializer = new XmlSerializer(typeof(T));

            using (var memoryStream = new MemoryStream())
            {
                var settings = new XmlWriterSettings
                {
                    Encoding = Encoding.UTF8,
                    Indent = true,
                    IndentChars = "\t",
                    NewLineChars = Environment.NewLine,
                    ConformanceLevel = ConformanceLevel.Document,
                };
                using (var xmlTextWriter = XmlWriter.Create(memoryStream, settings))
                {
                    xmlSerializer.Serialize(xmlTextWriter, serializableObj);
                }

                // Encoding.UTF8 makes the writer emit a byte order mark, which decodes to a
                // leading U+FEFF character; the check below drops one leading character that is
                // not '<', so the string starts at the XML declaration.
                var result = Encoding.UTF8.GetString(memoryStream.ToArray());
                if (result.Length > 0 && result[0] != '<')
                {
                    result = result.Substring(1, result.Length - 1);
                }
                return result;
            }
        }
    }
}
