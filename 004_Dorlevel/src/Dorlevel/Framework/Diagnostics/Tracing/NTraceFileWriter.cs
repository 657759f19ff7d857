#region ***** Namespaces *****
using System;
using System.IO;
using System.Runtime.InteropServices;

#endregion

namespace Dorlevel.Framework.Diagnostics.Tracing
{
    /// <summary>
    /// File writer class for NTrace
    /// </summary>
    /// <typeparam name="TMsgPack"></typeparam>
    [ComVisible(false)]
    public class NTraceFileWriter<TMsgPack> : NTraceCustomWriter<TMsgPack> where TMsgPack : NTraceMsgPack, new()
    {
        private int fMaxFileSize;
        private string fFileName = string.Empty;

        #region Compile Time Constants
        private const string FilePfx = "NTraceLog_";
        private const string FileExt = ".log";
        #endregion

        /// <summary>
        /// Constructor for a file writer for NTrace
        /// </summary>
        /// <param name="filename"></param>
        /// <param name="maxFileSize"></param>
        public NTraceFileWriter(String filename, int maxFileSize)
            : base(new FileStream(filename, FileMode.Append))
        {
            fFileName = filename;
            fMaxFileSize = maxFileSize;
        }

        /// <summary>
        /// Constructor for a file writer for NTrace
        /// </summary>
        /// <param name="filename"></param>
        public NTraceFileWriter(String filename)
            : this(filename, 0)
        {
        }

        /// <summary>
        /// Return <see cref="fMaxFileSize"/> in bytes.
        /// </summary>
        /// <returns></returns>
        protected virtual int GetChunkSize()
        {
            return fMaxFileSize*1024*1024;
        }
        /// <summary>
        /// Gets whether current file has to be flipped.
        /// </summary>
        /// <returns></returns>
        public override bool RequiresRecreate()
        {
            return File.Exists(fFileName) && fMaxFileSize > 0 && new FileInfo(fFileName).Length >= GetChunkSize();
        }
    }
}
