/*
 * Appends timestamped, severity-prefixed lines to one text file per day under the user's
 * application data folder. Log checks the enabled field, then routes by LogType to a writer that
 * gets its path from GetFolder.
 */
using System;
using System.IO;
using EFatura.Enums;
using System.Runtime.InteropServices;

namespace EFatura.Utility
{
    [ComVisible(false)]
    public class NetLogger
    {
        /// <summary>
        /// Checked first in Log; while false, no file or folder is touched.
        /// </summary>
        bool enabled = false;

        public void Log(string message, LogType type)
        {
            if(!enabled)
                return;

            switch (type)
            {
                case LogType.Error:
                    WriteErrorLog(message);
                    return;

                case LogType.Info:
                    WriteInfoLog(message);
                    return;

                default:
                    return;
            }
        }

        void WriteErrorLog(string message)
        {
            var filePath = GetFolder();

            // TimeOfDay prints fractional seconds, unlike the HH:mm:ss format used for info lines.
            message = $"Hata - {DateTime.Now.TimeOfDay} -- " + message;

            // The newline goes before each appended entry, so the file starts with its first
            // message.
            if (File.Exists(filePath))
                File.AppendAllText(filePath, Environment.NewLine + message);
            else
                File.WriteAllText(filePath, message);
        }


        void WriteInfoLog(string message)
        {

            var filePath = GetFolder();

            message = $"Bilgi - {DateTime.Now.ToString("HH:mm:ss")} -- " + message;

            if (File.Exists(filePath))
                File.AppendAllText(filePath, Environment.NewLine + message);
            else
                File.WriteAllText(filePath, message);
        }


        string GetFolder()
        {
            string folder = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);

            string folder_path = Path.Combine(folder, @"Logo\DorlevelLogs\E-Fatura\");

            if (!Directory.Exists(folder_path))
                Directory.CreateDirectory(folder_path);

            // The folder is created before this path returns; the dd.MM.yyyy name gives one file
            // per local day.
            folder = Path.Combine(folder_path, DateTime.Today.ToString("dd.MM.yyyy") + ".txt");

            return folder;
        }
    }
}
