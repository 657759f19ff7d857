/*
 * Runs Schematron rule checks on XML by applying a stylesheet embedded as a manifest resource in
 * the executing assembly. The byte-array Validate runs the resource through Saxon as XSLT 2.0, but
 * only when the Saxon API DLL is found in a fixed folder. It then regroups the flat SVRL output so
 * that each failed assert sits under its fired rule and each rule under its active pattern,
 * deserializes that tree and returns location/message pairs. The string Validate uses
 * XslCompiledTransform and reads failures marked by begin/end markers in the text output, unless
 * the process name routes the work to EArsivRepository instead. Both overloads swallow exceptions
 * and return whatever was gathered.
 */
namespace EFatura.Utility
{
    using Dorlevel.EFatura.DataObjects.Repository;
    using Dorlevel.EFatura.Utility;
    using Saxon.Api;
    using static SchematronOutput;
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using System.Text;
    using System.Xml;
    using System.Xml.XPath;
    using System.Xml.Xsl;
    using XsltTransformer = Saxon.Api.XsltTransformer;

    public class SchematronValidator
    {
        /// <summary>
        /// Returns an empty list when Saxon is missing, when no resource name ends with
        /// Main_Schematron.xslt, when the output has no failed asserts, or when anything throws;
        /// callers cannot tell these cases apart.
        /// </summary>
        public List<SchematronValidationResult> Validate(byte[] xmlBytes)
        {
            List<SchematronValidationResult> results = new List<SchematronValidationResult>();
            try
            {
                if (!CheckSaxonDlls())
                {
                    return results;
                }
                Assembly assembly = Assembly.GetExecutingAssembly();
                var resourceList = assembly.GetManifestResourceNames()
                    .Where(t => t.EndsWith("Main_Schematron.xslt", StringComparison.InvariantCultureIgnoreCase));
                // Materializes the query once so that Any and First below work on the same array.
                // With several matching resources, the first name the assembly reports is used.
                var manifestResourceNames = resourceList as string[] ?? resourceList.ToArray();
                if (!manifestResourceNames.Any())
                {
                    return results;
                }
                using (Stream stream = assembly.GetManifestResourceStream(manifestResourceNames.First()))
                {
                    using (MemoryStream xmlStrm = new MemoryStream(xmlBytes))
                    {
                        Stream svrlStream = TransformSchematronXsl(xmlStrm, stream);
                        // XmlDocument.Load reads from the current position, so the stream is
                        // rewound first.
                        svrlStream.Position = 0L;
                        XmlDocument doc = new XmlDocument();
                        doc.Load(svrlStream);
                        // Index 1 relies on the serialized SVRL starting with an XML declaration
                        // followed by the root element. Otherwise the lookup fails, and the outer
                        // catch turns that into an empty result.
                        XmlNodeList xmlNodeList = doc.ChildNodes[1].ChildNodes;
                        XmlNode apNode = null;
                        XmlNode firedNode = null;
                        // SVRL lists patterns, fired rules and failed asserts as flat siblings in
                        // document order. This pass moves each node under the most recent node of
                        // its parent kind, so the sequence active-pattern P, fired-rule R,
                        // failed-assert F becomes P/R/F. The children are copied with ToList first
                        // because AppendChild moves nodes out of the live list being walked.
                        foreach (XmlNode node in xmlNodeList.Cast<XmlNode>().ToList())
                        {
                            if (node.Name == "svrl:active-pattern")
                            {
                                apNode = node;
                            }
                            if (node.Name == "svrl:fired-rule")
                            {
                                firedNode = node;
                                // A rule seen before any pattern, or an assert seen before any
                                // rule, stays at the top level and is not reached by the query
                                // below.
                                if (apNode != null)
                                {
                                    apNode.AppendChild(firedNode);
                                }
                            }
                            if (node.Name == "svrl:failed-assert")
                            {
                                var failedNode = node;

                                if (firedNode != null)
                                {
                                    firedNode.AppendChild(failedNode);
                                }
                            }
                        }
                        schematronoutput result = null;
                        using (MemoryStream docStream = new MemoryStream())
                        {
                            // Re-serializes the restructured tree so that the schematronoutput
                            // types, which expect the nested shape, can deserialize it.
                            doc.Save(docStream);
                            docStream.Flush();
                            docStream.Position = 0L;
                            result = (schematronoutput)Serialization.DeSerializeObject(docStream.ToArray(), typeof(schematronoutput));
                        }
                        if (result != null)
                        {
                            // Flattens pattern → rule → assert, skipping null collections, so a
                            // pattern with no fired rule or a rule with no failures contributes
                            // nothing. The query is lazy and is evaluated by Any and again by
                            // Select.
                            var failedAsserts = result.activepattern.Where(apattern => apattern.firedrule != null).SelectMany(apattern => apattern.firedrule, (apattern, frule) => new { apattern, frule })
                                .Where(a => a.frule.failedassert != null).SelectMany(a => a.frule.failedassert, (a, fassert) => fassert)
                                ;
                            if (failedAsserts.Any())
                            {
                                results.AddRange(failedAsserts.Select(item => new SchematronValidationResult() { Location = item.location, Message = item.text }));
                            }
                            // Drops the references and clears the document, then forces two full
                            // collections, each waiting for pending finalizers before the method
                            // returns.
                            result = null;
                            doc.RemoveAll();
                            doc = null;
                            GC.Collect();
                            GC.WaitForPendingFinalizers();
                            GC.Collect();
                            GC.WaitForPendingFinalizers();
                        }
                    }
                }
                return results;
            }
            catch (Exception)
            {
                return results;
            }
        }

