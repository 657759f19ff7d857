/*
 * Holds the SQL text that the e-invoice data layer runs against SQL Server and Oracle, as static
 * read-only strings with named parameters. Most statements put a {0} placeholder directly before a
 * table name, so a caller fills it with a composite-format call such as string.Format before
 * executing, and the substituted text must bring its own separator because none follows {0}.
 * Parameters are bound by name, with @ for SQL Server and : in several Oracle variants, and the
 * caller's names must match the markers exactly. Several statements share state through marker
 * columns: a selection query picks rows by a column that a matching update later sets, so
 * processed rows drop out of the next run. Schema checks return counts or column types that decide
 * whether the matching ALTER or CREATE text can run without failing on an object that already
 * exists.
 */
using System.Runtime.InteropServices;

namespace Dorlevel.EFatura.DataObjects
{
    /// <summary>
    /// Hides the class from COM clients even when the assembly itself is exposed to COM.
    /// </summary>
    [ComVisible(false)]
    public static class SqlStrings
    {
        /// <summary>
        /// TARIH is bound by the caller, so the logged time comes from the application, not the
        /// database clock.
        /// </summary>
        public static readonly string InsertEFaturaLog = "INSERT INTO {0}TBLEFATURALOG(INFOLOG,TARIH) VALUES(@INFOLOG,@TARIH)";

        /// <summary>
        /// Stores one envelope row with both the text (XMLVERI) and binary (XMLBYTES) form of its
        /// XML. INCKEYNO is absent from the column list, so the database supplies it, and
        /// GetZarfInckeyNo reads it back by ZARFID. Columns and values pair up by position, so a
        /// new column needs its parameter added at the same place in the VALUES list. XMLBYTES must
        /// exist, which CheckXmlBytesColumn and AlterZarfForXmlBytes ensure on older schemas.
        /// </summary>
        public static readonly string InsertEFatZarf = @"INSERT INTO {0}TBLEFATZARF
                            (SUBE_KODU,ZARFID,CARI_KODU,TARIH,GUNCELLEMETARIHI,ZARFTIP,TIP,XMLVERI,DURUM,ACIKLAMA
                            ,KAYITYAPANKUL,KAYITTARIHI,DUZELTMEYAPANKUL ,DUZELTMETARIHI,YEDEK1,YEDEK2,YEDEK3,YEDEK4,
                            YEDEK5,YEDEK6,YEDEK7,YEDEK8,YEDEK9,YEDEK10,PROFILEID,XSLTVERI,XMLBYTES,FTIRSIP)
                            VALUES
                            (@SUBE_KODU,@ZARFID,@CARI_KODU,@TARIH,@GUNCELLEMETARIHI,@ZARFTIP,@TIP,@XMLVERI,@DURUM,@ACIKLAMA
                            ,@KAYITYAPANKUL,@KAYITTARIHI,@DUZELTMEYAPANKUL ,@DUZELTMETARIHI,@YEDEK1,@YEDEK2,@YEDEK3,@YEDEK4,
                            @YEDEK5,@YEDEK6,@YEDEK7,@YEDEK8,@YEDEK9,@YEDEK10,@PROFILEID,@XSLTVERI,@XMLBYTES,@FTIRSIP)";

        /// <summary>
        /// REFZARFID ties a response to an envelope's ZARFID; GetEFatYanitByRefZarfId and
        /// GetEnvelopesNotHaveSystemResponse read that link, and UpdateYanitRefZarfId can set it
        /// after the insert.
        /// </summary>
        public static readonly string InsertEFatYanit = @"INSERT INTO {0}TBLEFATYANIT
                            (YANITID,TARIH,XMLVERI,DURUM,ZARFID,REFZARFID,KAYITYAPANKUL,KAYITTARIHI,DUZELTMEYAPANKUL,
                            DUZELTMETARIHI,YEDEK1,YEDEK2,YEDEK3,YEDEK4,YEDEK5,YEDEK6,YEDEK7,YEDEK8,YEDEK9,YEDEK10)
                            VALUES
                           (@YANITID,@TARIH,@XMLVERI,@DURUM,@ZARFID,@REFZARFID,@KAYITYAPANKUL,@KAYITTARIHI,@DUZELTMEYAPANKUL,
                            @DUZELTMETARIHI,@YEDEK1,@YEDEK2,@YEDEK3,@YEDEK4,@YEDEK5,@YEDEK6,@YEDEK7,@YEDEK8,@YEDEK9,@YEDEK10)";

        /// <summary>
        /// ZARFID links the invoice to its envelope, and GetEnvelopeInvoices joins on ZARFID and
        /// SUBE_KODU together, so an invoice written with a different branch than its envelope is
        /// not returned by that query.
        /// </summary>
        public static readonly string InsertEFatura = @"INSERT INTO {0}TBLEFATURA
                            (SUBE_KODU,GIB_FATIRS_NO,FTIRSIP,FATIRS_NO,CARI_KODU,TARIH,GUNCELLEMETARIHI,XMLVERI,DURUM,ZARFID
                           ,YANITZARFID,KAYITYAPANKUL,KAYITTARIHI,DUZELTMEYAPANKUL,DUZELTMETARIHI,YEDEK1,YEDEK2,YEDEK3,YEDEK4,YEDEK5,YEDEK6
                           ,YEDEK7,YEDEK8,YEDEK9,YEDEK10,UUID,SENDERNAME,SENDERVNO,RESPONSECODE,YEDEK11,YEDEK12)
                            VALUES
                            (@SUBE_KODU,@GIB_FATIRS_NO,@FTIRSIP,@FATIRS_NO,@CARI_KODU,@TARIH,@GUNCELLEMETARIHI,@XMLVERI,@DURUM,@ZARFID
                           ,@YANITZARFID,@KAYITYAPANKUL,@KAYITTARIHI,@DUZELTMEYAPANKUL,@DUZELTMETARIHI,@YEDEK1,@YEDEK2,@YEDEK3,@YEDEK4,@YEDEK5,@YEDEK6
                           ,@YEDEK7,@YEDEK8,@YEDEK9,@YEDEK10,@UUID,@SENDERNAME,@SENDERVNO,@RESPONSECODE,@YEDEK11,@YEDEK12)";

        /// <summary>
        /// Stores one archive summary row per document; GetIVDEArchiveDocs reads these back by date
        /// range and branch.
        /// </summary>
        public static readonly string InsertIVDEArsiv = @"INSERT INTO {0}TBLEARSIVIVD(SUBE_KODU,GIB_FATIRS_NO,TARIH,CARI_KODU,UNVAN,VKNTCKN,GONDERIMSEKLI,TESISATNO,VERGIDAHILTUTAR,VERGITUTAR,ODENECEKTUTAR,PARABIRIMI,KAYITYAPANKUL,KAYITTARIHI,C_YEDEK1,C_YEDEK2,D_YEDEK1,D_YEDEK2,F_YEDEK1,F_YEDEK2,I_YEDEK1,I_YEDEK2,S_YEDEK1,S_YEDEK2) VALUES (@SUBE_KODU,@GIB_FATIRS_NO,@TARIH,@CARI_KODU,@UNVAN,@VKNTCKN,@GONDERIMSEKLI,@TESISATNO,@VERGIDAHILTUTAR,@VERGITUTAR,@ODENECEKTUTAR,@PARABIRIMI,@KAYITYAPANKUL,@KAYITTARIHI,@C_YEDEK1,@C_YEDEK2,@D_YEDEK1,@D_YEDEK2,@F_YEDEK1,@F_YEDEK2,@I_YEDEK1,@I_YEDEK2,@S_YEDEK1,@S_YEDEK2)";

        public static readonly string GetInvoiceWithSameUuid = "SELECT * FROM {0}TBLEFATURA WHERE ZARFID=@ZARFID AND UUID=@ZARFID";

        /// <summary>
        /// All three conditions must hold, so the same ZARFID stored under another branch or
        /// another TIP is not returned.
        /// </summary>
        public static readonly string GetEnvelopeWithBranch = "SELECT * FROM {0}TBLEFATZARF WHERE ZARFID=@ZARFID AND SUBE_KODU=@SUBE_KODU AND TIP=@TIP";

        public static readonly string GetEnvelopeWithInckeyNo = "SELECT * FROM {0}TBLEFATZARF WHERE INCKEYNO=@INCKEYNO";

        public static readonly string GetIVDEArchiveDocs = "SELECT * FROM {0}TBLEARSIVIVD WHERE TARIH BETWEEN @STARTDATE AND @ENDDATE AND SUBE_KODU=@SUBE_KODU";

        /// <summary>
        /// Touches only rows matching both ZARFID and branch; when the pair is absent the statement
        /// updates zero rows without raising an error.
        /// </summary>
        public static readonly string UpdateEnvelopeResponseState = "UPDATE {0}TBLEFATZARF SET YEDEK3=@YEDEK3 WHERE ZARFID=@ZARFID AND SUBE_KODU=@SUBE_KODU";

        /// <summary>
        /// The query does not limit itself to one row, so a caller reading a single scalar gets the
        /// first row returned when several envelopes share the ZARFID.
        /// </summary>
        public static readonly string GetZarfInckeyNo = "SELECT INCKEYNO FROM {0}TBLEFATZARF WHERE ZARFID=@ZARFID";

