/*
 * Turns an XML document into the output of an XSLT stylesheet, mostly HTML, and prints the result
 * to the console as a single Base64 line of UTF-8 bytes; RenderXslt instead saves to a file and
 * prints "1" or "0", and the XmlDocument overload returns the result. Before compiling, the
 * string-based paths rewrite the stylesheet text with regular expressions: a compatibility meta
 * tag after <head>, a replaced Content-Type meta, and, in two of them, non-breaking spaces in
 * xsl:text, msxsl:node-set around $words and a "//" prefix on n1:Invoice. The patched text goes to
 * a temp file from GetTempFileName, which also holds the transform output before it is read back.
 * RenderMeOld catches every exception and retries with RenderWithGeneralXslt, which uses the
 * embedded "general" stylesheet.
 */
using myxsl.net.common;
using myxsl.net.system;
using Dorlevel.EFatura.DataObjects.Utility;
using System;
using System.IO;
using System.Text;
using System.Diagnostics;
using System.Linq;

using System.Xml.Xsl;
using System.Xml.XPath;

using System.Xml.Linq;
using System.Xml;
using System.Text.RegularExpressions;





namespace EFaturaConsole
{
    public static class XmlProvider
    {
        /// <summary>
        /// Patches the caller's stylesheet, compiles it with SystemXsltProcessor and
        /// XslCompiledTransform, and prints the Base64 result only at the very end. Any exception
        /// at any step sends the same xmlPath to RenderWithGeneralXslt. An exception there is not
        /// caught and reaches the caller.
        /// </summary>
        public static void RenderMeOld(string xmlPath, string xsltPath)
        {
            try
            {
                var xsltContent = File.ReadAllText(xsltPath, Encoding.UTF8);
                // The match is case-sensitive and finds only the first literal "<head>". Inserting
                // at Index + Length puts the meta tag right after it: in "<html><head><title>" it
                // goes in at 6 + 6 = 12.
                var m = Regex.Match(xsltContent, "<head>");

                if (m.Success)
                {
                    xsltContent = xsltContent.Insert(m.Captures[0].Index + m.Captures[0].Length, "<meta http-equiv=\"X-UA-Compatible\" content=\"IE=edge,chrome=1\"/>");
                }

                // [^<]* is greedy and backtracks to the last quote before the next '<', so
                // everything up to that quote is replaced. For example <meta
                // http-equiv="Content-Type" content="text/html; charset=UTF-8"/> becomes <meta
                // http-equiv="X-UA-Compatible" content="IE=edge"/>.
                xsltContent = Regex.Replace(xsltContent, "<meta http-equiv=\"Content-Type\" content=\"([^<]*)\"", "<meta http-equiv=\"X-UA-Compatible\" content=\"IE=edge\"", RegexOptions.IgnoreCase | RegexOptions.Multiline);
                xsltContent = Regex.Replace(xsltContent, "substring-before\\(./cbc:InvoicedQuantity,'.'\\)", "substring-before(string(./cbc:InvoicedQuantity),'.')", RegexOptions.IgnoreCase | RegexOptions.Multiline);
                // The wrapped form only compiles if the stylesheet binds the msxsl prefix. A
                // compile failure from this lands in the catch and triggers the general
                // stylesheet.
                xsltContent = Regex.Replace(xsltContent, "\\$words", "msxsl:node-set($words)", RegexOptions.IgnoreCase | RegexOptions.Multiline);

                // Only the single space next to each tag is changed, so <xsl:text>  a</xsl:text>
                // becomes <xsl:text>&#160; a</xsl:text>. The character reference yields U+00A0 in
                // the output.
                xsltContent = Regex.Replace(xsltContent, "<xsl:text> </xsl:text>", "<xsl:text>&#160;</xsl:text>", RegexOptions.IgnoreCase | RegexOptions.Multiline);
                xsltContent = Regex.Replace(xsltContent, "<xsl:text> ", "<xsl:text>&#160;", RegexOptions.IgnoreCase | RegexOptions.Multiline);
                xsltContent = Regex.Replace(xsltContent, " </xsl:text>", "&#160;</xsl:text>", RegexOptions.IgnoreCase | RegexOptions.Multiline);

                xsltContent = Regex.Replace(xsltContent, "// n1:Invoice", "//n1:Invoice", RegexOptions.IgnoreCase | RegexOptions.Multiline);
                // In "//n1:Invoice" the name starts two characters after the first slash. Below, a
                // name whose index minus 2 is in slashArray is treated as already prefixed, and
                // the rest go into filtered.
                var slashMatches = Regex.Matches(xsltContent, "//n1:Invoice", RegexOptions.IgnoreCase | RegexOptions.Multiline);
                var slashArray = slashMatches.Cast<Match>().Select(match => match.Index).ToList();
                var slashedInvokes = Regex.Matches(xsltContent, "n1:Invoice", RegexOptions.IgnoreCase | RegexOptions.Multiline);
                var filtered = slashedInvokes.Cast<Match>().Where(match => !slashArray.Contains(match.Index - 2)).Select(match => match.Index).ToList();

                // The indices in filtered are ascending and refer to the unmodified string, and
                // each insert shifts later text right by 2. pointer adds that shift: indices 10
                // and 30 are inserted at 10 and 32.
                var pointer = 0;
                foreach (var index in filtered)
                {
                    xsltContent = xsltContent.Insert(index + pointer, "//");
                    pointer = pointer + 2;
                }
                // A name already written as "/n1:Invoice" has just become "///n1:Invoice".
                // Removing the first slash of each match turns it back into "//n1:Invoice". Each
                // removal shifts later matches left by one, so matches at 5 and 40 are removed at
                // 5 and then 39.
                pointer = 0;
                var tripleSlashes = Regex.Matches(xsltContent, "///n1:Invoice", RegexOptions.IgnoreCase | RegexOptions.Multiline);
                foreach (var index in tripleSlashes.Cast<Match>().Select(match => match.Index).ToList())
                {
                    xsltContent = xsltContent.Remove(index - pointer, 1);
                    pointer = pointer + 1;
                }

                // The patched text is written to a fresh temp file, and that path becomes the
                // BaseUri of the compile options.
                var tempXslt = GetTempFileName();
                File.WriteAllText(tempXslt, xsltContent, Encoding.UTF8);

                var args = new XsltCompileOptions
                {
                    BaseUri = new Uri(tempXslt)
                };

                var sxp = new SystemXsltProcessor();

                // A null XmlResolver keeps the reader from fetching external resources, while
                // DtdProcessing.Parse still accepts an inline DTD.
                var readerSettings = new XmlReaderSettings
                {
                    XmlResolver = null,
                    DtdProcessing = DtdProcessing.Parse
                };

                using (var stream = new StreamReader(tempXslt, Encoding.UTF8))
                using (var reader = XmlReader.Create(stream, readerSettings))
                {
                    sxp.Compile(reader, args);
                }
                IXPathNavigable xslDoc;
                // The temp file is opened again because the earlier reader was disposed, and the
                // navigable document needs its own pass over the text.
                using (var stream = new StreamReader(tempXslt, Encoding.UTF8))
                using (var reader = XmlReader.Create(stream, readerSettings))
                {
                    xslDoc = sxp.ItemFactory.CreateNodeReadOnly(reader);
                }
                // Debug information for the stylesheet is generated only when a debugger is
                // attached.
                var xslt = new XslCompiledTransform(Debugger.IsAttached);
                xslt.Load(xslDoc, sxp.Settings, (XmlResolver)args.XmlResolver);


                IXPathNavigable xpath;
                // With no encoding given, StreamReader detects the encoding from a byte order mark
                // and otherwise reads UTF-8.
                using (var xmlStream = new StreamReader(xmlPath))
                {
                    xpath = sxp.ItemFactory.CreateNodeReadOnly(xmlStream);
                }
                var tempFile = GetTempFileName();

                // FileMode.Create truncates the empty file GetTempFileName has already created.
                using (var outStream = new StreamWriter(new FileStream(tempFile, FileMode.Create), Encoding.UTF8))
                {

                    xslt.Transform(xpath, new XsltArgumentList(), outStream);
                }
                var conversionResult = File.ReadAllText(tempFile, Encoding.UTF8);
                // Only the declared charset text changes. The string is still encoded as UTF-8 for
                // the Base64 line below.
                conversionResult = Regex.Replace(conversionResult, "charset=utf-8", "charset=windows-1254", RegexOptions.IgnoreCase | RegexOptions.Multiline);

                Console.WriteLine(Convert.ToBase64String(Encoding.UTF8.GetBytes(conversionResult)));

            }
            catch (Exception)
            {
                RenderWithGeneralXslt(xmlPath);
            }
        }


