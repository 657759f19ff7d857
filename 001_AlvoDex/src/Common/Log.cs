using System;
using System.IO;
using AlvoDex.Shared.Enums;

namespace AlvoDex.Common
{
    /// <summary>
    /// Appends timestamped lines to one log file.
    /// </summary>
    public class Log
    {
        private readonly string _filePath;

        public Log(string filePath)
        {
            _filePath = filePath;
        }

        /// <summary>
        /// Records that the named method was entered.
        /// </summary>
        public void Default(string method) => Write("Started", LogStatus.Debug, method);

        public void Write(string message, LogStatus status, string method)
        {
            File.AppendAllText(_filePath, $"{DateTime.Now:yyyy-MM-dd HH:mm:ss} [{status}] {method}: {message}{Environment.NewLine}");
        }
    }
}