        public static readonly string GetEFaturaInckeyNo = "SELECT INCKEYNO FROM {0}TBLEFATURA WHERE UUID=@UUID";

        public static readonly string GetInvoiceByUUIDAndBranchCode = "SELECT * FROM {0}TBLEFATURA WHERE UUID=@UUID AND SUBE_KODU=@SUBE_KODU";

        /// <summary>
        /// Delivery-note master row. TBLEIRSKALEM and TBLEIRSNOTES point back to this table's
        /// INCKEYNO through EIRSMASINC (GetGcmikFromEIrsKalem joins on it), so the master must be
        /// inserted and its key obtained before lines or notes are written. The SHIP_DPERSON and
        /// SHIPDORSEPLAKA groups are flattened into three numbered column sets each, so a fourth
        /// entry has no column to go to.
        /// </summary>
        public static readonly string InsertEIrsMas = @"INSERT INTO {0}TBLEIRSMAS
                            (EFATINCKEYNO,FATIRS_NO,CARIKOD,FTIRSIP,SUPP_CARI_ISIM,TARIH,DURUM,UUID,RESPONSECODE,SENDERNAME,SENDERVNO
                            ,SUPP_CARI_VERGINUMARASI,SUPP_CARI_TCKIMLIKNO,SUPP_CARI_VERGIDAIRESI,SUPP_CARI_ADRES,SUPP_CARI_ULKEKODU,SUPP_CARI_IL,SUPP_CARI_ILCE,SUPP_CARI_EMAIL,SUPP_CARI_WEBSITEURI
                            ,CUST_CARI_VERGINUMARASI,CUST_CARI_VERGIDAIRESI,CUST_CARI_ISIM,CUST_CARI_ADRES,CUST_CARI_ULKEKODU,CUST_CARI_IL,CUST_CARI_ILCE,CUST_CARI_WEBSITEURI,CUST_CARI_TCKIMLIKNO
                            ,SHIP_LICENSEPLATEID,SHIP_CARRIERVKN,SHIP_CARRIERNAME,SHIP_CARRIERSUBCITY,SHIP_CARRIERCITY,SHIP_CARRIERCOUNTRY,SHIP_CARRIERPOSTAL
                            ,SHIP_DPERSON1FIRSTNAME,SHIP_DPERSON1FAMILYNAME,SHIP_DPERSON1TITLE,SHIP_DPERSON1NID,SHIP_DPERSON2FIRSTNAME,SHIP_DPERSON2FAMILYNAME,SHIP_DPERSON2TITLE
                            ,SHIP_DPERSON2NID,SHIP_DPERSON3FIRSTNAME,SHIP_DPERSON3FAMILYNAME,SHIP_DPERSON3TITLE,SHIP_DPERSON3NID,SHIP_SEVKTAR,SHIPDORSEPLAKA1,SHIPDORSEPLAKA2
                            ,SHIPDORSEPLAKA3,PROFILEID,SUBE_KODU) 
                            VALUES
                            (@EFATINCKEYNO,@FATIRS_NO,@CARIKOD,@FTIRSIP,@SUPP_CARI_ISIM,@TARIH,@DURUM,@UUID,@RESPONSECODE,@SENDERNAME,@SENDERVNO
                            ,@SUPP_CARI_VERGINUMARASI,@SUPP_CARI_TCKIMLIKNO,@SUPP_CARI_VERGIDAIRESI,@SUPP_CARI_ADRES,@SUPP_CARI_ULKEKODU,@SUPP_CARI_IL,@SUPP_CARI_ILCE,@SUPP_CARI_EMAIL,@SUPP_CARI_WEBSITEURI
                            ,@CUST_CARI_VERGINUMARASI,@CUST_CARI_VERGIDAIRESI,@CUST_CARI_ISIM,@CUST_CARI_ADRES,@CUST_CARI_ULKEKODU,@CUST_CARI_IL,@CUST_CARI_ILCE,@CUST_CARI_WEBSITEURI,@CUST_CARI_TCKIMLIKNO
                            ,@SHIP_LICENSEPLATEID,@SHIP_CARRIERVKN,@SHIP_CARRIERNAME,@SHIP_CARRIERSUBCITY,@SHIP_CARRIERCITY,@SHIP_CARRIERCOUNTRY,@SHIP_CARRIERPOSTAL
                            ,@SHIP_DPERSON1FIRSTNAME,@SHIP_DPERSON1FAMILYNAME,@SHIP_DPERSON1TITLE,@SHIP_DPERSON1NID,@SHIP_DPERSON2FIRSTNAME,@SHIP_DPERSON2FAMILYNAME,@SHIP_DPERSON2TITLE
                            ,@SHIP_DPERSON2NID,@SHIP_DPERSON3FIRSTNAME,@SHIP_DPERSON3FAMILYNAME,@SHIP_DPERSON3TITLE,@SHIP_DPERSON3NID,@SHIP_SEVKTAR,@SHIPDORSEPLAKA1,@SHIPDORSEPLAKA2
                            ,@SHIPDORSEPLAKA3,@PROFILEID,@SUBE_KODU)";

        /// <summary>
        /// EIRSMASINC carries the master's INCKEYNO. SIRA orders the lines, and
        /// GetGcmikFromEIrsKalem finds a line by master UUID and SIRA, so two lines sharing a SIRA
        /// under one master both come back from that lookup.
        /// </summary>
        public static readonly string InsertEIrsKalem = @"INSERT INTO {0}TBLEIRSKALEM 
                            (EIRSMASINC,STOK_KODU,STOK_ADI,STRA_GCMIK,OLCUBR,SIPARISNO,SIPKONT,SIPARIS_TARIH,SIRA) 
                            VALUES
                            (@EIRSMASINC,@STOK_KODU,@STOK_ADI,@STRA_GCMIK,@OLCUBR,@SIPARISNO,@SIPKONT,@SIPARIS_TARIH,@SIRA)";

        /// <summary>
        /// Header-level note for a delivery note, linked through EIRSMASINC like the lines.
        /// </summary>
        public static readonly string InserEIrsNote = "INSERT INTO {0}TBLEIRSNOTES(EIRSMASINC,TAG,CAPTION,DESCRIPTION,NOTE) VALUES (@EIRSMASINC,@TAG,@CAPTION,@DESCRIPTION,@NOTE)";

        /// <summary>
        /// Invoice master row; TBLEFATKALEM, TBLEFATNOTES, the tax tables, the delivery table and
        /// the line-note table refer to its key through EFATMASINC. KDV1O to KDV7T are seven
        /// numbered pairs, so an eighth rate has no column. PAYMENTMEANSCODE is added by
        /// AlterEFatMasForPaymentMeans, so on a schema that lacks it this insert fails until that
        /// ALTER has run.
        /// </summary>
        public static readonly string InsertEFatMas = @"INSERT INTO {0}TBLEFATMAS
                            (EFATINCKEYNO,FATIRS_NO,CARIKOD,FTIRSIP,CARI_ISIM,TARIH,DOVIZTIP,DOVIZTUTAR,GENELTOPLAM,BRUTTUTAR,DOVIZBRUTTUTAR,KDV,DOVIZKDV,OTV,DOVIZOTV,KDV1O
                            ,KDV1T,KDV2O,KDV2T,KDV3O,KDV3T,KDV4O,KDV4T,KDV5O,KDV5T,KDV6O,KDV6T,KDV7O,KDV7T,CARI_VERGINUMARASI,CARI_TCKIMLIKNO,CARI_VERGIDAIRESI,CARI_ADRES
                            ,CARI_ULKEKODU,CARI_IL,CARI_ILCE,DURUM,UUID,SENDERNAME,SENDERVNO,RESPONSECODE,YEDEK11,YEDEK12,PROFILEID,SUBE_KODU,SIPARISNO,SIPARIS_TARIH,TIPI,OTVTIP
                            ,C_YEDEK1,C_YEDEK2,D_YEDEK1,D_YEDEK2,F_YEDEK1,F_YEDEK2,I_YEDEK1,I_YEDEK2,S_YEDEK1,S_YEDEK2,TAXEXEMPTIONREASON,TAXEXEMPTIONREASONCODE,PAYMENTMEANSCODE,DLVTERMSID) 
                            VALUES
                            (@EFATINCKEYNO,@FATIRS_NO,@CARIKOD,@FTIRSIP,@CARI_ISIM,@TARIH,@DOVIZTIP,@DOVIZTUTAR,@GENELTOPLAM,@BRUTTUTAR,@DOVIZBRUTTUTAR,@KDV,@DOVIZKDV,@OTV,@DOVIZOTV,@KDV1O
                            ,@KDV1T,@KDV2O,@KDV2T,@KDV3O,@KDV3T,@KDV4O,@KDV4T,@KDV5O,@KDV5T,@KDV6O,@KDV6T,@KDV7O,@KDV7T,@CARI_VERGINUMARASI,@CARI_TCKIMLIKNO,@CARI_VERGIDAIRESI,@CARI_ADRES
                            ,@CARI_ULKEKODU,@CARI_IL,@CARI_ILCE,@DURUM,@UUID,@SENDERNAME,@SENDERVNO,@RESPONSECODE,@YEDEK11,@YEDEK12,@PROFILEID,@SUBE_KODU,@SIPARISNO,@SIPARIS_TARIH,@TIPI,@OTVTIP
                            ,@C_YEDEK1,@C_YEDEK2,@D_YEDEK1,@D_YEDEK2,@F_YEDEK1,@F_YEDEK2,@I_YEDEK1,@I_YEDEK2,@S_YEDEK1,@S_YEDEK2,@TAXEXEMPTIONREASON,@TAXEXEMPTIONREASONCODE,@PAYMENTMEANSCODE,@DLVTERMSID)";

