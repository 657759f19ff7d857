using System;
using System.IO;

namespace EFaturaContracts {
    /// <summary>
    /// debug icin logger sinifi
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public static class EfLogger {
        private static readonly object Locker = new object();

        /// <summary>
        /// Logs to the daily "eflog" file in the temp folder.
        /// </summary>
        /// <param name="source">Name of the assembly and the method calling the <see cref="EfLogger.Log"/> method.</param>
        /// <param name="message">Message to log.</param>
        [System.Runtime.InteropServices.ComVisible(false)]
        public static void Log(string source, string message) {
            lock (Locker) {
                using (var fs = new FileStream(Path.Combine(Path.GetTempPath(), string.Format("eflog{0}{1:00}{2:00}.txt", DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day)), FileMode.Append, FileAccess.Write, FileShare.None)) {
                    var sw = new StreamWriter(fs);
                    sw.WriteLine("{0}: :" + source + ": : " + message, DateTime.Now);
                    sw.Flush();
                    fs.Close();
                }
            }
        }
    }
}
