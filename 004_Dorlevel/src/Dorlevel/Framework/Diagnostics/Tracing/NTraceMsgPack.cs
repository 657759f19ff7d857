using System;
using System.Runtime.InteropServices;

namespace Dorlevel.Framework.Diagnostics.Tracing
{
    /// <summary>
    /// One trace message: its level, text and exception.
    /// </summary>
    [ComVisible(false)]
    public class NTraceMsgPack
    {
        public NTraceLevel Level { get; set; }

        public string Message { get; set; }

        public Exception Ex { get; set; }

        /// <summary>
        /// The category the writers put in front of the message: the level.
        /// </summary>
        public virtual string GetCategoryString()
        {
            return Level.ToString();
        }

        public override string ToString()
        {
            return string.Format("{0:yyyy-MM-dd HH:mm:ss.fff} {1}", DateTime.Now, Message);
        }
    }
}