        /// <summary>
        /// One invoice line, linked to the master through EFATMASINC; delivery address and shipment
        /// columns are stored per line rather than per invoice.
        /// </summary>
        public static readonly string InserEFatKalem = @"INSERT INTO {0}TBLEFATKALEM 
                            (EFATMASINC,STOK_KODU,STOK_ADI,STRA_BF,STRA_DOVTIP,STRA_GCMIK,STRA_DOVFIAT,OLCUBR,KDV,IRSALIYENO,IRSALIYE_TARIH,
						    ISKTUT,ISKACIK,ACIKLAMA,C_YEDEK1,C_YEDEK2,D_YEDEK1,D_YEDEK2,F_YEDEK1,F_YEDEK2,I_YEDEK1,I_YEDEK2,S_YEDEK1,S_YEDEK2,URETICI_KODU,ALICI_STOK_KODU,OIVORAN,OIVTUTAR,TAXEXEMPTIONREASON,TAXEXEMPTIONREASONCODE,
                            IRSKONT,SIPARISNO,SIPKONT,SIPARIS_TARIH,DLVADDSTREET,DLVADDBUILDNAME,DLVADDBUILDNUMBER,DLVADDCITYNAME,DLVADDCOUNTRY,DLVSHPGOODCUSTOMID,DLVSHPTRAMODECODE,DLVADDPOSTALZONE) 
                            VALUES
                            (@EFATMASINC,@STOK_KODU,@STOK_ADI,@STRA_BF,@STRA_DOVTIP,@STRA_GCMIK,@STRA_DOVFIAT,@OLCUBR,@KDV,@IRSALIYENO,@IRSALIYE_TARIH,
                            @ISKTUT,@ISKACIK,@ACIKLAMA,@C_YEDEK1,@C_YEDEK2,@D_YEDEK1,@D_YEDEK2,@F_YEDEK1,@F_YEDEK2,@I_YEDEK1,@I_YEDEK2,@S_YEDEK1,@S_YEDEK2,@URETICI_KODU,@ALICI_STOK_KODU,@OIVORAN,@OIVTUTAR,@TAXEXEMPTIONREASON,@TAXEXEMPTIONREASONCODE,
                            @IRSKONT,@SIPARISNO,@SIPKONT,@SIPARIS_TARIH,@DLVADDSTREET,@DLVADDBUILDNAME,@DLVADDBUILDNUMBER,@DLVADDCITYNAME,@DLVADDCOUNTRY,@DLVSHPGOODCUSTOMID,@DLVSHPTRAMODECODE,@DLVADDPOSTALZONE)";

        /// <summary>
        /// Header-level note, linked to the invoice master through EFATMASINC.
        /// </summary>
        public static readonly string InserEfatNote = "INSERT INTO {0}TBLEFATNOTES(EFATMASINC,TAG,CAPTION,DESCRIPTION,NOTE) VALUES (@EFATMASINC,@TAG,@CAPTION,@DESCRIPTION,@NOTE)";

        /// <summary>
        /// Lists a branch's TIP 2 envelopes that are not yet marked, meaning YEDEK4 is NULL or any
        /// value other than 1. The explicit IS NULL test is needed because YEDEK4&lt;&gt;1 is
        /// unknown, not true, for NULL, so unmarked rows would otherwise be skipped.
        /// UpdateZarfAsDownloaded sets YEDEK4 to 1, which removes the envelope from later runs.
        /// </summary>
        public static readonly string GetNotDownloadedEnvelopes = "SELECT INCKEYNO,KAYITTARIHI,ZARFID FROM {0}TBLEFATZARF WHERE TIP=2 AND (YEDEK4 IS NULL OR YEDEK4<>1) AND SUBE_KODU=@SUBE_KODU";

        /// <summary>
        /// Returns both XML columns. After MigrateZarf the text column holds a single space and the
        /// content lives only in XMLBYTES, so a reader has to check which one is filled.
        /// </summary>
        public static readonly string GetEnvelopeXml = "SELECT XMLVERI,XMLBYTES FROM {0}TBLEFATZARF WHERE INCKEYNO=@INCKEYNO";

        /// <summary>
        /// Keyed by ZARFID rather than INCKEYNO, so several rows come back if more than one
        /// envelope shares the id.
        /// </summary>
        public static readonly string GetEnvelopeXmlByZarfId = "SELECT XMLVERI,XMLBYTES FROM {0}TBLEFATZARF WHERE ZARFID=@ZARFID";

        /// <summary>
        /// Sets the marker that GetNotDownloadedEnvelopes filters on; running it twice leaves the
        /// same state.
        /// </summary>
        public static readonly string UpdateZarfAsDownloaded = "UPDATE {0}TBLEFATZARF SET YEDEK4=1 WHERE INCKEYNO=@INCKEYNO";

        /// <summary>
        /// Returns PATH and ZARFSAKLA for one branch; no row means the branch has no parameter
        /// entry.
        /// </summary>
        public static readonly string GetEnvelopePath = "SELECT PATH,ZARFSAKLA FROM {0}TBLEFATPRM WHERE SUBE_KODU=@SUBE_KODU";

        /// <summary>
        /// No branch filter: PATH of every parameter row comes back.
        /// </summary>
        public static readonly string GetEnvelopePaths = "SELECT PATH FROM {0}TBLEFATPRM";

        public static readonly string GetCollation = "SELECT collation_name,@@version Version FROM sys.databases WHERE name = @DATABASENAME";

        /// <summary>
        /// COUNT(*) always yields one row, 0 when the branch is missing, so the caller tests the
        /// number rather than the presence of a row.
        /// </summary>
        public static readonly string BranchExist = "SELECT COUNT(*) FROM {0}TBLSUBELER WHERE SUBE_KODU=@SUBE_KODU";

        /// <summary>
        /// Returns one row per invoice in the envelope with the given INCKEYNO, each carrying the
        /// envelope's PROFILEID ahead of every invoice column. The join needs ZARFID and SUBE_KODU
        /// to agree, so an invoice with the same ZARFID under another branch is left out, and an
        /// envelope without invoices yields no rows because the join is inner.
        /// </summary>
        public static readonly string GetEnvelopeInvoices = @"SELECT    Z.PROFILEID,F.*
                                                                        FROM    {0}TBLEFATZARF Z
                                                                                INNER JOIN {0}TBLEFATURA F ON Z.ZARFID = F.ZARFID  
                                                                                                            AND Z.SUBE_KODU = F.SUBE_KODU
                                                                        WHERE   Z.INCKEYNO = @INCKEYNO";

        /// <summary>
        /// The created tables make COMPUTERNAME, SIRKET and ISLETME_KODU unique together, so a
        /// second insert for the same three values fails; replacing a row means running
        /// DeleteEImzaReg with those values first.
        /// </summary>
        public static readonly string InsertEImzaReg = @"INSERT INTO {0}TBLEIMZAREG
                            (COMPUTERNAME,SIRKET,ISLETME_KODU,TEST,SEAL_USAGE,SEAL_LIBRARY,SEAL_PASSWORD,SLOTID,CERTIFICATE_HANDLE,PUBLICKEY_HANDLE,PRIVATEKEY_HANDLE,
							INTEGRATOR_USER,INTEGRATOR_PASSWORD,INTEGRATOR_VERSION,INTEGRATOR_BRANCH,INTEGRATOR_OLDDATA,C_YEDEK1,C_YEDEK2,D_YEDEK1,D_YEDEK2,F_YEDEK1,F_YEDEK2,
                            I_YEDEK1,I_YEDEK2,S_YEDEK1,S_YEDEK2) 
                            VALUES
                            (@COMPUTERNAME,@SIRKET,@ISLETME_KODU,@TEST,@SEAL_USAGE,@SEAL_LIBRARY,@SEAL_PASSWORD,@SLOTID,@CERTIFICATE_HANDLE,@PUBLICKEY_HANDLE,@PRIVATEKEY_HANDLE,
							@INTEGRATOR_USER,@INTEGRATOR_PASSWORD,@INTEGRATOR_VERSION,@INTEGRATOR_BRANCH,@INTEGRATOR_OLDDATA,@C_YEDEK1,@C_YEDEK2,@D_YEDEK1,@D_YEDEK2,@F_YEDEK1,@F_YEDEK2,
                            @I_YEDEK1,@I_YEDEK2,@S_YEDEK1,@S_YEDEK2)";

        /// <summary>
        /// Writes to the fixed DORLEVEL database through its default schema, the empty middle part
        /// of the three-part name, instead of the {0} prefix. InsertOraTmpEfatCari is the Oracle
        /// form of the same row.
        /// </summary>
        public static readonly string InsertSQLTmpEfatCari = @"INSERT INTO DORLEVEL..TMPEFATCARI
                            (IDENTIFIER,ALIAS,TITLE,EFATTYPE,TARIH,PROFILEID, AKTIF) 
                            VALUES
                            (@IDENTIFIER,@ALIAS,@TITLE,@EFATTYPE,@TARIH,@PROFILEID, @AKTIF)";

