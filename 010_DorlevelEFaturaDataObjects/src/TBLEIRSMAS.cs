/*
 * Holds one header record as named values kept in the TBLBASE store, plus in-memory lists of
 * TBLEIRSKALEM lines and TBLEIRSNOTES notes. Each [TableType] property is a thin wrapper: its
 * getter calls GetPropertyValue with a string key equal to the property's own name and casts the
 * result, and its setter hands the value to SetPropertyValue under the same key. Nothing is cached
 * here, so every read goes back to the store. The two lists are plain auto-properties outside that
 * store, and AddKalem and AddNote create them on first use.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Newtonsoft.Json;
using Dorlevel.EFatura.DataObjects.Entity;

namespace Dorlevel.EFatura.DataObjects	
{
    /// <summary>
    /// The class is exposed to COM, yet every data property and both list properties carry
    /// ComVisible(false). AddKalem and AddNote have no such attribute, so they take the class's
    /// visibility and are the members here that a COM client can reach.
    /// </summary>
    [ComVisible(true)]
    public class TBLEIRSMAS : TBLBASE
    {
        /// <summary>
        /// SUPP_CARI_ opens a group of ten string keys, SUPP_CARI_ADRES through
        /// SUPP_CARI_VERGINUMARASI. The CUST_CARI_ group further down repeats nine of the same
        /// suffixes, all but EMAIL.
        /// </summary>
        [ComVisible(false)]
        [TableType]
        public string SUPP_CARI_ADRES
        {
            // Nothing is cached in this class: each read calls GetPropertyValue again, so the
            // second of two reads asks the store anew for any value written through
            // SetPropertyValue in between.
            get
            {
                // The key literal must match the setter's literal character for character. The
                // compiler does not check this, and a mismatch makes the getter ask for an entry
                // the setter never writes.
                object val = GetPropertyValue("SUPP_CARI_ADRES");

                if (val != null)
                {
                    // This is a reference cast, not a conversion: if the entry holds, say, a boxed
                    // int 7, the getter throws InvalidCastException instead of returning the text
                    // 7.
                    return (string)val;
                }
                else
                    return null;
            }
            set
            {
                // The value is forwarded unchanged, null and empty string included; no trimming,
                // length or format check happens in this class.
                this.SetPropertyValue("SUPP_CARI_ADRES", value);
            }
        }

        /// <summary>
        /// SUPP_CARI_IL and SUPP_CARI_ILCE are separate keys; each setter writes only its own
        /// entry, so setting one never clears or changes the other.
        /// </summary>
        [ComVisible(false)]
        [TableType]
        public string SUPP_CARI_IL
        {
            get
            {
                object val = GetPropertyValue("SUPP_CARI_IL");

                if (val != null)
                {
                    return (string)val;
                }
                else
                    return null;
            }
            set
            {
                this.SetPropertyValue("SUPP_CARI_IL", value);
            }
        }

        [ComVisible(false)]
        [TableType]
        public string SUPP_CARI_ILCE
        {
            get
            {
                object val = GetPropertyValue("SUPP_CARI_ILCE");

                if (val != null)
                {
                    return (string)val;
                }
                else
                    return null;
            }
            set
            {
                this.SetPropertyValue("SUPP_CARI_ILCE", value);
            }
        }

        /// <summary>
        /// Plain text; nothing here checks the format, so any string, even one without an @, is
        /// passed to the store.
        /// </summary>
        [ComVisible(false)]
        [TableType]
        public string SUPP_CARI_EMAIL
        {
            get
            {
                object val = GetPropertyValue("SUPP_CARI_EMAIL");

                if (val != null)
                {
                    return (string)val;
                }
                else
                    return null;
            }
            set
            {
                this.SetPropertyValue("SUPP_CARI_EMAIL", value);
            }
        }

        /// <summary>
        /// Typed as string rather than Uri, so no parsing happens and a malformed URI is forwarded
        /// without an exception.
        /// </summary>
        [ComVisible(false)]
        [TableType]
        public string SUPP_CARI_WEBSITEURI
        {
            get
            {
                object val = GetPropertyValue("SUPP_CARI_WEBSITEURI");

                if (val != null)
                {
                    return (string)val;
                }
                else
                    return null;
            }
            set
            {
                this.SetPropertyValue("SUPP_CARI_WEBSITEURI", value);
            }
        }

        [ComVisible(false)]
        [TableType]
        public string SUPP_CARI_ISIM
        {
            get
            {
                object val = GetPropertyValue("SUPP_CARI_ISIM");

                if (val != null)
                {
                    return (string)val;
                }
                else
                    return null;
            }
            set
            {
                this.SetPropertyValue("SUPP_CARI_ISIM", value);
            }
        }

        /// <summary>
        /// The value is kept as text and never parsed here, so this property does not lose leading
        /// zeros in the assigned string.
        /// </summary>
        [ComVisible(false)]
        [TableType]
        public string SUPP_CARI_TCKIMLIKNO
        {
            get
            {
                object val = GetPropertyValue("SUPP_CARI_TCKIMLIKNO");

                if (val != null)
                {
                    return (string)val;
                }
                else
                    return null;
            }
            set
            {
                this.SetPropertyValue("SUPP_CARI_TCKIMLIKNO", value);
            }
        }

        [ComVisible(false)]
        [TableType]
        public string SUPP_CARI_ULKEKODU
        {
            get
            {
                object val = GetPropertyValue("SUPP_CARI_ULKEKODU");

                if (val != null)
                {
                    return (string)val;
                }
                else
                    return null;
            }
            set
            {
                this.SetPropertyValue("SUPP_CARI_ULKEKODU", value);
            }
        }

        [ComVisible(false)]
        [TableType]
        public string SUPP_CARI_VERGIDAIRESI
        {
            get
            {
                object val = GetPropertyValue("SUPP_CARI_VERGIDAIRESI");

                if (val != null)
                {
                    return (string)val;
                }
                else
                    return null;
            }
            set
            {
                this.SetPropertyValue("SUPP_CARI_VERGIDAIRESI", value);
            }
        }

        /// <summary>
        /// Like SUPP_CARI_TCKIMLIKNO, a string; a value such as 0012345678 keeps its leading zeros,
        /// which an int field would drop.
        /// </summary>
        [ComVisible(false)]
        [TableType]
        public string SUPP_CARI_VERGINUMARASI
        {
            get
            {
                object val = GetPropertyValue("SUPP_CARI_VERGINUMARASI");

                if (val != null)
                {
                    return (string)val;
                }
                else
                    return null;
            }
            set
            {
                this.SetPropertyValue("SUPP_CARI_VERGINUMARASI", value);
            }
        }

        /// <summary>
        /// CUST_CARI_ keys differ from their SUPP_CARI_ counterparts only by prefix, and the two
        /// groups list their properties in a different order. When copying a property from one
        /// group to the other, both the getter and the setter literals need the new prefix.
        /// </summary>
        [ComVisible(false)]
        [TableType]
        public string CUST_CARI_TCKIMLIKNO
        {
            get
            {
                object val = GetPropertyValue("CUST_CARI_TCKIMLIKNO");

                if (val != null)
                {
                    return (string)val;
                }
                else
                    return null;
            }
            set
            {
                this.SetPropertyValue("CUST_CARI_TCKIMLIKNO", value);
            }
        }

        [ComVisible(false)]
        [TableType]
        public string CUST_CARI_VERGINUMARASI
        {
            get
            {
                object val = GetPropertyValue("CUST_CARI_VERGINUMARASI");

                if (val != null)
                {
                    return (string)val;
                }
                else
                    return null;
            }
            set
            {
                this.SetPropertyValue("CUST_CARI_VERGINUMARASI", value);
            }
        }

        [ComVisible(false)]
        [TableType]
        public string CUST_CARI_VERGIDAIRESI
        {
            get
            {
                object val = GetPropertyValue("CUST_CARI_VERGIDAIRESI");

                if (val != null)
                {
                    return (string)val;
                }
                else
                    return null;
            }
            set
            {
                this.SetPropertyValue("CUST_CARI_VERGIDAIRESI", value);
            }
        }

        [ComVisible(false)]
        [TableType]
        public string CUST_CARI_ISIM
        {
            get
            {
                object val = GetPropertyValue("CUST_CARI_ISIM");

                if (val != null)
                {
                    return (string)val;
                }
                else
                    return null;
            }
            set
            {
                this.SetPropertyValue("CUST_CARI_ISIM", value);
            }
        }

        [ComVisible(false)]
        [TableType]
        public string CUST_CARI_ADRES
        {
            get
            {
                object val = GetPropertyValue("CUST_CARI_ADRES");

                if (val != null)
                {
                    return (string)val;
                }
                else
                    return null;
            }
            set
            {
                this.SetPropertyValue("CUST_CARI_ADRES", value);
            }
        }

        [ComVisible(false)]
        [TableType]
        public string CUST_CARI_ULKEKODU
        {
            get
            {
                object val = GetPropertyValue("CUST_CARI_ULKEKODU");

                if (val != null)
                {
                    return (string)val;
                }
                else
                    return null;
            }
            set
            {
                this.SetPropertyValue("CUST_CARI_ULKEKODU", value);
            }
        }

        [ComVisible(false)]
        [TableType]
        public string CUST_CARI_IL
        {
            get
            {
                object val = GetPropertyValue("CUST_CARI_IL");

                if (val != null)
                {
                    return (string)val;
                }
                else
                    return null;
            }
            set
            {
                this.SetPropertyValue("CUST_CARI_IL", value);
            }
        }

        [ComVisible(false)]
        [TableType]
        public string CUST_CARI_ILCE
        {
            get
            {
                object val = GetPropertyValue("CUST_CARI_ILCE");

                if (val != null)
                {
                    return (string)val;
                }
                else
                    return null;
            }
            set
            {
                this.SetPropertyValue("CUST_CARI_ILCE", value);
            }
        }

        [ComVisible(false)]
        [TableType]
        public string CUST_CARI_WEBSITEURI
        {
            get
            {
                object val = GetPropertyValue("CUST_CARI_WEBSITEURI");

                if (val != null)
                {
                    return (string)val;
                }
                else
                    return null;
            }
            set
            {
                this.SetPropertyValue("CUST_CARI_WEBSITEURI", value);
            }
        }

        /// <summary>
        /// CARIKOD has neither the SUPP_ nor the CUST_ prefix, and nothing in this class derives it
        /// from either group's fields or checks it against them.
        /// </summary>
        [ComVisible(false)]
        [TableType]
        public string CARIKOD
        {
            get
            {
                object val = GetPropertyValue("CARIKOD");

                if (val != null)
                {
                    return (string)val;
                }
                else
                    return null;
            }
            set
            {
                this.SetPropertyValue("CARIKOD", value);
            }
        }

        /// <summary>
        /// First value-type property: the getter returns Byte?, so a null read and a stored 0 can
        /// be told apart.
        /// </summary>
        [ComVisible(false)]
        [TableType]
        public Byte? DURUM
        {
            get
            {
                object val = GetPropertyValue("DURUM");

                if (val != null)
                {
                    // Unboxing needs the exact stored type: a boxed byte 2 gives 2, but a boxed
                    // int 2 under DURUM makes this cast throw InvalidCastException rather than
                    // narrow.
                    return (Byte?)val;
                }
                else
                    return null;
            }
            set
            {
                // A null assignment reaches the store as null, not as a boxed 0.
                this.SetPropertyValue("DURUM", value);
            }
        }

        /// <summary>
        /// Same pattern for int?: a boxed int 1024 is returned as 1024, while a boxed long or short
        /// under this key makes (int?)val throw, because unboxing does not widen or narrow.
        /// </summary>
        [ComVisible(false)]
        [TableType]
        public int? EFATINCKEYNO
        {
            get
            {
                object val = GetPropertyValue("EFATINCKEYNO");

                if (val != null)
                {
                    return (int?)val;
                }
                else
                    return null;
            }
            set
            {
                // Passing null forwards null rather than 0; INCKEYNO, below, cannot keep that
                // null-versus-0 distinction.
                this.SetPropertyValue("EFATINCKEYNO", value);
            }
        }

        /// <summary>
        /// A string key; nothing here ties it to INCKEYNO, EFATINCKEYNO or UUID, and this class
        /// checks no uniqueness across records.
        /// </summary>
        [ComVisible(false)]
        [TableType]
        public string FATIRS_NO
        {
            get
            {
                object val = GetPropertyValue("FATIRS_NO");

                if (val != null)
                {
                    return (string)val;
                }
                else
                    return null;
            }
            set
            {
                this.SetPropertyValue("FATIRS_NO", value);
            }
        }

        [ComVisible(false)]
        [TableType]
        public string FTIRSIP
        {
            get
            {
                object val = GetPropertyValue("FTIRSIP");

                if (val != null)
                {
                    return (string)val;
                }
                else
                    return null;
            }
            set
            {
                this.SetPropertyValue("FTIRSIP", value);
            }
        }

        /// <summary>
        /// The only non-nullable value property in this class: when GetPropertyValue returns null
        /// the getter yields 0, so a caller cannot tell an unset INCKEYNO from a stored 0.
        /// </summary>
        [ComVisible(false)]
        [TableType]
        public int INCKEYNO
        {
            get
            {
                object val = GetPropertyValue("INCKEYNO");

                if (val != null)
                {
                    // (int)val needs a boxed int; a stored 42 gives 42, and any other boxed
                    // numeric type throws.
                    return (int)val;
                }
                else
                    return 0;
            }

            // value is an int and never null, so every assignment forwards a boxed number, 0
            // included; this setter cannot set the entry back to null.
            set
            {
                this.SetPropertyValue("INCKEYNO", value);
            }
        }

        /// <summary>
        /// Declared with the alias byte? while the getter casts to Byte?; both name System.Byte, so
        /// this property behaves exactly as DURUM does, including the throw on a boxed int.
        /// </summary>
        [ComVisible(false)]
        [TableType]
        public byte? PROFILEID
        {
            get
            {
                object val = GetPropertyValue("PROFILEID");

                if (val != null)
                {
                    return (Byte?)val;
                }
                else
                    return null;
            }
            set
            {
                // Assigning 0 forwards a boxed 0, which is not null; if the store hands that value
                // back, the getter takes the cast branch and returns 0 rather than null.
                this.SetPropertyValue("PROFILEID", value);
            }
        }

        /// <summary>
        /// Any int passes through, negatives included; this class holds no list of allowed codes
        /// and does no range check.
        /// </summary>
        [ComVisible(false)]
        [TableType]
        public int? RESPONSECODE
        {
            get
            {
                object val = GetPropertyValue("RESPONSECODE");

                if (val != null)
                {
                    return (int?)val;
                }
                else
                    return null;
            }
            set
            {
                this.SetPropertyValue("RESPONSECODE", value);
            }
        }

        /// <summary>
        /// SENDERNAME and SENDERVNO are separate keys from the SUPP_CARI_ fields. This class copies
        /// nothing between them, so whoever sets them must keep them consistent.
        /// </summary>
        [ComVisible(false)]
        [TableType]
        public string SENDERNAME
        {
            get
            {
                object val = GetPropertyValue("SENDERNAME");

                if (val != null)
                {
                    return (string)val;
                }
                else
                    return null;
            }
            set
            {
                this.SetPropertyValue("SENDERNAME", value);
            }
        }

        [ComVisible(false)]
        [TableType]
        public string SENDERVNO
        {
            get
            {
                object val = GetPropertyValue("SENDERVNO");

                if (val != null)
                {
                    return (string)val;
                }
                else
                    return null;
            }
            set
            {
                this.SetPropertyValue("SENDERVNO", value);
            }
        }

        /// <summary>
        /// Int16? means the entry must hold a boxed short: a boxed int 3 makes (Int16?)val throw.
        /// Assigning from an int needs an explicit cast at the call site, which in unchecked code
        /// wraps values outside -32768..32767, so (short)40000 becomes -25536.
        /// </summary>
        [ComVisible(false)]
        [TableType]
        public Int16? SUBE_KODU
        {
            get
            {
                object val = GetPropertyValue("SUBE_KODU");

                if (val != null)
                {
                    return (Int16?)val;
                }
                else
                    return null;
            }
            set
            {
                this.SetPropertyValue("SUBE_KODU", value);
            }
        }

        /// <summary>
        /// DateTime? is unboxed unchanged: Kind and time of day are kept, since nothing here
        /// converts time zones or truncates to the date.
        /// </summary>
        [ComVisible(false)]
        [TableType]
        public DateTime? TARIH
        {
            get
            {
                object val = GetPropertyValue("TARIH");

                if (val != null)
                {
                    // (DateTime?)val needs a boxed DateTime; a date stored as a string would throw
                    // here rather than be parsed.
                    return (DateTime?)val;
                }
                else
                    return null;
            }
            set
            {
                this.SetPropertyValue("TARIH", value);
            }
        }

        /// <summary>
        /// Kept as string, not Guid. The getter never parses it, so text that is not a valid GUID
        /// comes back without error, and nothing here normalises case or braces.
        /// </summary>
        [ComVisible(false)]
        [TableType]
        public string UUID
        {
            get
            {
                object val = GetPropertyValue("UUID");

                if (val != null)
                {
                    return (string)val;
                }
                else
                    return null;
            }
            set
            {
                this.SetPropertyValue("UUID", value);
            }
        }

        /// <summary>
        /// The SHIP_ keys start here. Each is an independent entry, and nothing in this class
        /// requires them to be filled together or checks one against another.
        /// </summary>
        [ComVisible(false)]
        [TableType]
        public string SHIP_LICENSEPLATEID
        {
            get
            {
                object val = GetPropertyValue("SHIP_LICENSEPLATEID");

                if (val != null)
                {
                    return (string)val;
                }
                else
                    return null;
            }
            set
            {
                this.SetPropertyValue("SHIP_LICENSEPLATEID", value);
            }
        }

        /// <summary>
        /// Also a string; it is independent of SUPP_CARI_VERGINUMARASI and SENDERVNO, and this
        /// class fills none of these keys from another.
        /// </summary>
        [ComVisible(false)]
        [TableType]
        public string SHIP_CARRIERVKN
        {
            get
            {
                object val = GetPropertyValue("SHIP_CARRIERVKN");

                if (val != null)
                {
                    return (string)val;
                }
                else
                    return null;
            }
            set
            {
                this.SetPropertyValue("SHIP_CARRIERVKN", value);
            }
        }

        [ComVisible(false)]
        [TableType]
        public string SHIP_CARRIERNAME
        {
            get
            {
                object val = GetPropertyValue("SHIP_CARRIERNAME");

                if (val != null)
                {
                    return (string)val;
                }
                else
                    return null;
            }
            set
            {
                this.SetPropertyValue("SHIP_CARRIERNAME", value);
            }
        }

        /// <summary>
        /// SHIP_CARRIERSUBCITY, SHIP_CARRIERCITY, SHIP_CARRIERCOUNTRY and SHIP_CARRIERPOSTAL are
        /// four separate string keys. The postal value is text, so values with leading zeros or
        /// letters are forwarded as given.
        /// </summary>
        [ComVisible(false)]
        [TableType]
        public string SHIP_CARRIERSUBCITY
        {
            get
            {
                object val = GetPropertyValue("SHIP_CARRIERSUBCITY");

                if (val != null)
                {
                    return (string)val;
                }
                else
                    return null;
            }
            set
            {
                this.SetPropertyValue("SHIP_CARRIERSUBCITY", value);
            }
        }

        [ComVisible(false)]
        [TableType]
        public string SHIP_CARRIERCITY
        {
            get
            {
                object val = GetPropertyValue("SHIP_CARRIERCITY");

                if (val != null)
                {
                    return (string)val;
                }
                else
                    return null;
            }
            set
            {
                this.SetPropertyValue("SHIP_CARRIERCITY", value);
            }
        }

        [ComVisible(false)]
        [TableType]
        public string SHIP_CARRIERCOUNTRY
        {
            get
            {
                object val = GetPropertyValue("SHIP_CARRIERCOUNTRY");

                if (val != null)
                {
                    return (string)val;
                }
                else
                    return null;
            }
            set
            {
                this.SetPropertyValue("SHIP_CARRIERCOUNTRY", value);
            }
        }

        [ComVisible(false)]
        [TableType]
        public string SHIP_CARRIERPOSTAL
        {
            get
            {
                object val = GetPropertyValue("SHIP_CARRIERPOSTAL");

                if (val != null)
                {
                    return (string)val;
                }
                else
                    return null;
            }
            set
            {
                this.SetPropertyValue("SHIP_CARRIERPOSTAL", value);
            }
        }

        /// <summary>
        /// Three numbered slots, SHIP_DPERSON1 to SHIP_DPERSON3, each have FIRSTNAME, FAMILYNAME,
        /// TITLE and NID keys, twelve in all. The slots are independent: filling slot 2 while slot
        /// 1 stays null is passed on as set, with no compaction.
        /// </summary>
        [ComVisible(false)]
        [TableType]
        public string SHIP_DPERSON1FIRSTNAME
        {
            get
            {
                object val = GetPropertyValue("SHIP_DPERSON1FIRSTNAME");

                if (val != null)
                {
                    return (string)val;
                }
                else
                    return null;
            }
            set
            {
                this.SetPropertyValue("SHIP_DPERSON1FIRSTNAME", value);
            }
        }

        [ComVisible(false)]
        [TableType]
        public string SHIP_DPERSON1FAMILYNAME
        {
            get
            {
                object val = GetPropertyValue("SHIP_DPERSON1FAMILYNAME");

                if (val != null)
                {
                    return (string)val;
                }
                else
                    return null;
            }
            set
            {
                this.SetPropertyValue("SHIP_DPERSON1FAMILYNAME", value);
            }
        }

        [ComVisible(false)]
        [TableType]
        public string SHIP_DPERSON1TITLE
        {
            get
            {
                object val = GetPropertyValue("SHIP_DPERSON1TITLE");

                if (val != null)
                {
                    return (string)val;
                }
                else
                    return null;
            }
            set
            {
                this.SetPropertyValue("SHIP_DPERSON1TITLE", value);
            }
        }

        /// <summary>
        /// Text, not a number, so the value is forwarded exactly as assigned, leading zeros
        /// included.
        /// </summary>
        [ComVisible(false)]
        [TableType]
        public string SHIP_DPERSON1NID
        {
            get
            {
                object val = GetPropertyValue("SHIP_DPERSON1NID");

                if (val != null)
                {
                    return (string)val;
                }
                else
                    return null;
            }
            set
            {
                this.SetPropertyValue("SHIP_DPERSON1NID", value);
            }
        }

        [ComVisible(false)]
        [TableType]
        public string SHIP_DPERSON2FIRSTNAME
        {
            get
            {
                object val = GetPropertyValue("SHIP_DPERSON2FIRSTNAME");

                if (val != null)
                {
                    return (string)val;
                }
                else
                    return null;
            }
            set
            {
                this.SetPropertyValue("SHIP_DPERSON2FIRSTNAME", value);
            }
        }

        [ComVisible(false)]
        [TableType]
        public string SHIP_DPERSON2FAMILYNAME
        {
            get
            {
                object val = GetPropertyValue("SHIP_DPERSON2FAMILYNAME");

                if (val != null)
                {
                    return (string)val;
                }
                else
                    return null;
            }
            set
            {
                this.SetPropertyValue("SHIP_DPERSON2FAMILYNAME", value);
            }
        }

        [ComVisible(false)]
        [TableType]
        public string SHIP_DPERSON2TITLE
        {
            get
            {
                object val = GetPropertyValue("SHIP_DPERSON2TITLE");

                if (val != null)
                {
                    return (string)val;
                }
                else
                    return null;
            }
            set
            {
                this.SetPropertyValue("SHIP_DPERSON2TITLE", value);
            }
        }

        [ComVisible(false)]
        [TableType]
        public string SHIP_DPERSON2NID
        {
            get
            {
                object val = GetPropertyValue("SHIP_DPERSON2NID");

                if (val != null)
                {
                    return (string)val;
                }
                else
                    return null;
            }
            set
            {
                this.SetPropertyValue("SHIP_DPERSON2NID", value);
            }
        }

        [ComVisible(false)]
        [TableType]
        public string SHIP_DPERSON3FIRSTNAME
        {
            get
            {
                object val = GetPropertyValue("SHIP_DPERSON3FIRSTNAME");

                if (val != null)
                {
                    return (string)val;
                }
                else
                    return null;
            }
            set
            {
                this.SetPropertyValue("SHIP_DPERSON3FIRSTNAME", value);
            }
        }

        [ComVisible(false)]
        [TableType]
        public string SHIP_DPERSON3FAMILYNAME
        {
            get
            {
                object val = GetPropertyValue("SHIP_DPERSON3FAMILYNAME");

                if (val != null)
                {
                    return (string)val;
                }
                else
                    return null;
            }
            set
            {
                this.SetPropertyValue("SHIP_DPERSON3FAMILYNAME", value);
            }
        }

        [ComVisible(false)]
        [TableType]
        public string SHIP_DPERSON3TITLE
        {
            get
            {
                object val = GetPropertyValue("SHIP_DPERSON3TITLE");

                if (val != null)
                {
                    return (string)val;
                }
                else
                    return null;
            }
            set
            {
                this.SetPropertyValue("SHIP_DPERSON3TITLE", value);
            }
        }

        [ComVisible(false)]
        [TableType]
        public string SHIP_DPERSON3NID
        {
            get
            {
                object val = GetPropertyValue("SHIP_DPERSON3NID");

                if (val != null)
                {
                    return (string)val;
                }
                else
                    return null;
            }
            set
            {
                this.SetPropertyValue("SHIP_DPERSON3NID", value);
            }
        }

        /// <summary>
        /// A second date, separate from TARIH. No order between the two is enforced, so
        /// SHIP_SEVKTAR may be set earlier than TARIH, later than it, or without it.
        /// </summary>
        [ComVisible(false)]
        [TableType]
        public DateTime? SHIP_SEVKTAR
        {
            get
            {
                object val = GetPropertyValue("SHIP_SEVKTAR");

                if (val != null)
                {
                    return (DateTime?)val;
                }
                else
                    return null;
            }
            set
            {
                this.SetPropertyValue("SHIP_SEVKTAR", value);
            }
        }

        /// <summary>
        /// These three keys have no underscore after SHIP, unlike every other SHIP_ key. The
        /// literal in each getter and setter must be kept exactly as written, or reads and writes
        /// go to different entries.
        /// </summary>
        [ComVisible(false)]
        [TableType]
        public string SHIPDORSEPLAKA1
        {
            get
            {
                object val = GetPropertyValue("SHIPDORSEPLAKA1");

                if (val != null)
                {
                    return (string)val;
                }
                else
                    return null;
            }
            set
            {
                this.SetPropertyValue("SHIPDORSEPLAKA1", value);
            }
        }

        [ComVisible(false)]
        [TableType]
        public string SHIPDORSEPLAKA2
        {
            get
            {
                object val = GetPropertyValue("SHIPDORSEPLAKA2");

                if (val != null)
                {
                    return (string)val;
                }
                else
                    return null;
            }
            set
            {
                this.SetPropertyValue("SHIPDORSEPLAKA2", value);
            }
        }

        [ComVisible(false)]
        [TableType]
        public string SHIPDORSEPLAKA3
        {
            get
            {
                object val = GetPropertyValue("SHIPDORSEPLAKA3");

                if (val != null)
                {
                    return (string)val;
                }
                else
                    return null;
            }
            set
            {
                this.SetPropertyValue("SHIPDORSEPLAKA3", value);
            }
        }
        /// <summary>
        /// A plain auto-property, not kept in the GetPropertyValue store and without [TableType].
        /// It stays null until AddKalem runs or a list is assigned, so readers must handle null.
        /// </summary>
        [ComVisible(false)]
        public List<TBLEIRSKALEM> TblEirsKalems { set; get; }

        /// <summary>
        /// Same shape as TblEirsKalems, for notes; it is also null until AddNote runs or a list is
        /// assigned.
        /// </summary>
        [ComVisible(false)]
        public List<TBLEIRSNOTES> TblEirsNotes { set; get; }

        /// <summary>
        /// Has no ComVisible attribute, so it follows the class and is visible to COM, unlike the
        /// list it fills.
        /// </summary>
        public void AddKalem(TBLEIRSKALEM kalem)
        {
            // The list is created only when absent, so a second call appends to the one made by
            // the first. A list assigned by a caller is appended to in place and stays shared with
            // anyone else holding it.
            if (TblEirsKalems == null)
            {
                TblEirsKalems = new List<TBLEIRSKALEM>();
            }
            
            // List.Add accepts null and duplicates, so neither is rejected, and items keep the
            // order in which AddKalem was called.
            this.TblEirsKalems.Add(kalem);
        }

        /// <summary>
        /// Mirrors AddKalem for notes and is likewise COM-visible; it does not touch any field of
        /// the note, such as EIRSMASINC.
        /// </summary>
        public void AddNote(TBLEIRSNOTES note)
        {
            if (TblEirsNotes == null)
            {
                TblEirsNotes = new List<TBLEIRSNOTES>();
            }

            // Appends in call order; a null note or the same note twice is accepted, since
            // List.Add rejects neither.
            this.TblEirsNotes.Add(note);
        }
    }
}
