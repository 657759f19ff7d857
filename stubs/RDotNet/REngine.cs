// Stand-in for R.NET (RDotNet), through which the AI service (002) runs R (see README). R.NET is not
// served here, so this small working replacement keeps one R process of this machine (Debian's
// r-base-core, started as <R home>/bin/R) open on pipes: Evaluate runs the text there, SetSymbol and
// GetSymbol carry numeric vectors across as text. R packages that the setup's R64 carries and Debian
// lacks (ATAforecasting, see RDotNet.csproj) are put first on R's library path. Only the members the
// service calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;

namespace RDotNet
{
    public class EvaluationException : Exception
    {
        public EvaluationException(string message) : base(message) { }
    }

    public class REngine
    {
        private const string Marker = "@@RDOTNET@@";
        private static string _rPath;
        private static string _rHome;
        private static REngine _instance;
        private readonly object _lock = new object();
        private Process _process;

        /// <summary>Remembers where R is; the process starts in Initialize.</summary>
        public static void SetEnvironmentVariables(string rPath = null, string rHome = null)
        {
            _rPath = rPath;
            _rHome = rHome;
        }

        public static REngine GetInstance()
        {
            return _instance ?? (_instance = new REngine());
        }

        public void Initialize()
        {
            if (_process != null) return;
            var info = new ProcessStartInfo(Path.Combine(_rHome, "bin", "R"), "--slave --no-save --no-restore")
            {
                UseShellExecute = false,
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                StandardOutputEncoding = Encoding.UTF8
            };
            info.EnvironmentVariables["PATH"] = _rPath + Path.PathSeparator + "/usr/local/bin:/usr/bin:/bin";
            info.EnvironmentVariables.Remove("R_HOME");
            info.EnvironmentVariables["R_LIBS"] = typeof(REngine).Assembly.GetCustomAttributes(typeof(System.Reflection.AssemblyMetadataAttribute), false)
                .Cast<System.Reflection.AssemblyMetadataAttribute>().First(a => a.Key == "RLibrary").Value;
            _process = Process.Start(info);
            _process.ErrorDataReceived += (s, e) => { };
            _process.BeginErrorReadLine();
            Run("invisible(NULL)");
        }

        public void Evaluate(string statement)
        {
            Run(statement);
        }

        public void SetSymbol(string name, SymbolicExpression expression)
        {
            var values = ((NumericVector)expression).Select(v => double.IsNaN(v) ? "NA_real_" : v.ToString("R", CultureInfo.InvariantCulture));
            Run(name + " <- c(" + string.Join(", ", values) + ")");
        }

        public SymbolicExpression GetSymbol(string name)
        {
            return new SymbolicExpression(this, name);
        }

        public NumericVector CreateNumericVector(int length)
        {
            return new NumericVector(new double[length]);
        }

        internal double[] ReadNumeric(string name)
        {
            return Run("cat(sprintf('%.17g', as.numeric(get('" + name + "'))), sep = '\\n')")
                .Where(l => l.Length > 0)
                .Select(l => double.TryParse(l, NumberStyles.Float, CultureInfo.InvariantCulture, out var d) ? d : double.NaN)
                .ToArray();
        }

        /// <summary>Runs the text in the global environment; lines it prints are returned, an R error is thrown.</summary>
        private List<string> Run(string statement)
        {
            var literal = "\"" + statement.Replace("\\", "\\\\").Replace("\"", "\\\"").Replace("\r", "").Replace("\n", "\\n") + "\"";
            lock (_lock)
            {
                if (_process == null || _process.HasExited) throw new EvaluationException("R is not running");
                _process.StandardInput.WriteLine(".rdotnet <- tryCatch({ eval(parse(text = " + literal + "), envir = globalenv()); 'OK' }, error = function(e) paste('ERROR', conditionMessage(e)))");
                _process.StandardInput.WriteLine("cat('\\n" + Marker + "', gsub('\\n', ' ', .rdotnet), '\\n', sep = ''); flush(stdout())");
                _process.StandardInput.Flush();
                var lines = new List<string>();
                string line;
                while ((line = _process.StandardOutput.ReadLine()) != null)
                {
                    if (line.StartsWith(Marker))
                    {
                        var status = line.Substring(Marker.Length);
                        if (status != "OK") throw new EvaluationException(status.StartsWith("ERROR ") ? status.Substring(6) : status);
                        if (lines.Count > 0 && lines[lines.Count - 1].Length == 0) lines.RemoveAt(lines.Count - 1);
                        return lines;
                    }
                    lines.Add(line);
                }
                throw new EvaluationException("R ended");
            }
        }
    }

    /// <summary>An R value named in the session; AsNumeric reads it as numbers.</summary>
    public class SymbolicExpression
    {
        private readonly REngine _engine;
        private readonly string _name;

        internal SymbolicExpression(REngine engine, string name)
        {
            _engine = engine;
            _name = name;
        }

        public NumericVector AsNumeric()
        {
            return this as NumericVector ?? new NumericVector(_engine.ReadNumeric(_name));
        }
    }

    public class NumericVector : SymbolicExpression, IEnumerable<double>
    {
        private readonly double[] _values;

        internal NumericVector(double[] values) : base(null, null)
        {
            _values = values;
        }

        public int Length => _values.Length;

        public double this[int index]
        {
            get => _values[index];
            set => _values[index] = value;
        }

        public IEnumerator<double> GetEnumerator() => ((IEnumerable<double>)_values).GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => _values.GetEnumerator();
    }
}