        /// <summary>
        /// Oracle form: DORLEVEL is the owning schema and parameters use the : marker, so binding
        /// code must follow that marker rather than @.
        /// </summary>
        public static readonly string InsertOraTmpEfatCari = @"INSERT INTO DORLEVEL.TMPEFATCARI
                            (IDENTIFIER,ALIAS,TITLE,EFATTYPE,TARIH,PROFILEID, AKTIF) 
                            VALUES
                            (:IDENTIFIER,:ALIAS,:TITLE,:EFATTYPE,:TARIH,:PROFILEID, :AKTIF)";

        /// <summary>
        /// Same row shape as InsertSQLTmpEfatCari, written to the delivery-note counterpart table
        /// in the fixed DORLEVEL database.
        /// </summary>
        public static readonly string InsertSQLTmpEIrsCari = @"INSERT INTO DORLEVEL..TMPEIRSCARI
                            (IDENTIFIER,ALIAS,TITLE,EFATTYPE,TARIH,PROFILEID, AKTIF) 
                            VALUES
                            (@IDENTIFIER,@ALIAS,@TITLE,@EFATTYPE,@TARIH,@PROFILEID, @AKTIF)";

        /// <summary>
        /// Permanent table reached through the {0} prefix, with the same columns as the temporary
        /// SQL Server table.
        /// </summary>
        public static readonly string InsertSQLEFatCari = @"INSERT INTO {0}TBLEFATCARI
                            (IDENTIFIER,ALIAS,TITLE,EFATTYPE,TARIH,PROFILEID, AKTIF) 
                            VALUES
                            (@IDENTIFIER,@ALIAS,@TITLE,@EFATTYPE,@TARIH,@PROFILEID, @AKTIF)";

        public static readonly string InsertSQLEIrsCari = @"INSERT INTO  {0}TBLEIRSCARI
                            (IDENTIFIER,ALIAS,TITLE,EFATTYPE,TARIH,PROFILEID, AKTIF) 
                            VALUES
                            (@IDENTIFIER,@ALIAS,@TITLE,@EFATTYPE,@TARIH,@PROFILEID, @AKTIF)";

        /// <summary>
        /// Oracle form of InsertSQLTmpEIrsCari, using the : parameter marker.
        /// </summary>
        public static readonly string InsertOraTmpEIrsCari = @"INSERT INTO DORLEVEL.TMPEIRSCARI
                            (IDENTIFIER,ALIAS,TITLE,EFATTYPE,TARIH,PROFILEID, AKTIF) 
                            VALUES
                            (:IDENTIFIER,:ALIAS,:TITLE,:EFATTYPE,:TARIH,:PROFILEID, :AKTIF)";

        /// <summary>
        /// No WHERE clause, so every row is removed. The table is reached through {0} here while
        /// the inserts name DORLEVEL directly, so the substituted prefix must point at the same
        /// place for this delete to clear what they wrote.
        /// </summary>
        public static readonly string DeleteTmpEfatCari = "DELETE FROM {0}TMPEFATCARI";

        /// <summary>
        /// Keyed on the same three columns as the unique constraint, so it removes at most one row.
        /// </summary>
        public static readonly string DeleteEImzaReg = "DELETE FROM {0}TBLEIMZAREG WHERE COMPUTERNAME=@COMPUTERNAME AND SIRKET=@SIRKET AND ISLETME_KODU=@ISLETME_KODU";

        /// <summary>
        /// Returns at most one row, given the unique constraint on these three columns.
        /// </summary>
        public static readonly string GetEImzaReg = "SELECT * FROM {0}TBLEIMZAREG WHERE COMPUTERNAME=@COMPUTERNAME AND SIRKET=@SIRKET AND ISLETME_KODU=@ISLETME_KODU";

        /// <summary>
        /// Same text as GetAllEImzaRegByComputer: it returns every company and business row of the
        /// computer, so a caller wanting one set of settings must choose among them. Editing one
        /// string does not change the other.
        /// </summary>
        public static readonly string GetTimeStampSettings = "SELECT * FROM {0}TBLEIMZAREG WHERE COMPUTERNAME=@COMPUTERNAME";

        public static readonly string GetAllEImzaRegByComputer = "SELECT * FROM {0}TBLEIMZAREG WHERE COMPUTERNAME=@COMPUTERNAME";

        /// <summary>
        /// Unfiltered; every registration row of every computer comes back.
        /// </summary>
        public static readonly string GetAllEImzaReg = "SELECT * FROM {0}TBLEIMZAREG";

        /// <summary>
        /// SQL Server definition of the registration table in the fixed DORLEVEL database; its
        /// unique constraint is the key the get, delete and insert statements use. S_YEDEK1 is
        /// VARCHAR(MAX), which sys.columns reports with max_length -1, the value
        /// CheckTblEImzaSubeliSql reads. CREATE TABLE fails when the table already exists, so it
        /// has to follow a check.
        /// </summary>
        public static readonly string CreateEImzaRegSql = @"
                                                            CREATE TABLE DORLEVEL..TBLEIMZAREG
                                                            (
	                                                              CONSTRAINT TBLEIMZAREG_UKEY UNIQUE (COMPUTERNAME,SIRKET,ISLETME_KODU),
                                                                  COMPUTERNAME VARCHAR(50) NOT NULL,
                                                                  SIRKET VARCHAR(30) NOT NULL,
                                                                  ISLETME_KODU SMALLINT NOT NULL ,
                                                                  TEST BIT NOT NULL ,
                                                                  SEAL_USAGE BIT NOT NULL ,
                                                                  SEAL_LIBRARY VARCHAR(255) ,
                                                                  SEAL_PASSWORD VARCHAR(255) ,
                                                                  SLOTID INT NULL ,
                                                                  CERTIFICATE_HANDLE INT NULL ,
                                                                  PUBLICKEY_HANDLE INT NULL ,
                                                                  PRIVATEKEY_HANDLE INT NULL ,
                                                                  INTEGRATOR_USER VARCHAR(50) ,
                                                                  INTEGRATOR_PASSWORD VARCHAR(255) ,
                                                                  INTEGRATOR_VERSION VARCHAR(50) ,
                                                                  INTEGRATOR_BRANCH SMALLINT NULL ,
                                                                  INTEGRATOR_OLDDATA VARCHAR(30),
                                                                  C_YEDEK1 CHAR(1) ,
                                                                  C_YEDEK2 CHAR(1) ,
                                                                  D_YEDEK1 DATETIME NULL ,
                                                                  D_YEDEK2 DATETIME NULL ,
                                                                  F_YEDEK1 DECIMAL(28, 8) NULL ,
                                                                  F_YEDEK2 DECIMAL(28, 8) NULL ,
                                                                  I_YEDEK1 INT NULL ,
                                                                  I_YEDEK2 INT NULL ,
                                                                  S_YEDEK1 VARCHAR(MAX) ,
                                                                  S_YEDEK2 VARCHAR(50)
                                                                )";

        /// <summary>
        /// Oracle counterpart: BIT becomes NUMBER(1), SMALLINT NUMBER(5), DATETIME DATE and
        /// VARCHAR(MAX) VARCHAR2(4000), so S_YEDEK1 reports DATA_LENGTH 4000 and longer values are
        /// rejected on insert.
        /// </summary>
        public static readonly string CreateEImzaRegOra = @"
                                                            CREATE TABLE DORLEVEL.TBLEIMZAREG
                                                            (
                                                                  CONSTRAINT TBLEIMZAREG_UKEY UNIQUE (COMPUTERNAME,SIRKET,ISLETME_KODU),
                                                                  COMPUTERNAME VARCHAR2(50) NOT NULL,
                                                                  SIRKET VARCHAR2(30) NOT NULL,
                                                                  ISLETME_KODU NUMBER(5) NOT NULL ,
                                                                  TEST NUMBER(1) NOT NULL ,
                                                                  SEAL_USAGE NUMBER(1) NOT NULL ,
                                                                  SEAL_LIBRARY VARCHAR2(255) ,
                                                                  SEAL_PASSWORD VARCHAR2(255) ,
                                                                  SLOTID NUMBER NULL ,
                                                                  CERTIFICATE_HANDLE NUMBER NULL ,
                                                                  PUBLICKEY_HANDLE NUMBER NULL ,
                                                                  PRIVATEKEY_HANDLE NUMBER NULL ,
                                                                  INTEGRATOR_USER VARCHAR2(50) ,
                                                                  INTEGRATOR_PASSWORD VARCHAR2(255) ,
                                                                  INTEGRATOR_VERSION VARCHAR2(50) ,
                                                                  INTEGRATOR_BRANCH NUMBER(5) NULL ,
                                                                  INTEGRATOR_OLDDATA VARCHAR2(30),
                                                                  C_YEDEK1 CHAR(1) ,
                                                                  C_YEDEK2 CHAR(1) ,
                                                                  D_YEDEK1 DATE NULL ,
                                                                  D_YEDEK2 DATE NULL ,
                                                                  F_YEDEK1 NUMBER(28, 8) NULL ,
                                                                  F_YEDEK2 NUMBER(28, 8) NULL ,
                                                                  I_YEDEK1 NUMBER NULL ,
                                                                  I_YEDEK2 NUMBER NULL ,
                                                                  S_YEDEK1 VARCHAR2(4000) ,
                                                                  S_YEDEK2 VARCHAR2(50)
                                                                ) ";

