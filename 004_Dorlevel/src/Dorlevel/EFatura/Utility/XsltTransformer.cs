/*
 * Applies an XSLT stylesheet read from a file to an XML document and returns the result as a new
 * XmlDocument. The string overload parses its input and hands it to the XmlDocument overload.
 */
using System;
using System.IO;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Xsl;

namespace Dorlevel.EFatura.Utility
{
    public static class XsltTransformer
    {
        public static XmlDocument Render(string xml, string xsltPath)
        {
            XmlDocument document = new XmlDocument();
            document.LoadXml(xml);
            return Render(document, xsltPath);
        }

        public static XmlDocument Render(XmlDocument document, string xsltPath)
        {
            using (XmlNodeReader docReader = new XmlNodeReader(document))
            {
                XDocument xdoc = XDocument.Load(docReader);
                XDocument doc = new XDocument();
                // The writer is closed at the end of this block, before doc is read back below, so
                // that everything the transform wrote is committed to doc first.
                using (XmlWriter writer = doc.CreateWriter())
                {
                    XslCompiledTransform transformer = new XslCompiledTransform();
                    // The stylesheet is read and compiled again on every call; nothing is cached
                    // between calls.
                    using (StreamReader sr = new StreamReader(xsltPath))
                    {
                        using (XmlReader reader = XmlReader.Create(sr))
                        {
                            transformer.Load(reader);
                        }
                    }

                    using (var xmlReader = xdoc.CreateReader())
                    {
                        // **Do not** supply an instance of XsltArgumentList.
                        transformer.Transform(xmlReader, writer);
                    }
                }

                using (XmlReader reader = doc.CreateReader())
                {
                    XmlDocument xmlDoc = new XmlDocument();
                    xmlDoc.Load(reader);
                    return xmlDoc;
                }
            }
        }

        /// <summary>
        /// Removes every carriage return, line feed and tab, including ones inside text content, so
        /// "&lt;a&gt;\r\n\t&lt;b/&gt;&lt;/a&gt;" becomes "&lt;a&gt;&lt;b/&gt;&lt;/a&gt;".
        /// </summary>
        private static string StripInvalidCharacters(string rawXml)
        {
            rawXml = rawXml
                .Replace("\r", string.Empty)
                .Replace("\n", string.Empty)
                .Replace("\t", string.Empty);
            return rawXml;
        }
    }
}
