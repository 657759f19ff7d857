// Part of the myxsl stand-in: the EXSLT functions (http://exslt.org) that the e-invoice
// stylesheets call, given to XslCompiledTransform as msxsl:script blocks.
using System.Collections.Generic;
using System.Xml;

namespace myxsl.net.system
{
    internal static class Exslt
    {
        private const string XslNamespace = "http://www.w3.org/1999/XSL/Transform";
        private const string MsxslNamespace = "urn:schemas-microsoft-com:xslt";

        // C# bodies of the functions of each EXSLT module, as XPath calls them by name.
        private static readonly Dictionary<string, string> Modules = new Dictionary<string, string>
        {
            ["http://exslt.org/strings"] = @"
                public XPathNodeIterator tokenize(string text) { return tokenize(text, "" \t\r\n""); }

                public XPathNodeIterator tokenize(string text, string delimiters)
                {
                    var document = new XmlDocument();
                    var tokens = document.AppendChild(document.CreateElement(""tokens""));
                    var parts = delimiters.Length == 0
                        ? Regex.Split(text, ""(?<=.)(?=.)"")
                        : text.Split(delimiters.ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
                    foreach (var part in parts)
                        if (part.Length > 0) tokens.AppendChild(document.CreateElement(""token"")).InnerText = part;
                    return document.CreateNavigator().Select(""/tokens/token"");
                }

                public string replace(string text, string search, string replacement)
                {
                    return search.Length == 0 ? text : text.Replace(search, replacement);
                }",
            ["http://exslt.org/math"] = @"
                public double max(XPathNodeIterator nodes)
                {
                    var result = double.NaN;
                    while (nodes.MoveNext())
                    {
                        double value;
                        if (!double.TryParse(nodes.Current.Value.Trim(), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out value))
                            return double.NaN;
                        if (double.IsNaN(result) || value > result) result = value;
                    }
                    return result;
                }"
        };

        /// <summary>
        /// Adds to a stylesheet one script per EXSLT namespace its root element declares, unless the
        /// stylesheet already implements that prefix. Other documents are left as they are.
        /// </summary>
        public static void AddFunctions(XmlDocument document)
        {
            var root = document.DocumentElement;
            if (root == null || root.NamespaceURI != XslNamespace)
                return;

            var implemented = new HashSet<string>();
            foreach (XmlElement script in root.GetElementsByTagName("script", MsxslNamespace))
                implemented.Add(script.GetAttribute("implements-prefix"));

            var declarations = new List<XmlAttribute>();
            foreach (XmlAttribute attribute in root.Attributes)
                if (attribute.Prefix == "xmlns" && Modules.ContainsKey(attribute.Value) && !implemented.Contains(attribute.LocalName))
                    declarations.Add(attribute);

            foreach (var declaration in declarations)
            {
                var script = document.CreateElement("msxsl", "script", MsxslNamespace);
                script.SetAttribute("language", "C#");
                script.SetAttribute("implements-prefix", declaration.LocalName);
                script.AppendChild(document.CreateCDataSection(Modules[declaration.Value]));
                root.AppendChild(script);
            }
        }
    }
}