        /// <summary>
        /// Returns the type name of the existing CERTIFICATE_HANDLE column, for example int for a
        /// table made by CreateEImzaRegSql, so a caller can tell which definition the table was
        /// created with.
        /// </summary>
        public static readonly string CheckTblEImzaRegSql = @"SELECT TY.name CTYPE FROM
	          DORLEVEL.SYS.tables T INNER JOIN DORLEVEL.SYS.columns C ON T.object_id=C.object_id
	          INNER JOIN DORLEVEL.sys.types TY ON TY.system_type_id=C.system_type_id
	          WHERE T.name='TBLEIMZAREG' AND C.name='CERTIFICATE_HANDLE'";

        /// <summary>
        /// Returns S_YEDEK1's max_length in bytes: -1 for VARCHAR(MAX) as created by
        /// CreateEImzaRegSql, while a positive value such as 50 marks a narrower column.
        /// </summary>
        public static readonly string CheckTblEImzaSubeliSql = @"SELECT C.max_length CLENGTH FROM
	          DORLEVEL.SYS.tables T INNER JOIN DORLEVEL.SYS.columns C ON T.object_id=C.object_id
	          INNER JOIN DORLEVEL.sys.types TY ON TY.system_type_id=C.system_type_id
	          WHERE T.name='TBLEIMZAREG' AND C.name='S_YEDEK1'";

        /// <summary>
        /// Joins type name and precision into one string: a NUMBER column without precision gives
        /// 'NUMBER', because Oracle treats a NULL operand of || as empty, while NUMBER(5) gives
        /// 'NUMBER5'. The owner is fixed to DORLEVEL.
        /// </summary>
        public static readonly string CheckTblEImzaRegOra = "SELECT DATA_TYPE || TO_CHAR(DATA_PRECISION) CTYPE from ALL_TAB_COLUMNS WHERE table_name='TBLEIMZAREG' AND COLUMN_NAME='CERTIFICATE_HANDLE' AND OWNER='DORLEVEL'";

        /// <summary>
        /// Returns DATA_LENGTH, 4000 for the column as CreateEImzaRegOra defines it.
        /// </summary>
        public static readonly string CheckTblEImzaSubeliOra = "SELECT DATA_LENGTH CLENGTH from ALL_TAB_COLUMNS WHERE table_name='TBLEIMZAREG' AND COLUMN_NAME='S_YEDEK1' AND OWNER='DORLEVEL'";

        /// <summary>
        /// Newest company year first, so the first row is the latest year.
        /// </summary>
        public static readonly string GetSirketler30 = "SELECT SIRKET,SIRKETYILI FROM {0}SIRKETLER30 ORDER BY SIRKETYILI DESC";

        /// <summary>
        /// Only active business codes (AKTIF='E') of zero and above, in ascending order.
        /// </summary>
        public static readonly string GetTblIsletmeler = "SELECT ISLETME_KODU,ADI FROM {0}TBLISLETMELER WHERE ISLETME_KODU>=0 AND AKTIF='E' ORDER BY ISLETME_KODU";

        /// <summary>
        /// Invoice-level tax subtotal rows linked through EFATMASINC; the table can be absent on
        /// older schemas, which CheckTblEFatMasTax or its Oracle form reports as a count of 0.
        /// </summary>
        public static readonly string InsertEFatMasTax = @"INSERT INTO {0}TBLEFATMASTAX 
                                                        (EFATMASINC,TAXABLEAMOUNT,TAXAMOUNT,CALCULATIONSEQUENCENUMERIC,TRANSACTIONCURRENCYTAXAMOUNT,TAXPERCENT,BASEUNITMEASURE,
                                                         PERUNITAMOUNT,TAXEXEMPTIONREASON,TAXEXEMPTIONREASONCODE,NAME,TAXTYPECODE)
                                                        VALUES
                                                        (@EFATMASINC,@TAXABLEAMOUNT,@TAXAMOUNT,@CALCULATIONSEQUENCENUMERIC,@TRANSACTIONCURRENCYTAXAMOUNT,@TAXPERCENT,@BASEUNITMEASURE,
                                                         @PERUNITAMOUNT,@TAXEXEMPTIONREASON,@TAXEXEMPTIONREASONCODE,@NAME,@TAXTYPECODE)";

        /// <summary>
        /// Line-level tax rows; INVOICELINEID picks the line within the master given by EFATMASINC.
        /// </summary>
        public static readonly string InsertEFatKalemTax = @"INSERT INTO {0}TBLEFATKALEMTAX 
                                                        (EFATMASINC,INVOICELINEID,TAXABLEAMOUNT,TAXAMOUNT,CALCULATIONSEQUENCENUMERIC,TRANSACTIONCURRENCYTAXAMOUNT,TAXPERCENT,BASEUNITMEASURE,
                                                         PERUNITAMOUNT,TAXEXEMPTIONREASON,TAXEXEMPTIONREASONCODE,NAME,TAXTYPECODE)
                                                        VALUES
                                                        (@EFATMASINC,@INVOICELINEID,@TAXABLEAMOUNT,@TAXAMOUNT,@CALCULATIONSEQUENCENUMERIC,@TRANSACTIONCURRENCYTAXAMOUNT,@TAXPERCENT,@BASEUNITMEASURE,
                                                         @PERUNITAMOUNT,@TAXEXEMPTIONREASON,@TAXEXEMPTIONREASONCODE,@NAME,@TAXTYPECODE)";

        /// <summary>
        /// sys.tables covers only the current database and matches the name in any schema, giving 0
        /// when the table is absent. The Oracle form counts ALL_TABLES visible to the session
        /// across owners, so it can exceed 1.
        /// </summary>
        public static readonly string CheckTblEFatMasTax = "SELECT COUNT(*) FROM SYS.TABLES WHERE NAME ='TBLEFATMASTAX'";

        public static readonly string CheckTblEFatMasTaxOra = "SELECT COUNT(*) FROM ALL_TABLES WHERE TABLE_NAME='TBLEFATMASTAX'";

        public static readonly string CheckTblEFatKalemTax = "SELECT COUNT(*) FROM SYS.TABLES WHERE NAME ='TBLEFATKALEMTAX'";

        public static readonly string CheckTblEFatKalemTaxOra = "SELECT COUNT(*) FROM ALL_TABLES WHERE TABLE_NAME='TBLEFATKALEMTAX'";

        /// <summary>
        /// Fetches one invoice by its database-generated key.
        /// </summary>
        public static readonly string GetInvoice = "SELECT * FROM {0}TBLEFATURA WHERE INCKEYNO=@INCKEYNO";

        /// <summary>
        /// ROWNUM=1 limits the result to at most one row; with no ORDER BY, which of several rows
        /// with the same CURRENCYCODE wins is not fixed.
        /// </summary>
        public static readonly string GetDorlevelCurrencyCodeOra = "SELECT NETSISCURRENCYCODE FROM DORLEVEL.TBLEFATDOV WHERE CURRENCYCODE=@CURRENCYCODE AND ROWNUM=1";

        /// <summary>
        /// A nonzero count means the IHRACAT group holds the BRIMETRA key; the SQL Server text
        /// below is identical.
        /// </summary>
        public static readonly string GetSKTSIhracatOra = "SELECT COUNT(*) FROM {0} PRGOZELPRM WHERE GRUPKOD='IHRACAT' AND ANAHTAR='BRIMETRA'";

        public static readonly string GetSKTSIhracatSql = "SELECT COUNT(*) FROM {0} PRGOZELPRM WHERE GRUPKOD='IHRACAT' AND ANAHTAR='BRIMETRA'";

        /// <summary>
        /// TOP 1 plays the role ROWNUM=1 plays in the Oracle form, with the same unfixed choice
        /// among several matches.
        /// </summary>
        public static readonly string GetDorlevelCurrencyCodeSql = "SELECT TOP 1 NETSISCURRENCYCODE FROM DORLEVEL..TBLEFATDOV WHERE CURRENCYCODE=@CURRENCYCODE";

        /// <summary>
        /// OBJECT_ID returns NULL for an unknown name, which matches no row, so the count is 0. The
        /// type list covers scalar, inline table-valued, table-valued and CLR scalar and table
        /// functions. CreateEFENGFunction fails when the function exists, so this check comes
        /// first.
        /// </summary>
        public static readonly string CheckFunctionExistsSql = "SELECT COUNT(*) FROM sys.objects WHERE  object_id = OBJECT_ID(@FUNCTIONNAME) AND type IN ( N'FN', N'IF', N'TF', N'FS', N'FT' )";

