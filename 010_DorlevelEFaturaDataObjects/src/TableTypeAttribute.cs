using System;
using System.Runtime.InteropServices;

namespace Dorlevel.EFatura.DataObjects
{
    [ComVisible(false)]
    public class TableTypeAttribute : Attribute
    {
        /// <summary>The .NET type of the column's values.</summary>
        public Type NetType { get; set; }

        /// <summary>True for the table's key column.</summary>
        public bool PrimaryKey { get; set; }
    }
}
