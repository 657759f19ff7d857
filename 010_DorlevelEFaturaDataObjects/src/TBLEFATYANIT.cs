/*
 * Maps a record onto properties backed by the keyed value store inherited from TBLBASE, in the
 * same pattern as TBLEFATURA. Each getter returns a default when the stored value is null and
 * otherwise casts to the declared type; each setter passes the value through unchanged. The class
 * also carries two child collections, of TBLEFATYANITKALEM and TBLEIRSYANITKALEM items. These are
 * ordinary auto-properties outside that store and not marked [TableType]. Each collection starts
 * as null and is created by the first call to its own Add method.
 */
using Dorlevel.EFatura.DataObjects;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Dorlevel.EFatura.DataObjects
{
    /// <summary>
    /// The class is visible to COM, but every member declared here carries ComVisible(false),
    /// including the lists and both Add methods.
    /// </summary>
    [ComVisible(true)]
    public class TBLEFATYANIT : TBLBASE
    {
        /// <summary>
        /// Here DURUM is a nullable short, so an absent value reads as null. A value boxed as a
        /// byte, which is what TBLEFATURA's DURUM setter produces, would fail the cast to short?.
        /// </summary>
        [ComVisible(false)]
        [TableType]
        public short? DURUM
        {
            get
            {
                object propertyValue = GetPropertyValue("DURUM");
                if (propertyValue != null)
                {
                    return (short?)propertyValue;
                }
                return null;
            }
            set
            {
                // Assigning null boxes to a null reference and reads back as null, while a stored
                // 0 reads back as 0, so the two stay distinct here.
                SetPropertyValue("DURUM", value);
            }
        }
        [ComVisible(false)]
        [TableType]
        public DateTime? DUZELTMETARIHI
        {
            get
            {
                object propertyValue = GetPropertyValue("DUZELTMETARIHI");
                if (propertyValue != null)
                {
                    return (DateTime?)propertyValue;
                }
                return null;
            }
            set
            {
                SetPropertyValue("DUZELTMETARIHI", value);
            }
        }
        [ComVisible(false)]
        [TableType]
        public string DUZELTMEYAPANKUL
        {
            get
            {
                object propertyValue = GetPropertyValue("DUZELTMEYAPANKUL");
                if (propertyValue != null)
                {
                    return (string)propertyValue;
                }
                return null;
            }
            set
            {
                SetPropertyValue("DUZELTMEYAPANKUL", value);
            }
        }
        /// <summary>
        /// Non-nullable, so a missing key number reads as 0, the same as a stored 0.
        /// </summary>
        [ComVisible(false)]
        [TableType]
        public int INCKEYNO
        {
            get
            {
                object propertyValue = GetPropertyValue("INCKEYNO");
                if (propertyValue != null)
                {
                    return (int)propertyValue;
                }
                return 0;
            }
            set
            {
                SetPropertyValue("INCKEYNO", value);
            }
        }
        [ComVisible(false)]
        [TableType]
        public DateTime? KAYITTARIHI
        {
            get
            {
                object propertyValue = GetPropertyValue("KAYITTARIHI");
                if (propertyValue != null)
                {
                    return (DateTime?)propertyValue;
                }
                return null;
            }
            set
            {
                SetPropertyValue("KAYITTARIHI", value);
            }
        }
        [ComVisible(false)]
        [TableType]
        public string KAYITYAPANKUL
        {
            get
            {
                object propertyValue = GetPropertyValue("KAYITYAPANKUL");
                if (propertyValue != null)
                {
                    return (string)propertyValue;
                }
                return null;
            }
            set
            {
                SetPropertyValue("KAYITYAPANKUL", value);
            }
        }
        [ComVisible(false)]
        [TableType]
        public string REFZARFID
        {
            get
            {
                object propertyValue = GetPropertyValue("REFZARFID");
                if (propertyValue != null)
                {
                    return (string)propertyValue;
                }
                return null;
            }
            set
            {
                SetPropertyValue("REFZARFID", value);
            }
        }
        [ComVisible(false)]
        [TableType]
        public DateTime TARIH
        {
            get
            {
                object propertyValue = GetPropertyValue("TARIH");
                if (propertyValue != null)
                {
                    return (DateTime)propertyValue;
                }
                // A missing value reads as default(DateTime), 0001-01-01 00:00:00, rather than
                // null.
                return default(DateTime);
            }
            set
            {
                SetPropertyValue("TARIH", value);
            }
        }
        [ComVisible(false)]
        [TableType]
        public string XMLVERI
        {
            get
            {
                object propertyValue = GetPropertyValue("XMLVERI");
                if (propertyValue != null)
                {
                    return (string)propertyValue;
                }
                return null;
            }
            set
            {
                SetPropertyValue("XMLVERI", value);
            }
        }
        [ComVisible(false)]
        [TableType]
        public string YANITID
        {
            get
            {
                object propertyValue = GetPropertyValue("YANITID");
                if (propertyValue != null)
                {
                    return (string)propertyValue;
                }
                return null;
            }
            set
            {
                SetPropertyValue("YANITID", value);
            }
        }
        /// <summary>
        /// The YEDEK types here are as follows: YEDEK1, 2, 9 and 10 are strings; YEDEK3 and 4 are
        /// int?; YEDEK5 and 6 are float?; YEDEK7 and 8 are DateTime?. There are no YEDEK11 or
        /// YEDEK12 in this class. Each getter unboxes to exactly its declared type.
        /// </summary>
        [ComVisible(false)]
        [TableType]
        public string YEDEK1
        {
            get
            {
                object propertyValue = GetPropertyValue("YEDEK1");
                if (propertyValue != null)
                {
                    return (string)propertyValue;
                }
                return null;
            }
            set
            {
                SetPropertyValue("YEDEK1", value);
            }
        }
        [ComVisible(false)]
        [TableType]
        public string YEDEK10
        {
            get
            {
                object propertyValue = GetPropertyValue("YEDEK10");
                if (propertyValue != null)
                {
                    return (string)propertyValue;
                }
                return null;
            }
            set
            {
                SetPropertyValue("YEDEK10", value);
            }
        }
        [ComVisible(false)]
        [TableType]
        public string YEDEK2
        {
            get
            {
                object propertyValue = GetPropertyValue("YEDEK2");
                if (propertyValue != null)
                {
                    return (string)propertyValue;
                }
                return null;
            }
            set
            {
                SetPropertyValue("YEDEK2", value);
            }
        }
        [ComVisible(false)]
        [TableType]
        public int? YEDEK3
        {
            get
            {
                object propertyValue = GetPropertyValue("YEDEK3");
                if (propertyValue != null)
                {
                    return (int?)propertyValue;
                }
                return null;
            }
            set
            {
                SetPropertyValue("YEDEK3", value);
            }
        }
        [ComVisible(false)]
        [TableType]
        public int? YEDEK4
        {
            get
            {
                object propertyValue = GetPropertyValue("YEDEK4");
                if (propertyValue != null)
                {
                    return (int?)propertyValue;
                }
                return null;
            }
            set
            {
                SetPropertyValue("YEDEK4", value);
            }
        }
        [ComVisible(false)]
        [TableType]
        public float? YEDEK5
        {
            get
            {
                object propertyValue = GetPropertyValue("YEDEK5");
                if (propertyValue != null)
                {
                    return (float?)propertyValue;
                }
                return null;
            }
            set
            {
                SetPropertyValue("YEDEK5", value);
            }
        }
        [ComVisible(false)]
        [TableType]
        public float? YEDEK6
        {
            get
            {
                object propertyValue = GetPropertyValue("YEDEK6");
                if (propertyValue != null)
                {
                    return (float?)propertyValue;
                }
                return null;
            }
            set
            {
                SetPropertyValue("YEDEK6", value);
            }
        }
        [ComVisible(false)]
        [TableType]
        public DateTime? YEDEK7
        {
            get
            {
                object propertyValue = GetPropertyValue("YEDEK7");
                if (propertyValue != null)
                {
                    return (DateTime?)propertyValue;
                }
                return null;
            }
            set
            {
                SetPropertyValue("YEDEK7", value);
            }
        }
        [ComVisible(false)]
        [TableType]
        public DateTime? YEDEK8
        {
            get
            {
                object propertyValue = GetPropertyValue("YEDEK8");
                if (propertyValue != null)
                {
                    return (DateTime?)propertyValue;
                }
                return null;
            }
            set
            {
                SetPropertyValue("YEDEK8", value);
            }
        }
        [ComVisible(false)]
        [TableType]
        public string YEDEK9
        {
            get
            {
                object propertyValue = GetPropertyValue("YEDEK9");
                if (propertyValue != null)
                {
                    return (string)propertyValue;
                }
                return null;
            }
            set
            {
                SetPropertyValue("YEDEK9", value);
            }
        }
        [ComVisible(false)]
        [TableType]
        public string ZARFID
        {
            get
            {
                object propertyValue = GetPropertyValue("ZARFID");
                if (propertyValue != null)
                {
                    return (string)propertyValue;
                }
                return null;
            }
            set
            {
                SetPropertyValue("ZARFID", value);
            }
        }
        /// <summary>
        /// Not routed through the base store. It stays null until AddKalem runs or a caller assigns
        /// a list, so code that reads it directly must handle null.
        /// </summary>
        [ComVisible(false)]
        public List<TBLEFATYANITKALEM> TblEfatYanitKalems { get; set; }
        /// <summary>
        /// Appends to TblEfatYanitKalems, creating the list on first use. A null item, or one
        /// already in the list, is appended as given with no check. If a caller has assigned its
        /// own list, items go into that same list instance.
        /// </summary>
        [ComVisible(false)]
        public void AddKalem(TBLEFATYANITKALEM kalem)
        {
            // Lazy creation means callers need not initialise the list. Setting the property to
            // null and calling again starts a fresh list holding only the new item.
            if (TblEfatYanitKalems == null)
            {
                TblEfatYanitKalems = new List<TBLEFATYANITKALEM>();
            }
            TblEfatYanitKalems.Add(kalem);
        }
        /// <summary>
        /// Independent of TblEfatYanitKalems: the two lists are created and filled separately, so
        /// adding to one never creates the other.
        /// </summary>
        [ComVisible(false)]
        public List<TBLEIRSYANITKALEM> TblEirsYanitKalems { get; set; }
        /// <summary>
        /// Same create-then-append pattern as AddKalem, for the other list. The first call on a
        /// fresh object gives a one-item list, and a second call makes it two items, even if the
        /// same object is passed twice.
        /// </summary>
        [ComVisible(false)]
        public void AddEIrsYanitKalem(TBLEIRSYANITKALEM eirskalem)
        {
            if (TblEirsYanitKalems == null)
            {
                TblEirsYanitKalems = new List<TBLEIRSYANITKALEM>();
            }
            TblEirsYanitKalems.Add(eirskalem);
        }
    }
}