        /// <summary>
        /// Defines dbo.EFENG, which passes its input through a chain of REPLACE calls, each fed the
        /// previous result, swapping each listed Turkish letter for the character CHAR returns for
        /// its code. LATIN1_GENERAL_BIN makes every match binary, so case and dotted or dotless
        /// forms are separate: N'I' and N'ı' are handled by different steps. CHAR yields a
        /// single-byte character, so what lands in the NVARCHAR result follows the database code
        /// page. A NULL input comes out as NULL.
        /// </summary>
        public static readonly string CreateEFENGFunction = @"CREATE FUNCTION [dbo].[EFENG] ( @A NVARCHAR(MAX) )
                                                                RETURNS NVARCHAR(MAX)
                                                                AS
                                                                    BEGIN
                                                                        DECLARE @TMP NVARCHAR(MAX) 
                                                                        SET @TMP = REPLACE(@A COLLATE LATIN1_GENERAL_BIN, N'Ğ', CHAR(208))
                                                                        SET @TMP = REPLACE(@TMP COLLATE LATIN1_GENERAL_BIN, N'Ü', CHAR(220))
                                                                        SET @TMP = REPLACE(@TMP COLLATE LATIN1_GENERAL_BIN, N'Ş', CHAR(222))
                                                                        SET @TMP = REPLACE(@TMP COLLATE LATIN1_GENERAL_BIN, N'İ', CHAR(221))
                                                                        SET @TMP = REPLACE(@TMP COLLATE LATIN1_GENERAL_BIN, N'Ö', CHAR(214))
                                                                        SET @TMP = REPLACE(@TMP COLLATE LATIN1_GENERAL_BIN, N'Ç', CHAR(199))
                                                                        SET @TMP = REPLACE(@TMP COLLATE LATIN1_GENERAL_BIN, N'I', CHAR(73))
                                                                        SET @TMP = REPLACE(@TMP COLLATE LATIN1_GENERAL_BIN, N'ğ', CHAR(240))
                                                                        SET @TMP = REPLACE(@TMP COLLATE LATIN1_GENERAL_BIN, N'ü', CHAR(252))
                                                                        SET @TMP = REPLACE(@TMP COLLATE LATIN1_GENERAL_BIN, N'ş', CHAR(254))
                                                                        SET @TMP = REPLACE(@TMP COLLATE LATIN1_GENERAL_BIN, N'i', CHAR(105))
                                                                        SET @TMP = REPLACE(@TMP COLLATE LATIN1_GENERAL_BIN, N'ö', CHAR(246))
                                                                        SET @TMP = REPLACE(@TMP COLLATE LATIN1_GENERAL_BIN, N'ç', CHAR(231))
                                                                        SET @TMP = REPLACE(@TMP COLLATE LATIN1_GENERAL_BIN, N'ı', CHAR(253))
                                                                        RETURN @TMP
                                                                    END";

        /// <summary>
        /// Returns only columns whose CHARACTER_MAXIMUM_LENGTH is set, that is character and binary
        /// ones, with -1 for MAX types. Matching on TABLE_NAME alone brings back columns from every
        /// schema holding a table of that name.
        /// </summary>
        public static readonly string GetColumnDefinition = "SELECT COLUMN_NAME, DATA_TYPE,CHARACTER_MAXIMUM_LENGTH FROM INFORMATION_SCHEMA.COLUMNS WHERE TABLE_NAME=@TABLENAME AND CHARACTER_MAXIMUM_LENGTH IS NOT NULL";

        /// <summary>
        /// Returns every alias row of the identifier, not a single match.
        /// </summary>
        public static readonly string GetEIrsCari = "SELECT * FROM {0}TBLEIRSCARI WHERE IDENTIFIER=@IDENTIFIER";

        public static readonly string GetEfatCari = "SELECT * FROM {0}TBLEFATCARI WHERE IDENTIFIER=@IDENTIFIER";

        /// <summary>
        /// Several identifiers can share an alias, and each of their rows is returned.
        /// </summary>
        public static readonly string GetEfatCariByAlias = "SELECT * FROM {0}TBLEFATCARI WHERE ALIAS=@ALIAS";

        public static readonly string GetEfatCariByAliasAndIdentifier = "SELECT * FROM {0}TBLEFATCARI WHERE ALIAS=@ALIAS AND IDENTIFIER=@IDENTIFIER";

        /// <summary>
        /// Keyed on the IDENTIFIER and ALIAS pair, so other aliases of the same identifier keep
        /// their AKTIF value; zero rows change when the pair is unknown.
        /// </summary>
        public static readonly string UpdateEfatCariAktif = "UPDATE {0}TBLEFATCARI SET AKTIF=@AKTIF WHERE IDENTIFIER=@IDENTIFIER AND ALIAS=@ALIAS";

        public static readonly string UpdateEirsCariAktif = "UPDATE {0}TBLEIRSCARI SET AKTIF=@AKTIF WHERE IDENTIFIER=@IDENTIFIER AND ALIAS=@ALIAS";

        /// <summary>
        /// Filters the response table by its own YEDEK3, which is distinct from the envelope YEDEK3
        /// that UpdateEnvelopeResponseState writes.
        /// </summary>
        public static readonly string GetEFatYanitByYedek3 = "SELECT * FROM {0}TBLEFATYANIT WHERE YEDEK3=@YEDEK3";

        /// <summary>
        /// Ascending key order puts the earliest inserted response first; GetEFatYanitByRefZarfId
        /// sorts the other way.
        /// </summary>
        public static readonly string GetEFatYanitByYanitId = "SELECT * FROM {0}TBLEFATYANIT WHERE YANITID=@YANITID ORDER BY INCKEYNO";

        /// <summary>
        /// OBJECT_ID resolves the unqualified name in the current database and default schema. A
        /// count of 0 means the column is missing, and AlterZarfForXmlBytes must run before any
        /// statement that names XMLBYTES, such as InsertEFatZarf or MigrateZarf.
        /// </summary>
        public static readonly string CheckXmlBytesColumn = "SELECT COUNT(*) FROM sys.columns WHERE name = 'XMLBYTES' AND object_id = OBJECT_ID('TBLEFATZARF')";

        /// <summary>
        /// Here {0} fills a quoted literal, the owner name, not a table prefix; the data dictionary
        /// stores unquoted names in upper case and the comparison is exact, so the owner must be
        /// passed in upper case.
        /// </summary>
        public static readonly string CheckXmlBytesColumnOra = "SELECT COUNT(*) from ALL_TAB_COLUMNS WHERE table_name='TBLEFATZARF' AND COLUMN_NAME='XMLBYTES' and OWNER='{0}'";

        /// <summary>
        /// Adding a column that already exists raises an error, so this runs only after
        /// CheckXmlBytesColumn returns 0.
        /// </summary>
        public static readonly string AlterZarfForXmlBytes = "ALTER TABLE {0}TBLEFATZARF ADD XMLBYTES VARBINARY(MAX)";

        /// <summary>
        /// Oracle form; the column becomes a BLOB, and CheckXmlBytesColumnOra guards it the same
        /// way.
        /// </summary>
        public static readonly string AlterZarfForXmlBytesOra = "ALTER TABLE {0}TBLEFATZARF ADD XMLBYTES BLOB";

        public static readonly string GetToBeMigratedEnvelopes = "SELECT INCKEYNO,ZARFID,ZARFTIP,TIP FROM {0}TBLEFATZARF WHERE XMLBYTES IS NULL AND SUBE_KODU=@SUBEKODU AND TARIH BETWEEN @STARTDATE AND @ENDDATE ORDER BY INCKEYNO";

        /// <summary>
        /// Moves the content into XMLBYTES and blanks XMLVERI to a single space. It is keyed by
        /// ZARFID, so every envelope row sharing that id gets the same bytes.
        /// </summary>
        public static readonly string MigrateZarf = "UPDATE {0}TBLEFATZARF SET XMLBYTES=@XMLBYTES,XMLVERI=' ' WHERE ZARFID=@ZARFID";

        public static readonly string GetEArsiv = "SELECT * FROM {0}TBLEARSIV WHERE INCKEYNO=@INCKEYNO";

        /// <summary>
        /// Removes the one e-archive row with the given key; zero rows when it is already gone.
        /// </summary>
        public static readonly string DeleteEArsiv = "DELETE FROM {0}TBLEARSIV WHERE INCKEYNO=@INCKEYNO";

        public static readonly string DeleteEMust = "DELETE FROM {0}TBLEMUSTAHSIL WHERE INCKEYNO=@INCKEYNO";

        public static readonly string GetEMustahsil = "SELECT * FROM {0}TBLEMUSTAHSIL WHERE INCKEYNO=@INCKEYNO";

        /// <summary>
        /// EARSIVID and the response columns are inserted here and later overwritten by
        /// UpdateEArsivId and UpdateResponseStatus. EARSIVTIP appears only in this insert, not in
        /// InsertEMustahsil.
        /// </summary>
        public static readonly string InsertEArsiv = @"INSERT INTO {0}TBLEARSIV
                            (SUBE_KODU,GIB_FATIRS_NO,FTIRSIP,TIP,FATIRS_NO,CARI_KODU,TARIH,GUNCELLEMETARIHI,XMLBYTES,DURUM,
                            KAYITYAPANKUL,KAYITTARIHI,DUZELTMEYAPANKUL,DUZELTMETARIHI,YEDEK1,YEDEK2,YEDEK3,YEDEK4,YEDEK5,YEDEK6
                           ,YEDEK7,YEDEK8,YEDEK9,YEDEK10,UUID,RESPONSECODE,RESPONSEDESC,EARSIVID,YEDEK11,YEDEK12,EARSIVTIP)
                            VALUES
                            (@SUBE_KODU,@GIB_FATIRS_NO,@FTIRSIP,@TIP,@FATIRS_NO,@CARI_KODU,@TARIH,@GUNCELLEMETARIHI,@XMLBYTES,@DURUM,
                            @KAYITYAPANKUL,@KAYITTARIHI,@DUZELTMEYAPANKUL,@DUZELTMETARIHI,@YEDEK1,@YEDEK2,@YEDEK3,@YEDEK4,@YEDEK5,@YEDEK6
                           ,@YEDEK7,@YEDEK8,@YEDEK9,@YEDEK10,@UUID,@RESPONSECODE,@RESPONSEDESC,@EARSIVID,@YEDEK11,@YEDEK12,@EARSIVTIP)";

