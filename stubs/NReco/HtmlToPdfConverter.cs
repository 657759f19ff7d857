// Stand-in for NReco.PdfGenerator (not served by NuGet): HtmlToPdfConverter.GeneratePdf over the
// wkhtmltopdf program from Debian (package wkhtmltopdf), run headless.
using System;
using System.Diagnostics;
using System.IO;
using System.Text;

namespace NReco.PdfGenerator
{
    public class HtmlToPdfConverter
    {
        /// <summary>The wkhtmltopdf program; found on the PATH by default.</summary>
        public string WkHtmlToPdfExeName { get; set; } = "wkhtmltopdf";

        public byte[] GeneratePdf(string htmlContent)
        {
            var html = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".html");
            var pdf = Path.ChangeExtension(html, ".pdf");
            File.WriteAllText(html, htmlContent, new UTF8Encoding(false));
            try
            {
                var start = new ProcessStartInfo(WkHtmlToPdfExeName, $"--quiet --encoding utf-8 \"{html}\" \"{pdf}\"")
                {
                    UseShellExecute = false,
                    RedirectStandardError = true,
                    CreateNoWindow = true
                };
                if (string.IsNullOrEmpty(Environment.GetEnvironmentVariable("QT_QPA_PLATFORM")))
                    start.EnvironmentVariables["QT_QPA_PLATFORM"] = "offscreen";
                using (var process = Process.Start(start))
                {
                    var error = process.StandardError.ReadToEnd();
                    process.WaitForExit();
                    if (process.ExitCode != 0 || !File.Exists(pdf))
                        throw new Exception("wkhtmltopdf failed: " + error);
                }
                return File.ReadAllBytes(pdf);
            }
            finally
            {
                File.Delete(html);
                File.Delete(pdf);
            }
        }
    }
}
