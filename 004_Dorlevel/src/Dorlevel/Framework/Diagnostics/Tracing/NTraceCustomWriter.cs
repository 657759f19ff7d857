using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;

namespace Dorlevel.Framework.Diagnostics.Tracing
{
    /// <summary>
    /// Trace listener over a stream that writes <see cref="NTraceMsgPack"/> messages with their
    /// exception details.
    /// </summary>
    [ComVisible(false)]
    public class NTraceCustomWriter<TMsgPack> : TextWriterTraceListener where TMsgPack : NTraceMsgPack, new()
    {
        public NTraceCustomWriter(Stream stream) : base(stream)
        {
        }

        /// <summary>
        /// Whether the writer's file is full and must be replaced by a new one.
        /// </summary>
        public virtual bool RequiresRecreate()
        {
            return false;
        }

        public override void WriteLine(object o)
        {
            if (o is TMsgPack msgPack)
                NTraceUtils.NTraceWriteLine(base.WriteLine, base.WriteLine, msgPack);
            else
                base.WriteLine(o);
        }
    }
}