        /// <summary>
        /// When failures are found, the exception raised after the transform is caught below and
        /// the same filled list is returned. So the result is the list of failure messages, or
        /// empty when there are none or something failed.
        /// </summary>
        public List<string> Validate(string xml)
        {
            List<string> errorList = new List<string>();
            string schematronFileName = "Main_Schematron.xml";

            Assembly assembly = Assembly.GetExecutingAssembly();

            // When the host process name starts with a fixed prefix, the same XML, assembly and
            // resource name go to EArsivRepository.ValidateFromConsole. Its outcome is not
            // reflected in the empty list returned here.
            if (Process.GetCurrentProcess().ProcessName.StartsWith("EphesusWeb", StringComparison.InvariantCultureIgnoreCase))
            {
                EArsivRepository repo = new EArsivRepository();
                repo.ValidateFromConsole(xml, assembly, schematronFileName);
                return errorList;
            }


            try
            {

                var resourceList = assembly.GetManifestResourceNames()
                .Where(t => t.EndsWith(schematronFileName, StringComparison.InvariantCultureIgnoreCase));
                var manifestResourceNames = resourceList as string[] ?? resourceList.ToArray();
                if (!manifestResourceNames.Any())
                {
                    return errorList;
                }

                using (Stream stream = assembly.GetManifestResourceStream(manifestResourceNames.First()))
                {
                    using (StreamReader reader = new StreamReader(stream))
                    {
                        using (StringReader strXMLReader = new StringReader(xml))
                        {
                            XPathDocument xpDoc = new XPathDocument(strXMLReader);
                            XslCompiledTransform xsl = new XslCompiledTransform();
                            // Turns on embedded script blocks and the document() function, both
                            // off by default in XsltSettings. A stylesheet that uses either would
                            // otherwise be refused.
                            XsltSettings settings = new XsltSettings { EnableScript = true, EnableDocumentFunction = true };
                            xsl.Load(XmlReader.Create(reader), settings, null);
                            StringBuilder output = new StringBuilder();
                            StringWriter stringWriter = new StringWriter(output);
                            xsl.Transform(xpDoc, null, stringWriter);
                            if (output.Length > 0)
                            {
                                // Newlines are removed, then the text is split on both markers, so
                                // '#AssertionFail:begin#A#end##AssertionFail:begin#B#end#' gives
                                // 'A' and 'B'. Text outside the markers also becomes an entry;
                                // whitespace-only pieces are filtered out next.
                                var errLineList = output.ToString().Replace(Environment.NewLine, "").Split(new string[] { "#AssertionFail:begin#", "#end#" }, StringSplitOptions.RemoveEmptyEntries);
                                errorList.AddRange(errLineList.Where(errorLine => !string.IsNullOrEmpty(errorLine) && !string.IsNullOrEmpty(errorLine.Trim())));
                            }
                        }
                    }
                }
                if (errorList.Any())
                {
                    throw new Exception(string.Join(Environment.NewLine, errorList));
                }
                return errorList;
            }
            catch (Exception)//schematron validasyonu sistemi bozmamalı
            {
                return errorList;
            }
        }