        /// <summary>
        /// Runs the same pipeline as RenderMeOld over the embedded "general" stylesheet. It leaves
        /// out the InvoicedQuantity rewrite and the triple-slash pass, and it has no catch, so any
        /// exception goes to its caller.
        /// </summary>
        public static void RenderWithGeneralXslt(string xmlPath)
        {
            var xslt = Properties.Resources.general;

            xslt = Regex.Replace(xslt, "\\$words", "msxsl:node-set($words)", RegexOptions.IgnoreCase | RegexOptions.Multiline);

            var m = Regex.Match(xslt, "<head>");

            if (m.Success)
            {
                xslt = xslt.Insert(m.Captures[0].Index + m.Captures[0].Length, "<meta http-equiv=\"X-UA-Compatible\" content=\"IE=edge,chrome=1\"/>");
            }

            xslt = Regex.Replace(xslt, "<meta http-equiv=\"Content-Type\" content=\"([^<]*)\"", "<meta http-equiv=\"X-UA-Compatible\" content=\"IE=edge\"", RegexOptions.IgnoreCase | RegexOptions.Multiline);


            xslt = Regex.Replace(xslt, "<xsl:text> </xsl:text>", "<xsl:text>&#160;</xsl:text>", RegexOptions.IgnoreCase | RegexOptions.Multiline);
            xslt = Regex.Replace(xslt, "<xsl:text> ", "<xsl:text>&#160;", RegexOptions.IgnoreCase | RegexOptions.Multiline);
            xslt = Regex.Replace(xslt, " </xsl:text>", "&#160;</xsl:text>", RegexOptions.IgnoreCase | RegexOptions.Multiline);

            xslt = Regex.Replace(xslt, "// n1:Invoice", "//n1:Invoice", RegexOptions.IgnoreCase | RegexOptions.Multiline);
            var slashMatches = Regex.Matches(xslt, "//n1:Invoice", RegexOptions.IgnoreCase | RegexOptions.Multiline);
            var slashArray = slashMatches.Cast<Match>().Select(match => match.Index).ToList();
            var slashedInvokes = Regex.Matches(xslt, "n1:Invoice", RegexOptions.IgnoreCase | RegexOptions.Multiline);
            var filtered = slashedInvokes.Cast<Match>().Where(match => !slashArray.Contains(match.Index - 2)).Select(match => match.Index).ToList();

            // Uses the same offset arithmetic as RenderMeOld: each earlier "//" insert moves later
            // original indices right by 2.
            var pointer = 0;
            foreach (var index in filtered)
            {
                xslt = xslt.Insert(index + pointer, "//");
                pointer = pointer + 2;
            }

            var tempXslt = GetTempFileName();
            File.WriteAllText(tempXslt, xslt, Encoding.UTF8);

            var args = new XsltCompileOptions
            {
                BaseUri = new Uri(tempXslt)
            };

            var sxp = new SystemXsltProcessor();
            var readerSettings = new XmlReaderSettings
            {
                XmlResolver = null,
                DtdProcessing = DtdProcessing.Parse
            };
            using (var stream = new StreamReader(tempXslt, Encoding.UTF8))
            using (var reader = XmlReader.Create(stream, readerSettings))
            {
                sxp.Compile(reader, args);
            }
            IXPathNavigable xslDoc;
            using (var stream = new StreamReader(tempXslt, Encoding.UTF8))
            using (var reader = XmlReader.Create(stream, readerSettings))
            {
                xslDoc = sxp.ItemFactory.CreateNodeReadOnly(reader);
            }
            var xslCompiledTransform = new XslCompiledTransform(Debugger.IsAttached);
            xslCompiledTransform.Load(xslDoc, sxp.Settings, (XmlResolver)args.XmlResolver);

            IXPathNavigable doc;
            using (var xmlStream = new StreamReader(xmlPath))
            {
                doc = sxp.ItemFactory.CreateNodeReadOnly(xmlStream);
            }
            var tempFile = GetTempFileName();

            using (var outStream = new StreamWriter(new FileStream(tempFile, FileMode.Create), Encoding.UTF8))
            {
                xslCompiledTransform.Transform(doc, new XsltArgumentList(), outStream);
            }

            var conversionResult = File.ReadAllText(tempFile, Encoding.UTF8);
            conversionResult = Regex.Replace(conversionResult, "charset=utf-8", "charset=windows-1254", RegexOptions.IgnoreCase | RegexOptions.Multiline);


            // The output format matches RenderMeOld: one console line of Base64 over the UTF-8
            // bytes of the whole result.
            Console.WriteLine(Convert.ToBase64String(Encoding.UTF8.GetBytes(conversionResult)));
        }

