using System;
using System.Runtime.InteropServices;

namespace Dorlevel.EFatura.DataObjects
{
    [ComVisible(false)]
    public class TableTypeAttribute : Attribute
    {
    }
}
