/*
 * Holds one rule that maps a source assembly name and type name to a replacement Type. GetNewType
 * returns ToType only when all three settings are assigned and both arguments equal the stored
 * names by ordinal, case-sensitive comparison; otherwise it returns null. The method is virtual,
 * so a subclass can change the matching.
 */
using Dorlevel.Framework.Utils.Extensions;
using System;
using System.Runtime.InteropServices;

namespace Dorlevel.Framework.Utils.Serialization.Binders
{
    [ComVisible(false)]
    public class JsonNSBindingDef
    {
        public JsonNSBindingDef()
        {
            FromAssembly = string.Empty;
            FromType = string.Empty;
            ToType = null;
        }

        private string _fromAssembly;
        public string FromAssembly
        {
            get { return _fromAssembly; }
            set { _fromAssembly = value; }
        }

        private string _fromType;
        public string FromType 
        {
            get { return _fromType; }
            set { _fromType = value; }
        }

        private Type _toType;
        public Type ToType
        {
            get { return _toType; }
            set { _toType = value; }
        }

        public virtual Type GetNewType(string assemblyName, string typeName)
        {
            return FromAssembly.Assigned() && FromType.Assigned() && ToType.Assigned() && assemblyName.Equals(this.FromAssembly) && this.FromType.Equals(typeName) ? ToType : null;
        }
    }
}