        /// <summary>
        /// A separate pipeline built on plain XslCompiledTransform. The source is loaded into an
        /// XDocument and the result is written into another XDocument. If that transform throws
        /// InvalidOperationException, it is rerun into a temp file instead. Other exceptions reach
        /// the caller.
        /// </summary>
        public static void Render(string xmlPath, string xsltPath)
        {
            var tempXslt = xsltPath;

            // The stylesheet is read with BOM detection, falling back to UTF-8. tempXslt is always
            // replaced by the patched temp copy before it is used.
            using (var sr = new StreamReader(xsltPath))
            {
                var stylesheetContent = sr.ReadToEnd();

                var m = Regex.Match(stylesheetContent, "<head>");

                if (m.Success)
                {
                    stylesheetContent = stylesheetContent.Insert(m.Captures[0].Index + m.Captures[0].Length, "<meta http-equiv=\"X-UA-Compatible\" content=\"IE=edge,chrome=1\"/>");
                }

                var htmlEncodingFix = Regex.Replace(stylesheetContent, "<meta http-equiv=\"Content-Type\" content=\"([^<]*)\"", "<meta http-equiv=\"X-UA-Compatible\" content=\"IE=edge\"", RegexOptions.IgnoreCase | RegexOptions.Multiline);
                // The same greedy [^<]* removes every attribute up to the last quote before the
                // next '<': <td childtagid="a" class="b"> becomes <td >.
                htmlEncodingFix = Regex.Replace(htmlEncodingFix, "childtagid=\"([^<]*)\"", string.Empty, RegexOptions.IgnoreCase | RegexOptions.Multiline);
                // Case-insensitive, so charset="utf-8" is removed too, for example leaving <meta
                // /> from <meta charset="UTF-8"/>.
                htmlEncodingFix = Regex.Replace(htmlEncodingFix, "charset=\"UTF-8\"", string.Empty, RegexOptions.IgnoreCase | RegexOptions.Multiline);

                tempXslt = GetTempFileName();

                // StreamWriter without an encoding writes UTF-8 without a BOM, which matches the
                // UTF-8 reader used to load it below.
                using (var tempSw = new StreamWriter(tempXslt))
                {
                    tempSw.Write(htmlEncodingFix);
                }
            }

            // This file is only written by the InvalidOperationException fallback.
            var xmlPath2 = GetTempFileName();

            var doc = new XmlDocument();
            // A null XmlResolver keeps external entities and DTDs in the source from being
            // fetched. The loaded document is then copied into an XDocument through XmlNodeReader.
            using (var xmlTextReader = new XmlTextReader(new StreamReader(xmlPath, Encoding.UTF8)) { XmlResolver = null })
            {
                doc.Load(xmlTextReader);
            }

            using (var nodeReader = new XmlNodeReader(doc))
            {
                var xmlReader = XDocument.Load(nodeReader);

                var resultXmlDoc = new XDocument();

                using (var destWriter = resultXmlDoc.CreateWriter())
                {
                    var xslProc = new XslCompiledTransform();
                    var settings = new XmlReaderSettings
                    {
                        XmlResolver = null,
                        DtdProcessing = DtdProcessing.Parse
                    };


                    using (var stream = new StreamReader(tempXslt, Encoding.UTF8))
                    using (var reader = XmlReader.Create(stream, settings))
                    {
                        // XsltSettings.Default turns off the document() function and embedded
                        // script blocks.
                        xslProc.Load(reader, XsltSettings.Default, new XmlUrlResolver());

                        try
                        {
                            using (var r = xmlReader.CreateReader())
                            {
                                xslProc.Transform(r, destWriter);
                            }
                        }
                        catch (InvalidOperationException)
                        {
                            using (var w = new XmlTextReader(new StreamReader(xmlPath, Encoding.UTF8)) { XmlResolver = null })
                            using (var dw = new XmlTextWriter(xmlPath2, Encoding.UTF8))
                            {
                                xslProc.Transform(w, dw);
                            }

                            var stringToWrite = new StringBuilder(File.ReadAllText(xmlPath2, Encoding.UTF8));
                            Console.WriteLine(Convert.ToBase64String(Encoding.UTF8.GetBytes(stringToWrite.ToString())));

                            return;
                        }
                    }

                }

                // The XDocument result is copied into an XmlDocument, and its OuterXml becomes the
                // printed Base64 text.
                using (var r = resultXmlDoc.CreateReader())
                {
                    var res = new XmlDocument();
                    res.Load(r);

                    var resultToWrite = new StringBuilder(res.OuterXml);
                    Console.WriteLine(Convert.ToBase64String(Encoding.UTF8.GetBytes(resultToWrite.ToString())));
                }
            }
        }

