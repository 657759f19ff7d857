#region ***** Namespaces *****
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using Dorlevel.Framework.Settings;
using Dorlevel.Framework.Types;
using Dorlevel.Framework.Utils.Extensions;

#endregion

namespace Dorlevel.Framework.Diagnostics.Tracing
{
    /// <summary>
    /// NTrace base class for Console, File and custom based tracings
    /// </summary>
    [ComVisible(false)]
    public abstract class NTraceBase<TMsgPack, TInstanceType> : NSingleton<TInstanceType>, IDisposable
        where TMsgPack : NTraceMsgPack, new()
        where TInstanceType : NTraceBase<TMsgPack, TInstanceType>, new()
    {
        #region ***** Attributes / Properties *****

        #region Compile Time Attributes

        private int MaxFileSize;
        private int MaxFileCount;
        private NTraceLevel tLevel = NTraceLevel.Fatal;
        private string FileLogPath = "";

        #endregion

        #region Run Time Attributes

        /// <summary>
        /// Root directory for relative paths
        /// </summary>
        public static volatile string RootPath = string.Empty;
        /// <summary>
        /// External settings contained within <see cref="NTraceSettings" /> object
        /// Either this or config file can be used for settings
        /// </summary>
        public static volatile NTraceSettings TraceSettings = null;

        #endregion

        #endregion

        #region ***** Constructor *****

        /// <summary>
        /// Constructor
        /// </summary>
        public NTraceBase()
        {
            Configure();
        }

        #endregion

        #region ***** Service Logic Methods *****

        /// <summary>
        /// Refresh NTrace's listeners or writers. Every writer has a chunk size. This method will compare writers' chunk size with their file size
        /// and will flip recreate files when chunk size is greater than file size.
        /// </summary>
        private void RefreshListeners()
        {
            lock (Trace.Listeners)
            {
                List<NTraceFileWriter<TMsgPack>> tTraceListeners = Trace.Listeners.OfType<NTraceFileWriter<TMsgPack>>().Where(l => l.RequiresRecreate()).ToList();
                tTraceListeners.ForEach(lst =>
                {
                    lst.Close();
                    Trace.Listeners.Remove(lst);
                    Trace.Listeners.Add(GetNewTraceFileWriter());
                    DeleteOldFiles();
                });
            }
        }

        /// <summary>
        /// Deletes older than <see cref="MaxFileCount"/> files.
        /// </summary>
        private void DeleteOldFiles()
        {
            string tPath = Path.GetDirectoryName(FileLogPath);
            if (tPath == string.Empty)
                tPath = Directory.GetCurrentDirectory();
            string tFilename = Path.GetFileNameWithoutExtension(FileLogPath);
            string tFileExt = Path.GetExtension(FileLogPath);

            if (!Directory.Exists(tPath))
                return;

            string[] tFileNames = Directory.GetFiles(tPath, tFilename + "*" + tFileExt, SearchOption.TopDirectoryOnly).Where(f => f.EndsWith(tFileExt)).OrderByDescending(f => f, StringComparer.InvariantCultureIgnoreCase).ToArray();
            for (int i = MaxFileCount; i < tFileNames.Length; i++)
            {
                try
                {
                    File.Delete(tFileNames[i]);
                }
                catch (Exception) { }
            }
        }

        /// <summary>
        /// Creates new trace writer
        /// </summary>
        /// <returns></returns>
        private NTraceFileWriter<TMsgPack> GetNewTraceFileWriter()
        {
            string tFileExt = Path.GetExtension(FileLogPath);
            string tPath = Path.GetDirectoryName(FileLogPath);
            string tFilename = Path.GetFileNameWithoutExtension(FileLogPath);
            return new NTraceFileWriter<TMsgPack>(Path.Combine(tPath, tFilename + "_" + DateTime.Now.ToString("yyyyMMdd_HHmmss") + "_" + Process.GetCurrentProcess().Id) + tFileExt);
        }

        /// <summary>
        /// Configure NTrace from AppSettings
        /// </summary>
        private void ConfigureFromAppSettings()
        {
            try
            {
                tLevel = (NTraceLevel)NAppSettings.ReadSetting<int>("ntrace.level", (int)NTraceLevel.Fatal);
            }
            catch (Exception) //For servisability... You can use both...
            {
                tLevel = (NTraceLevel)Enum.Parse(typeof(NTraceLevel), NAppSettings.ReadSetting<string>("ntrace.level", "Error"));
            }

            Trace.AutoFlush = NAppSettings.ReadSetting<bool>("ntrace.autoflush", false);

            if (NAppSettings.ReadSetting<bool>("ntrace.enableconsolelog", false))
                Trace.Listeners.Add(new NTraceConsoleWriter<TMsgPack>());

            if (NAppSettings.ReadSetting<bool>("ntrace.enablefilelog", false))
            {
                FileLogPath = Path.Combine(RootPath, NAppSettings.ReadSetting<string>("ntrace.logfilepath", string.Empty));
                MaxFileSize = NAppSettings.ReadSetting<int>("ntrace.filemaxsize", 10); // 10 MB
                MaxFileCount = NAppSettings.ReadSetting<int>("ntrace.filemaxcount", 10); // 10 log file

                String tLogDir = FileLogPath.Assigned() ? Path.GetDirectoryName(FileLogPath) : string.Empty;
                if (tLogDir.Assigned() && !Directory.Exists(tLogDir))
                    throw new Exception($"Directory '{tLogDir}' not found for file based log");

                Trace.Listeners.Add(GetNewTraceFileWriter());

                DeleteOldFiles();
            }
        }

        /// <summary>
        /// Configure NTrace from TraceSettings
        /// </summary>
        private void ConfigureFromTraceSettings()
        {
            tLevel = TraceSettings.TraceLevel;

            Trace.AutoFlush = TraceSettings.AutoFlush;

            if (TraceSettings.EnableConsoleLog)
                Trace.Listeners.Add(new NTraceConsoleWriter<TMsgPack>());

            if (TraceSettings.EnableFileLog)
            {
                FileLogPath = Path.Combine(RootPath, TraceSettings.FileLogPath);
                MaxFileSize = TraceSettings.FileMaxSize;
                MaxFileCount = TraceSettings.FileMaxCount;

                String tLogDir = FileLogPath.Assigned() ? Path.GetDirectoryName(FileLogPath) : string.Empty;
                if (tLogDir.Assigned() && !Directory.Exists(tLogDir))
                    throw new Exception($"Directory '{tLogDir}' not found for file based log");

                Trace.Listeners.Add(GetNewTraceFileWriter());

                DeleteOldFiles();
            }
        }

        #endregion

        #region ***** Main Methods *****

        #region Main

        /// <summary>
        /// Add new MessagePack to NTrace
        /// </summary>
        /// <param name="msgPack"></param>
        /// <param name="doIndent"></param>
        protected void Add(TMsgPack msgPack, bool doIndent = true)
        {
            try
            {
                RefreshListeners();

                if (doIndent)
                    Trace.Indent();

                Trace.WriteLineIf((int)tLevel >= (int)msgPack.Level, msgPack);
            }
            finally
            {
                if (doIndent)
                    Trace.Unindent();
            }
        }

        /// <summary>
        /// Builds <see cref="NTraceMsgPack"/> using given parameters
        /// </summary>
        /// <param name="level"></param>
        /// <param name="message"></param>
        /// <param name="error"></param>
        /// <param name="otherProps"></param>
        /// <returns></returns>
        private TMsgPack BuildMessagePack(NTraceLevel level, string message, Exception error, params object[] otherProps)
        {
            TMsgPack msgPack = new TMsgPack();

            msgPack.Level = level;
            msgPack.Message = message;
            msgPack.Ex = error;

            return msgPack;
        }

        #endregion

        #region (Ext) Configure

        /// <summary>
        /// Re-Configures NTrace object from AppSettings
        /// </summary>
        public void Configure()
        {
            Trace.Flush();
            Trace.Close();
            Trace.Listeners.Clear();
            if (TraceSettings.Assigned())
                ConfigureFromTraceSettings();
            else
                ConfigureFromAppSettings();
        }

        #endregion

        #region (Ext) Fatal

        /// <summary>
        /// Adds new Fatal MsgPack to NTrace
        /// </summary>
        /// <param name="message"></param>
        /// <param name="doIndent"></param>
        public void Fatal(string message, bool doIndent = false)
        {
            Fatal(BuildMessagePack(NTraceLevel.Fatal, message, null), doIndent);
        }

        /// <summary>
        /// Adds new Fatal MsgPack to NTrace
        /// </summary>
        /// <param name="e"></param>
        /// <param name="doIndent"></param>
        public void Fatal(Exception e, bool doIndent = false)
        {
            Fatal(BuildMessagePack(NTraceLevel.Fatal, string.Empty, e), doIndent);
        }

        /// <summary>
        /// Adds new Fatal MsgPack to NTrace
        /// </summary>
        /// <param name="message"></param>
        /// <param name="e"></param>
        /// <param name="doIndent"></param>
        public void Fatal(string message, Exception e, bool doIndent = false)
        {
            Fatal(BuildMessagePack(NTraceLevel.Fatal, message, e), doIndent);
        }

        /// <summary>
        /// Adds new Fatal MessagePack to NTrace
        /// </summary>
        /// <param name="mp"></param>
        /// <param name="doIndent"></param>
        public void Fatal(TMsgPack mp, bool doIndent = false)
        {
            if (IsFatalEnabled)
                Add(mp, doIndent);
        }

        #endregion

        #region (Ext) Error

        /// <summary>
        /// Add new Error MsgPack to NTrace
        /// </summary>
        /// <param name="message"></param>
        public void Error(string message, bool doIndent = false)
        {
            Error(BuildMessagePack(NTraceLevel.Error, message, null), doIndent);
        }

        /// <summary>
        /// Add new Error MsgPack to NTrace
        /// </summary>
        /// <param name="e"></param>
        public void Error(Exception e, bool doIndent = false)
        {
            Error(BuildMessagePack(NTraceLevel.Error, string.Empty, e), doIndent);
        }

        /// <summary>
        /// Add new Error MsgPack to NTrace
        /// </summary>
        /// <param name="message"></param>
        public void Error(string message, Exception e, bool doIndent = false)
        {
            Error(BuildMessagePack(NTraceLevel.Error, message, e), doIndent);
        }

        /// <summary>
        /// Add new Error MessagePack to NTrace
        /// </summary>
        /// <param name="mp"></param>
        /// <param name="doIndent"></param>
        public void Error(TMsgPack mp, bool doIndent = false)
        {
            if (IsErrorEnabled)
                Add(mp, doIndent);
        }

        #endregion

        #region (Ext) Info

        /// <summary>
        /// Add new Info MsgPack to NTrace
        /// </summary>
        /// <param name="message"></param>
        /// <param name="ex"></param>
        public void Info(string message, Exception ex, bool doIndent = false)
        {
            Info(BuildMessagePack(NTraceLevel.Info, message, ex), doIndent);
        }

        /// <summary>
        /// Add new Info MsgPack to NTrace
        /// </summary>
        /// <param name="message"></param>
        public void Info(string message, bool doIndent = false)
        {
            Info(BuildMessagePack(NTraceLevel.Info, message, null), doIndent);
        }

        /// <summary>
        /// Add new Info MessagePack to NTrace
        /// </summary>
        /// <param name="mp"></param>
        /// <param name="doIndent"></param>
        public void Info(TMsgPack mp, bool doIndent = false)
        {
            if (IsInfoEnabled)
                Add(mp, doIndent);
        }

        #endregion

        #region (Ext) Warn

        /// <summary>
        /// Add new Warn MsgPack to NTrace
        /// </summary>
        /// <param name="message"></param>
        /// <param name="ex"></param>
        public void Warn(string message, Exception ex, bool doIndent = false)
        {
            Warn(BuildMessagePack(NTraceLevel.Warning, message, ex), doIndent);
        }

        /// <summary>
        /// Add new Warn MsgPack to NTrace
        /// </summary>
        /// <param name="message"></param>
        public void Warn(string message, bool doIndent = false)
        {
            Warn(BuildMessagePack(NTraceLevel.Warning, message, null), doIndent);
        }

        /// <summary>
        /// Add new Warn MessagePack to NTrace
        /// </summary>
        /// <param name="mp"></param>
        /// <param name="doIndent"></param>
        public void Warn(TMsgPack mp, bool doIndent = false)
        {
            if (IsWarningEnabled)
                Add(mp, doIndent);
        }

        #endregion

        #region (Ext) Verbose

        /// <summary>
        /// Add new Verbose MsgPack to NTrace
        /// </summary>
        /// <param name="message"></param>
        /// <param name="ex"></param>
        public void Verbose(string message, Exception ex, bool doIndent = false)
        {
            Verbose(BuildMessagePack(NTraceLevel.Verbose, message, ex), doIndent);
        }

        /// <summary>
        /// Add new Verbose MsgPack to NTrace
        /// </summary>
        /// <param name="message"></param>
        public void Verbose(string message, bool doIndent = false)
        {
            Verbose(BuildMessagePack(NTraceLevel.Verbose, message, null), doIndent);
        }

        /// <summary>
        /// Add new Verbose MessagePack to NTrace
        /// </summary>
        /// <param name="mp"></param>
        /// <param name="doIndent"></param>
        public void Verbose(TMsgPack mp, bool doIndent = false)
        {
            if (IsVerboseEnabled)
                Add(mp, doIndent);
        }

        #endregion

        #endregion

        #region ***** Properties *****

        #region (Ext) Is Level Enabled
        /// <summary>
        /// Checks current level whether Fatal trace or not.
        /// </summary>
        public bool IsFatalEnabled => tLevel >= NTraceLevel.Fatal;

        /// <summary>
        /// Checks current level whether Error trace or not.
        /// </summary>
        public bool IsErrorEnabled => tLevel >= NTraceLevel.Error;

        /// <summary>
        /// Checks current level whether Warning trace or not.
        /// </summary>
        public bool IsWarningEnabled => tLevel >= NTraceLevel.Warning;

        /// <summary>
        /// Checks current level whether Info trace or not.
        /// </summary>
        public bool IsInfoEnabled => tLevel >= NTraceLevel.Info;

        /// <summary>
        /// Checks current level whether Verbose trace or not.
        /// </summary>
        public bool IsVerboseEnabled => tLevel >= NTraceLevel.Verbose;

        #endregion (Ext) Is Level Enabled

        #endregion ***** Properties *****

        #region ***** Dispose Methods *****

        /// <summary>
        /// On Dispose, it will close and flush the trace file
        /// </summary>
        public void Dispose()
        {
            Trace.Flush();
            Trace.Close();
        }

        #endregion ***** Dispose Methods *****
    }

    /// <summary>
    /// Main class to use for NTrace
    /// </summary>
    [ComVisible(false)]
    public class NTrace : NTraceBase<NTraceMsgPack, NTrace>
    {
    }
}