        /// <summary>
        /// Same column set as InsertEArsiv minus EARSIVTIP, written to the producer-receipt table.
        /// </summary>
        public static readonly string InsertEMustahsil = @"INSERT INTO {0}TBLEMUSTAHSIL
                            (SUBE_KODU,GIB_FATIRS_NO,FTIRSIP,TIP,FATIRS_NO,CARI_KODU,TARIH,GUNCELLEMETARIHI,XMLBYTES,DURUM,
                            KAYITYAPANKUL,KAYITTARIHI,DUZELTMEYAPANKUL,DUZELTMETARIHI,YEDEK1,YEDEK2,YEDEK3,YEDEK4,YEDEK5,YEDEK6
                           ,YEDEK7,YEDEK8,YEDEK9,YEDEK10,UUID,RESPONSECODE,RESPONSEDESC,EARSIVID,YEDEK11,YEDEK12)
                            VALUES
                            (@SUBE_KODU,@GIB_FATIRS_NO,@FTIRSIP,@TIP,@FATIRS_NO,@CARI_KODU,@TARIH,@GUNCELLEMETARIHI,@XMLBYTES,@DURUM,
                            @KAYITYAPANKUL,@KAYITTARIHI,@DUZELTMEYAPANKUL,@DUZELTMETARIHI,@YEDEK1,@YEDEK2,@YEDEK3,@YEDEK4,@YEDEK5,@YEDEK6
                           ,@YEDEK7,@YEDEK8,@YEDEK9,@YEDEK10,@UUID,@RESPONSECODE,@RESPONSEDESC,@EARSIVID,@YEDEK11,@YEDEK12)";

        /// <summary>
        /// Stores the external id and resets RESPONSECODE to 0 in one statement, so a row receiving
        /// a new id does not keep an earlier response code.
        /// </summary>
        public static readonly string UpdateEArsivId = "UPDATE {0}TBLEARSIV SET EARSIVID=@EARSIVID, RESPONSECODE=0 WHERE INCKEYNO=@INCKEYNO";

        public static readonly string UpdateEMustId = "UPDATE {0}TBLEMUSTAHSIL SET EARSIVID=@EARSIVID, RESPONSECODE=0 WHERE INCKEYNO=@INCKEYNO";

        /// <summary>
        /// Overwrites code and description together for the one row with the given key.
        /// </summary>
        public static readonly string UpdateResponseStatus = "UPDATE {0}TBLEARSIV SET RESPONSECODE=@RESPONSECODE,RESPONSEDESC=@RESPONSEDESC WHERE INCKEYNO=@INCKEYNO";

        public static readonly string UpdateEMustResponseStatus = "UPDATE {0}TBLEMUSTAHSIL SET RESPONSECODE=@RESPONSECODE,RESPONSEDESC=@RESPONSEDESC WHERE INCKEYNO=@INCKEYNO";

        /// <summary>
        /// Joins invoice to envelope on ZARFID alone and filters on the envelope's TIP; an invoice
        /// UUID found under several envelopes of that TIP yields one row per envelope.
        /// </summary>
        public static readonly string GetEnvelopeInsertDateByUuid = @"SELECT ZARF.KAYITTARIHI,ZARF.GUNCELLEMETARIHI,ZARF.INCKEYNO FROM {0}TBLEFATURA FAT INNER JOIN {0}TBLEFATZARF ZARF
                                                                    ON ZARF.ZARFID=FAT.ZARFID
                                                                    WHERE FAT.UUID=@UUID
                                                                    AND ZARF.TIP=@TIP";

        public static readonly string GetToBeQueriedEnvelopes = @"SELECT ZARFID,INCKEYNO FROM {0}TBLEFATZARF
                                                                    WHERE TIP=1 AND ZARFTIP=1 AND GUNCELLEMETARIHI IS NULL
                                                                    AND DURUM NOT IN (1300,1220,1230,1141) AND KAYITTARIHI>=@QDATE";

        /// <summary>
        /// Reaches the line through its master: EIRSMASINC equals the master's INCKEYNO, and the
        /// master is chosen by UUID.
        /// </summary>
        public static readonly string GetGcmikFromEIrsKalem = @"SELECT EIRSKALEM.STRA_GCMIK,EIRSKALEM.OLCUBR,EIRSKALEM.STOK_ADI FROM {0}TBLEIRSKALEM EIRSKALEM 
            INNER JOIN {0}TBLEIRSMAS EIRSMAS ON EIRSMAS.INCKEYNO = EIRSKALEM.EIRSMASINC
            WHERE EIRSMAS.UUID=@UUID
            AND EIRSKALEM.SIRA=@SIRA";

        /// <summary>
        /// The GUNCELLEMETARIHI IS NULL guard lets the update apply once: a second call for the
        /// same INCKEYNO affects zero rows and the first status stays. The affected-row count tells
        /// the two cases apart.
        /// </summary>
        public static readonly string UpdateZarfForInternalService = "UPDATE {0}TBLEFATZARF SET DURUM=@DURUM,ACIKLAMA=@ACIKLAMA,GUNCELLEMETARIHI=@GUNCELLEMETARIHI WHERE INCKEYNO=@INCKEYNO AND GUNCELLEMETARIHI IS NULL";

        /// <summary>
        /// Descending key order puts the most recently inserted response for the envelope first.
        /// </summary>
        public static readonly string GetEFatYanitByRefZarfId = "SELECT * FROM {0}TBLEFATYANIT WHERE REFZARFID=@REFZARFID ORDER BY INCKEYNO DESC";

        public static readonly string GetEnvelopesNotHaveSystemResponse = @"SELECT ZARF.INCKEYNO FROM {0}TBLEFATZARF ZARF 
            LEFT OUTER JOIN {0}TBLEFATYANIT YANIT ON ZARF.ZARFID=YANIT.REFZARFID
            WHERE ZARF.TIP=2 AND ZARF.ZARFTIP<>3 AND ZARF.DURUM<>1300 AND YANIT.REFZARFID IS NULL AND ZARF.KAYITTARIHI<=@DATE ORDER BY ZARF.TARIH DESC";

        /// <summary>
        /// Returns the stored file name and content for one record number; no row when the number
        /// is unknown.
        /// </summary>
        public static readonly string GetDocument = "SELECT DOSYAADI,BILGI FROM {0}TBLEVRAK WHERE KAYITNO=@KAYITNO";

        /// <summary>
        /// Stores the signed bytes and sets DURUM to 2 in one statement, so after it commits the
        /// two cannot disagree.
        /// </summary>
        public static readonly string UpdateEArchiveSignedXml = "UPDATE {0}TBLEARSIV SET XMLBYTES=@XMLBYTES,DURUM=2 WHERE INCKEYNO=@INCKEYNO";

        /// <summary>
        /// Same pairing of signed bytes and DURUM 2 for the producer-receipt table.
        /// </summary>
        public static readonly string UpdateEMustahsilSignedXml = "UPDATE {0}TBLEMUSTAHSIL SET XMLBYTES=@XMLBYTES,DURUM=2 WHERE INCKEYNO=@INCKEYNO";

        /// <summary>
        /// A count of 0 means the response-line table is absent and InsertEFatYanitKalem would
        /// fail.
        /// </summary>
        public static readonly string CheckTblEFatYanitKalem = "SELECT COUNT(*) FROM SYS.TABLES WHERE NAME ='TBLEFATYANITKALEM'";

        public static readonly string CheckTblEFatYanitKalemOra = "SELECT COUNT(*) FROM ALL_TABLES WHERE TABLE_NAME='TBLEFATYANITKALEM'";

        /// <summary>
        /// One line of an invoice response, linked to the response row through EFATYANITINC.
        /// </summary>
        public static readonly string InsertEFatYanitKalem = @"INSERT INTO {0}TBLEFATYANITKALEM
                            (EFATYANITINC,LINE_ID,LINE_EX_AMOUNT,LINE_DESCRIPTION,LINE_RESPONSE)
                            VALUES
                            (@EFATYANITINC,@LINE_ID,@LINE_EX_AMOUNT,@LINE_DESCRIPTION,@LINE_RESPONSE)";