        /// <summary>
        /// Compiles the stylesheet exactly as given, with no text patching, and saves the result to
        /// savePath as UTF-8. Success is reported as "1" and any exception as "0". new
        /// Uri(xsltPath) throws for a relative path, so a relative stylesheet path always reports
        /// "0".
        /// </summary>
        public static void RenderXslt(string xmlPath, string xsltPath, string savePath)
            {
           

            try
            {
                var args = new XsltCompileOptions
                {
                    BaseUri = new Uri(xsltPath)
                };

                var sxp = new SystemXsltProcessor();

                var readerSettings = new XmlReaderSettings
                {
                    XmlResolver = null,
                    DtdProcessing = DtdProcessing.Parse
                };

                using (var stream = new StreamReader(xsltPath, Encoding.UTF8))
                using (var reader = XmlReader.Create(stream, readerSettings))
                {
                    sxp.Compile(reader, args);
                }

                IXPathNavigable xslDoc = null;
                using (var stream = new StreamReader(xsltPath, Encoding.UTF8))
                using (var reader = XmlReader.Create(stream, readerSettings))
                {
                    xslDoc = sxp.ItemFactory.CreateNodeReadOnly(reader);
                }

                var xslt = new XslCompiledTransform(Debugger.IsAttached);
                xslt.Load(xslDoc, sxp.Settings, (XmlResolver)args.XmlResolver);

                IXPathNavigable xpath;
                using (var xmlStream = new StreamReader(xmlPath))
                {
                    xpath = sxp.ItemFactory.CreateNodeReadOnly(xmlStream);
                }

                // FileMode.Create overwrites an existing savePath. If the transform fails after
                // this point, the file stays behind with whatever was written and "0" is printed.
                using (var outStream = new StreamWriter(new FileStream(savePath, FileMode.Create), Encoding.UTF8))
                {
                    xslt.Transform(xpath, new XsltArgumentList(), outStream);
                }

                Console.WriteLine("1");
            }
            catch (Exception)
            {
                Console.WriteLine("0");
            }
        }

