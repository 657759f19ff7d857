using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using Dorlevel.EFatura;
using Dorlevel.EFatura.Common;
using EFaturaConsole.Tests;
using Xunit;

namespace Dorlevel.Tests
{
    /// <summary>
    /// An invoice shown with the XSLT it carries: GetXsltPath takes it out, Render runs it (EFaturaConsole's render verb),
    /// CreatePDFFile prints the HTML to PDF (wkhtmltopdf).
    /// </summary>
    public class RenderTests
    {
        [Fact]
        public void Invoice_RendersWithItsOwnXsltToHtmlAndPdf()
        {
            var invoice = ModelTests.Invoice();
            invoice.AddAdditionalDocumentReference(new DocumentReferenceType(File.ReadAllBytes(ConsoleProcess.Data("invoice.xslt")), "GIB2024000000042.xslt"));
            var facade = new EFaturaFacade { Obj = invoice };
            var xml = facade.SerializeObject();
            var xmlPath = Path.Combine(Path.GetTempPath(), invoice.UUID.Value + ".xml");
            File.WriteAllText(xmlPath, xml, new UTF8Encoding(false));

            var xsltPath = facade.GetXsltPath(xmlPath, 0);
            Assert.Equal(Path.ChangeExtension(xmlPath, ".xslt"), xsltPath);
            var html = facade.Render(xml, xsltPath);
            Assert.Contains("<h1 id=\"number\">GIB-2024000000042</h1>", html);
            Assert.Contains("<p id=\"customer\">Örnek Ticaret Ltd. Şti.</p>", html);
            Assert.Contains("<p id=\"payable\">118.5</p>", html);

            var pdf = facade.CreatePDFFile(html);
            Assert.Equal("%PDF-", Encoding.ASCII.GetString(File.ReadAllBytes(pdf), 0, 5));
            var text = Process.Start(new ProcessStartInfo("pdftotext", $"\"{pdf}\" -") { UseShellExecute = false, RedirectStandardOutput = true })
                .StandardOutput.ReadToEnd();
            Assert.Contains("GIB-2024000000042", text);
            Assert.Contains("Örnek Ticaret Ltd. Şti.", text);
        }
    }
}
