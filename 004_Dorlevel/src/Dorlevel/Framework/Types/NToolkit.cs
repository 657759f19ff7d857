using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Dorlevel.Framework.Types
{
    [ComVisible(false)]
    public static class NToolkit
    {
        public static class Serializer
        {
            /// <summary>
            /// Types whose subclasses <see cref="Utils.Serialization.NBinarySerializer"/> writes under
            /// the name of their base type; the application fills it.
            /// </summary>
            public static readonly List<Type> BaseSerilizableTypes = new List<Type>();
        }
    }
}