        /// <summary>
        /// Transforms in memory and returns a new XmlDocument, with no stylesheet patching and no
        /// catch. The stylesheet reader uses default settings, which reject a DTD.
        /// </summary>
        public static XmlDocument Render(XmlDocument document, string xsltPath)
        {
            var settings = new XmlWriterSettings
            {
                Encoding = System.Text.Encoding.UTF8,
                ConformanceLevel = ConformanceLevel.Fragment
            };

            using (var nodeReader = new XmlNodeReader(document))
            {
                var xmlReader = XDocument.Load(nodeReader);

                var resultXmlDoc = new XDocument();
                // The XDocument writer is wrapped in an XmlWriter with Fragment conformance and
                // UTF-8 settings.
                using (var destWriter = XmlWriter.Create(resultXmlDoc.CreateWriter(), settings))
                {
                    var xslt = new XslCompiledTransform();
                    using (var reader = new StreamReader(xsltPath))
                    using (var xsltReader = XmlReader.Create(reader))
                    {
                        xslt.Load(xsltReader);
                    }

                    using (var r = xmlReader.CreateReader())
                        xslt.Transform(r, destWriter);
                }

                using (var r = resultXmlDoc.CreateReader())
                {
                    var res = new XmlDocument();
                    // Loading into an XmlDocument needs a well-formed result with a single root
                    // element, or this throws to the caller.
                    res.Load(r);
                    return res;
                }
            }
        }


        /// <summary>
        /// Returns the path of a new, empty file named efatura_&lt;guid&gt;.tmp in the temp folder.
        /// FileMode.CreateNew guarantees the file exists when the path is returned, and the path is
        /// passed to EDocFileHelper.Instance.AddTempFile while the file is open. On any exception,
        /// Path.GetTempFileName supplies a file instead, and that path is not passed to
        /// AddTempFile.
        /// </summary>
        public static string GetTempFileName()
        {
            try
            {
                var fileName = Path.Combine(Path.GetTempPath(), string.Format("efatura_{0}.tmp", Guid.NewGuid()));
                if (File.Exists(fileName))
                    File.Delete(fileName);

                using (var fs = new FileStream(fileName, FileMode.CreateNew))
                {
                    EDocFileHelper.Instance.AddTempFile(fileName);
                }
                return fileName;
            }
            catch (Exception)
            {
                return Path.GetTempFileName();
            }
        }
    }
}
