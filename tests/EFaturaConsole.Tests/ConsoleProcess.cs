using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text;
using Xunit;

// The console runs as its own process (it ends by killing itself), one verb at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace EFaturaConsole.Tests
{
    internal static class ConsoleProcess
    {
        private static readonly string Directory = Path.GetDirectoryName(typeof(ConsoleProcess).Assembly.Location);

        public static string Data(string name) => Path.Combine(Directory, "Data", name);

        /// <summary>
        /// Runs `mono EFaturaConsole.exe args...` and returns what it printed on stdout.
        /// </summary>
        public static string Run(params string[] args)
        {
            var start = new ProcessStartInfo("mono", "EFaturaConsole.exe " + string.Join(" ", args.Select(a => "\"" + a + "\"")))
            {
                WorkingDirectory = Directory,
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true
            };
            start.EnvironmentVariables["SOFTHSM2_CONF"] = Token.Instance.Conf;
            using (var process = Process.Start(start))
            {
                process.ErrorDataReceived += (s, e) => { };
                process.BeginErrorReadLine();
                var output = process.StandardOutput.ReadToEnd();
                Assert.True(process.WaitForExit(120000), "EFaturaConsole.exe did not end");
                return output.Trim();
            }
        }

        public static object Decode(string base64) =>
            new BinaryFormatter().Deserialize(new MemoryStream(Convert.FromBase64String(base64)));

        public static string Text(string base64) => Encoding.UTF8.GetString(Convert.FromBase64String(base64));
    }

    /// <summary>
    /// The SoftHSM2 token that stubs/SoftHsm/make-token.sh makes (or finds) once for all tests.
    /// </summary>
    internal class Token
    {
        public static readonly Token Instance = new Token();

        public string Conf, Library, Pin;
        public int Slot;

        private Token()
        {
            var root = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
            while (!File.Exists(Path.Combine(root.FullName, "Dorlevel.sln")))
                root = root.Parent;
            var start = new ProcessStartInfo("bash", Path.Combine(root.FullName, "stubs", "SoftHsm", "make-token.sh"))
            {
                UseShellExecute = false,
                RedirectStandardOutput = true
            };
            using (var process = Process.Start(start))
            {
                var values = process.StandardOutput.ReadToEnd().Split('\n').Where(l => l.Contains("="))
                    .ToDictionary(l => l.Substring(0, l.IndexOf('=')), l => l.Substring(l.IndexOf('=') + 1));
                process.WaitForExit();
                Assert.Equal(0, process.ExitCode);
                Conf = values["SOFTHSM2_CONF"];
                Library = values["LIBRARY"];
                Pin = values["PIN"];
                Slot = int.Parse(values["SLOT"]);
            }
        }
    }
}
