// Stand-in for the myxsl library (not served by NuGet): the members EFaturaConsole calls, over
// System.Xml.Xsl. See SystemXsltProcessor.cs.
using System;
using System.Xml;

namespace myxsl.net.common
{
    /// <summary>
    /// Options for compiling a stylesheet: its location and the resolver for xsl:include,
    /// xsl:import and document().
    /// </summary>
    public class XsltCompileOptions
    {
        public Uri BaseUri { get; set; }

        public XmlResolver XmlResolver { get; set; } = new XmlUrlResolver();
    }
}