        /// <summary>
        /// One line of a delivery-note response; REFYANITID links it to its response, and the
        /// quantity and unit columns come in pairs per outcome.
        /// </summary>
        public static readonly string InsertEIrsYanitKalem = @"INSERT INTO {0}TBLEIRSYANITKALEM
                            (REFYANITID,KALEM_SIRANO,STOK_KODU,STOK_ISIM,IRSALIYE_MIKTAR,IRSALIYE_OLCUBR,RET_MIKTAR,RET_OLCUBR,EKSIK_MIKTAR,EKSIK_OLCUBR,
                            FAZLA_MIKTAR,FAZLA_OLCUBR,TESLIM_MIKTAR,TESLIM_OLCUBR,KALEM_ACIKLAMA,DURUM,KAYITYAPANKUL,KAYITTARIHI,DUZELTMEYAPANKUL,DUZELTMETARIHI,
                            YEDEK1,YEDEK2,YEDEK3,YEDEK4,YEDEK5,YEDEK6,YEDEK7,YEDEK8,YEDEK9,YEDEK10)
                            VALUES
                            (@REFYANITID,@KALEM_SIRANO,@STOK_KODU,@STOK_ISIM,@IRSALIYE_MIKTAR,@IRSALIYE_OLCUBR,@RET_MIKTAR,@RET_OLCUBR,@EKSIK_MIKTAR,@EKSIK_OLCUBR,
                            @FAZLA_MIKTAR,@FAZLA_OLCUBR,@TESLIM_MIKTAR,@TESLIM_OLCUBR,@KALEM_ACIKLAMA,@DURUM,@KAYITYAPANKUL,@KAYITTARIHI,@DUZELTMEYAPANKUL,@DUZELTMETARIHI,
                            @YEDEK1,@YEDEK2,@YEDEK3,@YEDEK4,@YEDEK5,@YEDEK6,@YEDEK7,@YEDEK8,@YEDEK9,@YEDEK10)";

        /// <summary>
        /// A count of 0 means InsertKalemDelivery has no table to write to; the Oracle form below
        /// checks ALL_TABLES the same way.
        /// </summary>
        public static readonly string CheckTblEfatKalemDelivery = "SELECT COUNT(*) FROM SYS.TABLES WHERE NAME ='TBLEFATKALEMDELIVERY'";

        public static readonly string CheckTblEfatKalemDeliveryOra = "SELECT COUNT(*) FROM ALL_TABLES WHERE TABLE_NAME='TBLEFATKALEMDELIVERY'";

        /// <summary>
        /// Guards InserEfatKalemNote in the same way for the line-note table.
        /// </summary>
        public static readonly string CheckTblEfatKalemNotes = "SELECT COUNT(*) FROM SYS.TABLES WHERE NAME ='TBLEFATKALEMNOTES'";

        public static readonly string CheckTblEfatKalemNotesOra = "SELECT COUNT(*) FROM ALL_TABLES WHERE TABLE_NAME='TBLEFATKALEMNOTES'";

        /// <summary>
        /// Adds the column InsertEFatMas names; adding it twice raises an error, so the caller
        /// checks first.
        /// </summary>
        public static readonly string AlterEFatMasForPaymentMeans = "ALTER TABLE {0}TBLEFATMAS ADD PAYMENTMEANSCODE VARCHAR(5) NULL";

        public static readonly string AlterEFatMasForPaymentMeansOra = "ALTER TABLE {0}TBLEFATMAS ADD PAYMENTMEANSCODE VARCHAR2(5) NULL";

        /// <summary>
        /// Per-line handling data, keyed by master EFATMASINC and INVOICELINEID.
        /// </summary>
        public static readonly string InsertKalemDelivery = @"INSERT INTO {0}TBLEFATKALEMDELIVERY 
                            (EFATMASINC,INVOICELINEID,DLVSHPTRAHNDACTID ,DLVSHPTRAHNDACTQUANTITY ,DLVSHPTRAHNDACTPCKTYPCODE) 
                            VALUES
                            (@EFATMASINC,@INVOICELINEID,@DLVSHPTRAHNDACTID ,@DLVSHPTRAHNDACTQUANTITY ,@DLVSHPTRAHNDACTPCKTYPCODE) ";

        /// <summary>
        /// Line-level note; INVOICELINEID picks the line within the master given by EFATMASINC.
        /// </summary>
        public static readonly string InserEfatKalemNote = "INSERT INTO {0}TBLEFATKALEMNOTES(EFATMASINC,INVOICELINEID,TAG,CAPTION,DESCRIPTION,NOTE) VALUES (@EFATMASINC,@INVOICELINEID,@TAG,@CAPTION,@DESCRIPTION,@NOTE)";

        /// <summary>
        /// No {0} prefix, so TBLEARSIVPRM resolves in the connection's current database and default
        /// schema; the PATH column of the branch is returned.
        /// </summary>
        public static readonly string GetEArsivProfileId = "SELECT PATH FROM TBLEARSIVPRM WHERE SUBE_KODU=@SUBE_KODU";

        /// <summary>
        /// Links every response row with the given YANITID to an envelope, which also removes that
        /// envelope from GetEnvelopesNotHaveSystemResponse.
        /// </summary>
        public static readonly string UpdateYanitRefZarfId = "UPDATE {0}TBLEFATYANIT SET REFZARFID=@REFZARFID WHERE YANITID=@YANITID";

        public static readonly string GetMuhBasAy = "SELECT BASAY FROM {0}TBLMUHAPRM WHERE ISLETME_KODU=@ISLETME_KODU";

        /// <summary>
        /// MIN over an empty table still returns one row with a NULL MINBASTAR, so the caller must
        /// handle NULL rather than a missing row.
        /// </summary>
        public static readonly string GetDevirsizYil = "SELECT MIN(BASTAR) MINBASTAR FROM {0}TBLDEVIRSIZLOG";

        /// <summary>
        /// Rows are tagged with USERID, so DeleteTmpEntegEFat clears only one user's rows and
        /// sessions of different users do not remove each other's entries.
        /// </summary>
        public static readonly string InsertTmpEntegEFat = @"INSERT INTO {0}TBLENTEGEFAT
                            (ZARFID,UUID,USERID) 
                            VALUES
                            (@ZARFID,@UUID,@USERID)";

        public static readonly string DeleteTmpEntegEFat = "DELETE FROM {0}TBLENTEGEFAT WHERE USERID=@USERID";

        /// <summary>
        /// Keyed by ZARFID, so every envelope row sharing that id gets the same status and
        /// description.
        /// </summary>
        public static readonly string UpdateZarfDurum = "UPDATE {0}TBLEFATZARF SET DURUM=@DURUM, ACIKLAMA=@ACIKLAMA  WHERE ZARFID=@ZARFID";

        /// <summary>
        /// Sets the update date only while it is still NULL, so the first recorded time is kept and
        /// later calls change zero rows.
        /// </summary>
        public static readonly string UpdateZarfGuncellemeTarihi = "UPDATE {0}TBLEFATZARF SET GUNCELLEMETARIHI=@GUNCELLEMETARIHI WHERE ZARFID=@ZARFID AND GUNCELLEMETARIHI IS NULL";

        /// <summary>
        /// Returns the key of the matching e-archive row; an empty result means no row holds that
        /// UUID and FTIRSIP.
        /// </summary>
        public static readonly string CheckEArchive = "SELECT INCKEYNO FROM {0}TBLEARSIV WHERE UUID=@UUID AND FTIRSIP=@FTIRSIP";

        public static readonly string UpdateEArchiveGIBFatirsNo = "UPDATE {0}TBLEARSIV SET GIB_FATIRS_NO=@GIB_FATIRS_NO WHERE INCKEYNO=@INCKEYNO";

        /// <summary>
        /// Every document row with that number and type is updated, not just one.
        /// </summary>
        public static readonly string UpdateFatuirsGIBFatirsNo = "UPDATE {0}TBLFATUIRS SET GIB_FATIRS_NO=@GIB_FATIRS_NO WHERE FATIRS_NO=@FATIRS_NO AND FTIRSIP=@FTIRSIP";

        public static readonly string UpdateMuhFisEkGIBFatirsNoMSSql = "UPDATE {0}TBLMUHFISEK SET BELGE_NO=@GIB_FATIRS_NO FROM {0}TBLMUHFISEK E inner join {0}TBLMUHFIS F on (F.AY_KODU=E.MUHAY_KODU and F.YIL_KODU=E.MUHYIL_KODU and F.FISNO=E.MUHFISNO AND F.SIRA=E.MUHSIRA) where F.ENTEGREFKEY like @ENTEGREFKEY";

        /// <summary>
        /// Oracle has no UPDATE ... FROM, so the join is an updatable inline view, which Oracle
        /// accepts only when TBLMUHFISEK is key-preserved in that join. NVL(...,'1') turns NULL
        /// year codes on both sides into '1', so two NULLs match here, unlike the SQL Server form.
        /// </summary>
        public static readonly string UpdateMuhFisEkGIBFatirsNoOracle = "UPDATE (SELECT E.BELGE_NO FROM {0}TBLMUHFISEK E,{0}TBLMUHFIS F WHERE F.AY_KODU = E.MUHAY_KODU AND NVL(F.YIL_KODU,'1') = NVL(E.MUHYIL_KODU,'1') AND F.FISNO = E.MUHFISNO AND F.SIRA = E.MUHSIRA AND F.ENTEGREFKEY LIKE @ENTEGREFKEY) SET BELGE_NO=@GIB_FATIRS_NO";

        /// <summary>
        /// Changes the stored integrator password on every row of that user across computers and
        /// companies, except rows whose COMPUTERNAME is 'NETSERVICESETTINGS', which keep their
        /// value.
        /// </summary>
        public static readonly string UpdateAllEImzaRegPasswords = "UPDATE {0}TBLEIMZAREG SET INTEGRATOR_PASSWORD=@NEWPASSWORD WHERE INTEGRATOR_USER=@INTEGRATORUSER AND COMPUTERNAME <> 'NETSERVICESETTINGS'";
        public static readonly string GetAllEImzaRegSYEDEK1 = "SELECT * FROM {0}TBLEIMZAREG WHERE S_YEDEK1 LIKE @INTEGRATORUSER";
    }
}
