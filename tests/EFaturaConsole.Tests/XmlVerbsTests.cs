using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using EFaturaContracts;
using EFaturaContracts.Result;
using Xunit;
using static EFaturaConsole.Tests.ConsoleProcess;

namespace EFaturaConsole.Tests
{
    /// <summary>
    /// Rendering and Schematron validation of a UBL-TR invoice.
    /// </summary>
    public class XmlVerbsTests
    {
        [Fact]
        public void Render_UsesTheDocumentsStylesheetWithItsExsltFunctions()
        {
            var html = Text(Run("render", Data("invoice.xml"), Data("invoice.xslt")));
            Assert.Contains("<h1 id=\"number\">GIB-2024000000001</h1>", html);
            Assert.Contains("<p id=\"largest-line\">150</p>", html);
            Assert.Contains("<p id=\"customer\">Örnek Ticaret Ltd. Şti.</p>", html);
            Assert.Contains("charset=windows-1254", html);
        }

        [Fact]
        public void Render_FallsBackToTheGeneralViewWhenTheStylesheetFails()
        {
            var html = Text(Run("render", Data("invoice.xml"), Data("missing.xslt")));
            Assert.Contains("<title>e-Fatura</title>", html);
            Assert.Contains("<td>Dorlevel Yazılım A.Ş.</td>", html);
            Assert.Contains("<td>236.00 TRY</td>", html);
            Assert.Contains("Teslimat depodan yapılacaktır.<br>Ödeme 30 gün içindedir.<br>", html);
        }

        [Theory]
        [InlineData("")]
        [InlineData("<p>Fatura</p>")] // a second root element: the fallback transform path
        public void Render_KeepsMarkupInTheInvoicesTextEscaped(string afterHtml)
        {
            XNamespace cac = "urn:oasis:names:specification:ubl:schema:xsd:CommonAggregateComponents-2";
            XNamespace cbc = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2";
            var invoice = XDocument.Load(Data("invoice.xml"));
            invoice.Root.Element(cac + "AccountingCustomerParty").Descendants(cbc + "Name").First().Value = "<b>x</b>";
            var xml = Path.GetTempFileName();
            invoice.Save(xml);
            var xslt = Path.GetTempFileName();
            File.WriteAllText(xslt, "<xsl:stylesheet version=\"1.0\" xmlns:xsl=\"http://www.w3.org/1999/XSL/Transform\" xmlns:cac=\"" + cac.NamespaceName + "\" xmlns:cbc=\"" + cbc.NamespaceName + "\">"
                + "<xsl:template match=\"/\"><html><body><p id=\"customer\"><xsl:value-of select=\"//cac:AccountingCustomerParty//cbc:Name\"/></p></body></html>"
                + afterHtml + "</xsl:template></xsl:stylesheet>");
            var output = new StringWriter();
            var console = Console.Out;
            Console.SetOut(output);
            try
            {
                XmlProvider.Render(xml, xslt);
            }
            finally
            {
                Console.SetOut(console);
            }
            Assert.Contains("<p id=\"customer\">&lt;b&gt;x&lt;/b&gt;</p>", Text(output.ToString().Trim()));
            File.Delete(xml);
            File.Delete(xslt);
        }

        [Fact]
        public void RenderXslt_WritesTheViewToTheGivenFile()
        {
            var html = Path.GetTempFileName();
            Assert.Equal("1", Run("renderxslt", Data("invoice.xml"), Data("invoice.xslt"), html));
            Assert.Contains("<p id=\"payable\">236.00</p>", File.ReadAllText(html));
            Assert.Equal("0", Run("renderxslt", Data("invoice.xml"), Data("missing.xslt"), html));
            File.Delete(html);
        }

        [Fact]
        public void Validate_ReportsEachFailedAssertionOfAnInvalidDocument()
        {
            Assert.Equal("", Text(Run("Validate", Data("invoice.xml"), Data("schematron.xslt"))));

            XNamespace cbc = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2";
            var invoice = XDocument.Load(Data("invoice.xml"));
            invoice.Root.Element(cbc + "UUID").Remove();
            invoice.Root.Element(cbc + "LineCountNumeric").Value = "3";
            var invalid = Path.GetTempFileName();
            invoice.Save(invalid);
            Assert.Equal(new[] { "UUID (ETTN) 36 karakter olmalıdır.", "LineCountNumeric fatura satırı sayısına eşit olmalıdır." },
                Text(Run("Validate", invalid, Data("schematron.xslt"))).Split('\n'));
            File.Delete(invalid);
        }

        [Theory]
        [InlineData()]
        [InlineData("unknownVerb")]
        [InlineData("getdeviceinfo")]
        [InlineData("getdeviceinfobypassword")]
        [InlineData("getslotInfo", "lib", "1234")]
        [InlineData("getlibraryinfo")]
        [InlineData("signdata", "data")]
        [InlineData("render", "invoice.xml")]
        [InlineData("renderxslt", "invoice.xml", "invoice.xslt")]
        [InlineData("getProxy", "extra")]
        [InlineData("hasModule")]
        [InlineData("Validate", "invoice.xml")]
        public void WrongArguments_AreRefused(params string[] args)
        {
            Assert.Equal("Wrong type of arguments", Run(args));
        }

        [Fact]
        public void CheckModuleDetail_WithWrongArguments_AnswersAnErrorResult()
        {
            var result = (BaseResult)Decode(Run("checkModuleDetail", "89"));
            Assert.Equal(ResultCodes.Error, result.ResultCode);
            Assert.Equal("Wrong type of arguments", result.ResultMessage);
        }
    }
}