        #region Validasyona Özel
        /// <summary>
        /// Compiles the stylesheet with Saxon as XSLT 2.0, sets the stylesheet parameter 'type' to
        /// an empty string, and runs it on the parsed input. It returns a MemoryStream rewound to
        /// the start, which the caller owns. Both base URIs point at the temp folder, so relative
        /// references resolve there.
        /// </summary>
        private Stream TransformSchematronXsl(Stream xmlstream, Stream xslstream)
        {
            var xslpath = Path.GetTempPath();
            var xmlpath = Path.GetTempPath();
            Processor processor = new Processor();
            DocumentBuilder builder = processor.NewDocumentBuilder();
            builder.BaseUri = new Uri(xmlpath);
            XdmNode input = builder.Build(xmlstream);
            XsltCompiler compiler = processor.NewXsltCompiler();
            compiler.BaseUri = new Uri(xslpath);
            compiler.ErrorList = new List<Exception>();
            compiler.XsltLanguageVersion = "2.0";
            compiler.SetParameter(new QName("type"), new XdmAtomicValue(""));
            XsltTransformer transformer = compiler.Compile(xslstream).Load();
            int compilationErrors = compiler.ErrorList.Count;
            transformer.InitialContextNode = input;
            Serializer serializer = new Serializer();

            MemoryStream outstream = new MemoryStream();
            serializer.SetOutputStream(outstream);
            transformer.Run(serializer);
            outstream.Position = 0;
            return outstream;
        }

        /// <summary>
        /// Looks for saxon9he-api.dll in a fixed subfolder of the parent of this assembly's
        /// directory. A drive letter is first mapped back to its network path, if the drive is a
        /// mapped network drive. Returns false when the directory cannot be found or the file is
        /// absent.
        /// </summary>
        private bool CheckSaxonDlls()
        {
            string path = Path.GetDirectoryName(new Uri(Assembly.GetExecutingAssembly().CodeBase).LocalPath);
            if (path == null)
            {
                return false;
            }
            var parent = Directory.GetParent(path).ToString();
            string dllFile = Path.Combine(Path.Combine(parent, "Temelset", "TUIK"), "saxon9he-api.dll");
            dllFile = GetNetworkLocation(dllFile);

            return File.Exists(dllFile);
        }

        /// <summary>
        /// Rewrites a drive-letter path such as 'Z:\x' using the RemotePath stored for that drive
        /// under the current user's Network registry key, e.g. '\\server\share\x'. Paths without a
        /// letter and colon, unmapped drives, and any registry error leave the input unchanged. A
        /// mapping with no RemotePath value replaces the drive prefix with an empty string.
        /// </summary>
        internal static string GetNetworkLocation(string rootFolder)
        {
            try
            {
                // Length above 2 makes index 1 safe to read and requires at least one character
                // after the colon.
                if (rootFolder.Length > 2 && rootFolder[1] == ':')
                {
                    // A, 65 ve 97 ascii tablosunda. Z, 90 ve 122 de.
                    char firstChar = rootFolder[0];
                    if ((firstChar >= 'a' && firstChar <= 'z') || (firstChar >= 'A' && firstChar <= 'Z'))
                    {
                        using (var regkey =
                            Microsoft.Win32.Registry.CurrentUser.OpenSubKey("Network"))

                        if (regkey != null)
                        {
                            // Subkey names are compared with the drive letter case-insensitively,
                            // and the first match ends the search.
                            foreach (var subKeyname in regkey.GetSubKeyNames())
                            {
                                using (var subkey = regkey.OpenSubKey(subKeyname))
                                if (subkey != null && firstChar.ToString().Equals(subKeyname, StringComparison.InvariantCultureIgnoreCase))
                                {
                                    var value = subkey.GetValue("RemotePath", string.Empty);
                                    rootFolder = rootFolder.Replace(firstChar + ":", value.ToString());
                                    break;
                                }
                            }
                        }
                    }
                }

            }
            catch
            {
            }
            return rootFolder;
        }
        #endregion
    }

    /// <summary>
    /// ToString yields the trimmed message, or an empty string when the message is null or empty;
    /// Location is left out.
    /// </summary>
    public class SchematronValidationResult
    {
        public string Message { get; set; }
        public string Location { get; set; }
        public override string ToString()
        {
            if (string.IsNullOrEmpty(Message))
            {
                return string.Empty;
            }
            return Message.Trim();
        }
    }

}
