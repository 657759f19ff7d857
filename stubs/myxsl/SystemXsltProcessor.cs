// Stand-in for the myxsl library (not served by NuGet): an XSLT 1.0 processor over
// XslCompiledTransform whose stylesheets can call EXSLT functions (see Exslt.cs). Only the
// members EFaturaConsole calls.
using System.IO;
using System.Xml;
using System.Xml.XPath;
using System.Xml.Xsl;
using myxsl.net.common;

namespace myxsl.net.system
{
    public class SystemXsltProcessor
    {
        /// <summary>
        /// Scripts on (the EXSLT functions are scripts) and document() allowed.
        /// </summary>
        public XsltSettings Settings { get; } = new XsltSettings(true, true);

        public SystemItemFactory ItemFactory { get; } = new SystemItemFactory();

        /// <summary>
        /// Compiles the stylesheet; errors in it throw XsltException.
        /// </summary>
        public XslCompiledTransform Compile(XmlReader stylesheet, XsltCompileOptions options)
        {
            var transform = new XslCompiledTransform();
            transform.Load(ItemFactory.CreateNodeReadOnly(stylesheet), Settings, options.XmlResolver);
            return transform;
        }
    }

    /// <summary>
    /// Reads documents into read-only XPath trees; a stylesheet gets the EXSLT functions its
    /// namespaces ask for.
    /// </summary>
    public class SystemItemFactory
    {
        public IXPathNavigable CreateNodeReadOnly(XmlReader reader)
        {
            var document = new XmlDocument { PreserveWhitespace = true, XmlResolver = null };
            document.Load(reader);
            Exslt.AddFunctions(document);
            return new XPathDocument(new XmlNodeReader(document), XmlSpace.Preserve);
        }

        public IXPathNavigable CreateNodeReadOnly(TextReader reader)
        {
            return CreateNodeReadOnly(XmlReader.Create(reader, new XmlReaderSettings { DtdProcessing = DtdProcessing.Ignore, XmlResolver = null }));
        }
    }
}
