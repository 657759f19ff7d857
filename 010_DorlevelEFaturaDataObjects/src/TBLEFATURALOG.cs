/*
 * Plain auto-property record of a key number, optional date and text, outside the TBLBASE store
 * and hidden from COM.
 */
using Dorlevel.EFatura.DataObjects;
using System;
using System.Runtime.InteropServices;

namespace Dorlevel.EFatura.DataObjects
{
    [ComVisible(false)]
    public class TBLEFATURALOG
    {
        public int INCKEYNO { get; set; }

        public DateTime? TARIH { get; set; }

        public string INFOLOG { get; set; }
    }
}
