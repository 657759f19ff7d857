// Stand-in for Saxon-HE's .NET API (saxon9he-api, not served by NuGet): the members the e-invoice
// library calls, over System.Xml.Xsl's XslCompiledTransform (XSLT 1.0; a stylesheet that says
// version 2.0 runs in forwards-compatible mode).
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Xml.Xsl;

namespace Saxon.Api
{
    public class Processor
    {
        public DocumentBuilder NewDocumentBuilder()
        {
            return new DocumentBuilder();
        }

        public XsltCompiler NewXsltCompiler()
        {
            return new XsltCompiler();
        }
    }

    public class DocumentBuilder
    {
        public Uri BaseUri { get; set; }
        public XmlResolver XmlResolver { get; set; }

        public XdmNode Build(Stream input)
        {
            var document = new XmlDocument { PreserveWhitespace = true, XmlResolver = XmlResolver };
            document.Load(input);
            return new XdmNode(document);
        }

        public XdmNode Build(XmlNode node)
        {
            var document = new XmlDocument { PreserveWhitespace = true };
            document.AppendChild(document.ImportNode(node is XmlDocument d ? d.DocumentElement : node, true));
            return new XdmNode(document);
        }
    }

    public class XdmNode
    {
        internal XdmNode(XmlDocument document)
        {
            Document = document;
        }

        internal XmlDocument Document { get; }
    }

    public class XdmAtomicValue
    {
        public XdmAtomicValue(string value)
        {
            Value = value;
        }

        internal string Value { get; }
    }

    public class QName
    {
        public QName(string localName)
        {
            LocalName = localName;
        }

        public string LocalName { get; }
    }

    public class XsltCompiler
    {
        private readonly XsltArgumentList _parameters = new XsltArgumentList();

        public Uri BaseUri { get; set; }
        public IList<Exception> ErrorList { get; set; }
        public string XsltLanguageVersion { get; set; }

        public void SetParameter(QName name, XdmAtomicValue value)
        {
            _parameters.RemoveParam(name.LocalName, string.Empty);
            _parameters.AddParam(name.LocalName, string.Empty, value.Value);
        }

        public XsltExecutable Compile(Stream stylesheet)
        {
            var transform = new XslCompiledTransform();
            try
            {
                using (var reader = XmlReader.Create(stylesheet, new XmlReaderSettings { DtdProcessing = DtdProcessing.Ignore }))
                    transform.Load(reader, new XsltSettings(true, true), new XmlUrlResolver());
            }
            catch (XsltException ex)
            {
                ErrorList?.Add(ex);
                throw;
            }
            return new XsltExecutable(transform, _parameters);
        }
    }

    public class XsltExecutable
    {
        private readonly XslCompiledTransform _transform;
        private readonly XsltArgumentList _parameters;

        internal XsltExecutable(XslCompiledTransform transform, XsltArgumentList parameters)
        {
            _transform = transform;
            _parameters = parameters;
        }

        public XsltTransformer Load()
        {
            return new XsltTransformer(_transform, _parameters);
        }
    }

    public class XsltTransformer
    {
        private readonly XslCompiledTransform _transform;
        private readonly XsltArgumentList _parameters;

        internal XsltTransformer(XslCompiledTransform transform, XsltArgumentList parameters)
        {
            _transform = transform;
            _parameters = parameters;
        }

        public XdmNode InitialContextNode { get; set; }

        public void Run(Serializer destination)
        {
            using (var writer = XmlWriter.Create(destination.Output, _transform.OutputSettings))
                _transform.Transform(InitialContextNode.Document, _parameters, writer);
        }
    }

    public class Serializer
    {
        internal Stream Output { get; private set; }

        public void SetOutputStream(Stream stream)
        {
            Output = stream;
        }
    }
}
