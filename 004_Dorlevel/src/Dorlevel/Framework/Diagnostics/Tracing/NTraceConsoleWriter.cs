using System.Diagnostics;
using System.Runtime.InteropServices;

namespace Dorlevel.Framework.Diagnostics.Tracing
{
    /// <summary>
    /// Trace listener that writes <see cref="NTraceMsgPack"/> messages to the console.
    /// </summary>
    [ComVisible(false)]
    public class NTraceConsoleWriter<TMsgPack> : ConsoleTraceListener where TMsgPack : NTraceMsgPack, new()
    {
        public override void WriteLine(object o)
        {
            if (o is TMsgPack msgPack)
                NTraceUtils.NTraceWriteLine(base.WriteLine, base.WriteLine, msgPack);
            else
                base.WriteLine(o);
        }
    }
}
