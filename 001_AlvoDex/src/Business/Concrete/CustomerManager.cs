/*
 * Looks up customers in one of two database layouts and returns them as JSON. Each public method
 * calls Logic.GetAppName() and builds SQL text for either the DORLEVEL tables or the LG_<firm>_
 * tables, with filter values concatenated into that text. The text runs through the shared
 * ISqlOperationService, and the resulting DataTable is serialized with Newtonsoft.Json.
 * OpenCustomerForm lets the user pick one customer in an ERP lookup and reads its contact fields.
 * SelectGroupCodes fills lists of group and report codes. SelectSheetPaymentCustomers lists
 * customers by balance, invoice or overdue debt, shaping embedded values with
 * strConvertToDatabaseString and ToSqlNumber.
 */
using RestSharp;
using System;
using System.CodeDom;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using AlvoDex.Business.Abstract;
using AlvoDex.LogoApp.Models;
using AlvoDex.Model;
using AlvoDex.Model.ClientModels;
using AlvoDex.Model.Enums;
using AlvoDex.Model.Results;
using AlvoDex.Services;

namespace AlvoDex.Business.Concrete
{
    /// <summary>
    /// Builds and runs the customer queries for two database layouts. The DORLEVEL tables are used
    /// when Logic.GetAppName() returns exactly "DORLEVEL", and the LG_&lt;firm&gt;_ tables are used
    /// for any other value.
    /// </summary>
    public class CustomerManager : ICustomerService
    {
        /// <summary>
        /// Every query in this class goes through this one instance's ExecuteQuery, together with
        /// the Params field.
        /// </summary>
        ISqlOperationService sqlOperationService;
        /// <summary>
        /// OpenCustomerForm and SelectGroupCodes replace this with a new empty dictionary, and no
        /// entries are ever added to it, because all values are concatenated into the query text.
        /// SelectSheetPaymentCustomers passes the field as it stands without reassigning it.
        /// </summary>
        Dictionary<string, object> Params;
        /// <summary>
        /// Creates its own SqlOperationManager rather than receiving one, so every CustomerManager
        /// holds a separate query service.
        /// </summary>
        public CustomerManager()
        {
            sqlOperationService = new SqlOperationManager();
        }

        /// <summary>
        /// Returns a serialized CustomerModel. It is filled from the chosen customer's row, or left
        /// at its defaults when the user picks nothing, because then query stays empty and no
        /// database call is made.
        /// </summary>
        public string OpenCustomerForm()
        {
            AppHelper appHelper = new AppHelper();
            CustomerModel customerInfo = new CustomerModel();
            // Decides both the picker that is shown and the tables that are read; only the exact
            // text "DORLEVEL" selects the first branch.
            var appName = Logic.GetAppName();
            Params = new Dictionary<string, object>();
            string query = "";
            if(appName=="DORLEVEL")
            {
                // The lookup shows four columns of the CARIANA view. ReturnIndex and the FieldType
                // values are passed on unchanged to AppHelper.OpenLookUp.
                var dorlevelLookUp = new DorlevelNetLookUp();
                dorlevelLookUp.LookUpFields.Add(new DorlevelLookUpFields()
                {
                    FieldCaption = "Cari Kodu",
                    FieldName = "CARI_KOD",
                    FieldType = 1
                });
                dorlevelLookUp.LookUpFields.Add(new DorlevelLookUpFields()
                {
                    FieldCaption = "Cari Ismi",
                    FieldName = "CARI_ISIM",
                    FieldType = 1
                });
                dorlevelLookUp.LookUpFields.Add(new DorlevelLookUpFields()
                {
                    FieldCaption = "Cari Telefon",
                    FieldName = "CARI_TEL",
                    FieldType = 1
                });
                dorlevelLookUp.LookUpFields.Add(new DorlevelLookUpFields()
                {
                    FieldCaption = "Cari Email",
                    FieldName = "EMAIL",
                    FieldType = 1
                });
                dorlevelLookUp.LookUpCation = "Cari Rehber";
                dorlevelLookUp.ReturnIndex = 1;
                dorlevelLookUp.ViewName = "CARIANA";
                // OpenLookUp blocks until the picker returns a JSON string, which is read as
                // ErpHostedDorlevelResponse; only its result_Data is used.
                var lookupResponse = AppHelper.Instance().OpenLookUp(dorlevelLookUp);
                var result = Newtonsoft.Json.JsonConvert.DeserializeObject<ErpHostedDorlevelResponse>(lookupResponse);
                // An empty result_Data or the literal "0" counts as no selection, so query stays
                // empty and the default model is returned.
                if (!string.IsNullOrEmpty(result.result_Data) && result.result_Data != "0")
                {
                    // The picked code arrives URL-encoded and is decoded first. Its single quotes
                    // are then doubled before it goes between N'...' so the literal stays one
                    // string; for example O'Neil becomes N'O''Neil'.
                    var code = System.Net.WebUtility.UrlDecode(result.result_Data);
                    // NULLIF turns an empty VERGI_NUMARASI into NULL so ISNULL falls back to
                    // TCKIMLIKNO; with '' and '123' TAXNR becomes '123'. The aliases match those
                    // of the LG query, so one reader below serves both branches.
                    query = "select cas.CARI_KOD as CODE,ISNULL(NULLIF(cas.VERGI_NUMARASI,''),EK.TCKIMLIKNO) as TAXNR ,cas.CARI_TEL as TELNRS1,cas.EMAIL as EMAILADDR,dbo.TRK(cas.CARI_ISIM) as DEFINITION_ from TBLCASABIT cas left outer join TBLCASABITEK EK ON cas.CARI_KOD = EK.CARI_KOD  where  dbo.TRK(cas.CARI_KOD) =N'" + (code ?? "").Replace("'", "''") + "'";
                }
            }
            else
            {
                var formId = "531";
                var refId = "0";
                // Opens form "531" in check mode and gets back JSON whose checkedIds lists the
                // chosen records; the numbers are passed as they stand.
                var tigerLookup = appHelper.OpenForm(formId, AppHelper.ModeTypes.check, refId);
                var tigerResult = Newtonsoft.Json.JsonConvert.DeserializeObject<ErpHostedResponse>(tigerLookup);
                // Only the first checked id is used. With none checked, query stays empty and the
                // default model is returned.
                if (tigerResult.checkedIds.Count > 0)
                {
                    var userInformation = AppOperationServices.getUserInformation();
                    // FirmNr is padded to three digits to form the table prefix, so firm 5 reads
                    // LG_005_CLCARD.
                    var firmNr = userInformation.FirmNr.ToString("000");
                    // Each phone part prefers the first column and falls back to the second when
                    // the first is empty. With TELCODES1 '', TELCODES2 '212' and TELNRS1
                    // '5551234', TELNRS1 comes out as '2125551234'.
                    query = "select LOGICALREF, CODE, ISNULL(NULLIF(TAXNR,''),TCKNO) as TAXNR, ISNULL(NULLIF(TELCODES1,''), TELCODES2) +''+ ISNULL(NULLIF(TELNRS1,''), TELNRS2) as TELNRS1, EMAILADDR, DEFINITION_ from LG_" + firmNr + "_CLCARD where  LOGICALREF = " + tigerResult.checkedIds[0];
                }
            }
            // Reads only row 0. If the code or reference matches no row, Rows[0] throws and the
            // exception leaves this method uncaught.
            if (!string.IsNullOrEmpty(query))
            {
                DataTable dt = sqlOperationService.ExecuteQuery(query, Params);
                customerInfo.code = dt.Rows[0]["CODE"].ToString();
                customerInfo.description = dt.Rows[0]["DEFINITION_"].ToString();
                // id is always set to 0, even in the LG branch where LOGICALREF was selected.
                customerInfo.id = 0;
                customerInfo.tckn = dt.Rows[0]["TAXNR"].ToString();
                customerInfo.email = dt.Rows[0]["EMAILADDR"].ToString();
                customerInfo.phone = dt.Rows[0]["TELNRS1"].ToString();
            }
            return Newtonsoft.Json.JsonConvert.SerializeObject(customerInfo);
        }
        /// <summary>
        /// Fills five code lists, plus the DORLEVEL group list, each as a JSON array of {label,
        /// value} row objects. dorlevelGroupCodes is left unset for any other app name.
        /// </summary>
        public GroupCodeModel SelectGroupCodes()
        {
            GroupCodeModel groupCodeModel = new GroupCodeModel();
            Params = new Dictionary<string, object>();
            var appName = Logic.GetAppName();
            // User information and the padded firm number are fetched for every app name, although
            // only the LG queries use them.
            var userInformation = AppOperationServices.getUserInformation();
            var firmNr = userInformation.FirmNr.ToString("000");
            // Each LG list reads SPECODETYPE 26 rows, and the SPETYP1 to SPETYP5 flag chooses
            // which of the five lists a row joins. label reads "CODE - DEFINITION", while value
            // holds the bare code.
            string query = "  select (SPECODE +' - '+ DEFINITION_) as label, SPECODE as value from  LG_" + firmNr + "_SPECODES where SPECODETYPE =26 and SPETYP1 =1";
            // The LG query is built first and then overwritten for DORLEVEL, so each override must
            // follow its assignment.
            if (appName == "DORLEVEL")
            {
                // The DORLEVEL queries select value before label, but the aliases match the LG
                // ones, so the serialized rows carry the same keys in both layouts.
                query = "SELECT GRUP_KOD as value, dbo.TRK(GRUP_ISIM) as label  FROM TBLCARIKOD1";
            }
            var dt = sqlOperationService.ExecuteQuery(query, Params);
            // Newtonsoft.Json writes a DataTable as an array of row objects keyed by column name,
            // so the alias names become the JSON property names.
            groupCodeModel.code1List = Newtonsoft.Json.JsonConvert.SerializeObject(dt);
            query = "  select (SPECODE +' - '+ DEFINITION_) as label, SPECODE as value from  LG_" + firmNr + "_SPECODES where SPECODETYPE =26 and SPETYP2 =1";
            if (appName == "DORLEVEL")
            {
                query = "SELECT GRUP_KOD as value, dbo.TRK(GRUP_ISIM) as label  FROM TBLCARIKOD2";
            }
            dt = sqlOperationService.ExecuteQuery(query, Params);
            groupCodeModel.code2List = Newtonsoft.Json.JsonConvert.SerializeObject(dt);
            query = "  select (SPECODE +' - '+ DEFINITION_) as label, SPECODE as value from  LG_" + firmNr + "_SPECODES where SPECODETYPE =26 and SPETYP3 =1";
            if (appName == "DORLEVEL")
            {
                query = "SELECT GRUP_KOD as value, dbo.TRK(GRUP_ISIM) as label  FROM TBLCARIKOD3";
            }
            dt = sqlOperationService.ExecuteQuery(query, Params);
            groupCodeModel.code3List = Newtonsoft.Json.JsonConvert.SerializeObject(dt);
            query = "  select (SPECODE +' - '+ DEFINITION_) as label, SPECODE as value from  LG_" + firmNr + "_SPECODES where SPECODETYPE =26 and SPETYP4 =1";
            if (appName == "DORLEVEL")
            {
                query = "SELECT GRUP_KOD as value, dbo.TRK(GRUP_ISIM) as label  FROM TBLCARIKOD4";
            }
            dt = sqlOperationService.ExecuteQuery(query, Params);
            groupCodeModel.code4List = Newtonsoft.Json.JsonConvert.SerializeObject(dt);
            query = "  select (SPECODE +' - '+ DEFINITION_) as label, SPECODE as value from  LG_" + firmNr + "_SPECODES where SPECODETYPE =26 and SPETYP5 =1";
            if (appName == "DORLEVEL")
            {
                query = "SELECT GRUP_KOD as value, dbo.TRK(GRUP_ISIM) as label  FROM TBLCARIKOD5";
            }
            dt = sqlOperationService.ExecuteQuery(query, Params);
            groupCodeModel.code5List = Newtonsoft.Json.JsonConvert.SerializeObject(dt);
            // The sixth list, from TBLCAGRUP, exists only in the DORLEVEL layout and feeds no LG
            // query.
            if (appName == "DORLEVEL")
            {
                query = "SELECT GRUP_KOD as value, dbo.TRK(GRUP_ISIM) as label  FROM TBLCAGRUP";
                dt = sqlOperationService.ExecuteQuery(query, Params);
                groupCodeModel.dorlevelGroupCodes = Newtonsoft.Json.JsonConvert.SerializeObject(dt);
            }
            return groupCodeModel;
        }

        /// <summary>
        /// Turns a comma-separated list into a quoted SQL IN list. "A1, B'2" splits into "A1" and "
        /// B'2", each is quoted with inner quotes doubled, and they are joined as 'A1',' B''2'.
        /// Removing spaces then gives 'A1','B''2'. Spaces inside a value are lost too, and a null
        /// argument throws at Split.
        /// </summary>
        public string strConvertToDatabaseString(string query)
        {
            List<string> words = query.Split(',').ToList();

            for (int i = 0; i < words.Count; i++)
            {
                var word = words[i];
                // An empty input still yields one element, so "" becomes the two-quote literal ''.
                words[i] = "'" + word.Replace("'", "''") + "'";
            }
            string separated = string.Join(",", words);
            // Tabs, newlines, carriage returns, semicolons, ampersands and every space are removed
            // after quoting, so they vanish from the values as well.
            return Regex.Replace(separated, @"\t|\n|\r", "").Replace(";", "").Replace("&", "").Replace(" ", "");
        }

        /// <summary>
        /// Round-trips a value through long so only integer text reaches the query. " 7" yields "7"
        /// and "-1" stays "-1". "1.5", "abc" and null (which Convert.ToString turns into an empty
        /// string) throw FormatException, and values beyond the long range throw OverflowException.
        /// </summary>
        private static string ToSqlNumber(object value)
        {
            return long.Parse(Convert.ToString(value, CultureInfo.InvariantCulture), NumberStyles.Integer, CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// selectedAmountType 1 lists balances, and for DORLEVEL 3 lists invoices. Any other value
        /// runs the overdue aging query. Every exception is logged and returned as an error result.
        /// </summary>
        public IDataResult<string> SelectSheetPaymentCustomers(CustomerSelectModel customerSelectModel)
        {
            // Used only in the LG branch, for the firm prefix and the period number in table
            // names.
            var userInformation = AppOperationServices.getUserInformation();
            List<string> filters = new List<string>();
            // Filled from code1 just before the query is built. Only the error log in the catch
            // block reads it.
            string tempFilters = "";
            string query = "";
            var appName = Logic.GetAppName();
            try
            {
                int currencyType = 0;
                // A string that does not parse leaves currencyType at 0, so no currency filter is
                // added; "abc" and "" both behave like 0. When it does parse, the original string,
                // not the int, is placed into the IN list.
                int.TryParse(customerSelectModel.currencyType, out currencyType);
                #region filters
                if (appName == "DORLEVEL")
                {
                    if (!string.IsNullOrEmpty(customerSelectModel.dorlevelGroupCode))
                    {
                        // These code values arrive as comma-separated lists, and
                        // strConvertToDatabaseString turns each into a quoted IN list; for example
                        // "G1,G2" gives CS.GRUP_KODU in('G1','G2').
                        filters.Add("  CS.GRUP_KODU in(" + strConvertToDatabaseString(customerSelectModel.dorlevelGroupCode) + ") ");
                    }
                    if (!string.IsNullOrEmpty(customerSelectModel.code1))
                    {
                        filters.Add("  CS.RAPOR_KODU1 in(" + strConvertToDatabaseString(customerSelectModel.code1) + ") ");
                    }
                    if (!string.IsNullOrEmpty(customerSelectModel.code2))
                    {
                        filters.Add("  CS.RAPOR_KODU2 in(" + strConvertToDatabaseString(customerSelectModel.code2) + ") ");
                    }
                    if (!string.IsNullOrEmpty(customerSelectModel.code3))
                    {
                        filters.Add("  CS.RAPOR_KODU3 in(" + strConvertToDatabaseString(customerSelectModel.code3) + ") ");
                    }
                    if (!string.IsNullOrEmpty(customerSelectModel.code4))
                    {
                        filters.Add("  CS.RAPOR_KODU4 in(" + strConvertToDatabaseString(customerSelectModel.code4) + ") ");
                    }
                    if (!string.IsNullOrEmpty(customerSelectModel.code5))
                    {
                        filters.Add("  CS.RAPOR_KODU5 in(" + strConvertToDatabaseString(customerSelectModel.code5) + ") ");
                    }
                    if (currencyType > 0)
                    {
                        // The currency condition goes to CBAK for balances and to F for invoices.
                        // The aging query gets none, even when currencyType is above 0.
                        if (customerSelectModel.selectedAmountType == AmountTypes.defaultAmount)
                        {
                            filters.Add("  CBAK.DOVIZ_TURU in(" + customerSelectModel.currencyType + ") ");
                        }
                        else if (customerSelectModel.selectedAmountType == AmountTypes.invoiceAmount)
                        {
                            filters.Add("  F.DOVIZTIP in(" + customerSelectModel.currencyType + ") ");
                        }
                    }
                    if (!string.IsNullOrEmpty(customerSelectModel.customerCode))
                    {
                        filters.Add("  CS.CARI_KOD in('" + customerSelectModel.customerCode.Replace("'", "''") + "') ");
                    }
                    // Matches the text anywhere in either invoice number column and is only added
                    // for the invoice query, the only DORLEVEL query that joins F.
                    if (customerSelectModel.selectedAmountType == AmountTypes.invoiceAmount && !string.IsNullOrEmpty(customerSelectModel.invoiceNumber))
                    {
                        string invoiceNumber = customerSelectModel.invoiceNumber.Replace("'", "''");
                        filters.Add(" (F.FATIRS_NO like '%" + invoiceNumber + "%' or F.GIB_FATIRS_NO like '%" + invoiceNumber + "%') ");
                    }
                    string where_filter_str = "";
                    // Every DORLEVEL query already has its own WHERE, so the filters start with AND.
                    if (filters.Count > 0)
                    {
                        where_filter_str = " AND " + string.Join(" AND ", filters);
                    }
                    // Feeds only the error log, but it still runs on every DORLEVEL request. code1
                    // must not be null here, or the request ends in the error result.
                    tempFilters = strConvertToDatabaseString(customerSelectModel.code1);
                    // Both numbers go through ToSqlNumber before any query text is built, so a
                    // non-integer value throws here and ends in the error result.
                    string companyNr = ToSqlNumber(customerSelectModel.companyNr);
                    string firmNumber = ToSqlNumber(customerSelectModel.firmNumber);
                    #region query
                    if (customerSelectModel.selectedAmountType == AmountTypes.invoiceAmount)
                    {
                        // Returns one row per TBLFATUIRS row with FTIRSIP '1' for the given branch
                        // and business. The LEFT JOINs leave lookup names NULL when a code has no
                        // matching row, and the currency name falls back to 'TL' when KUR has
                        // none. The filters follow the ISLETME_KODU condition.
                        query = @"SELECT
                                            NEWID() as erpCustomerId,
                                            'DORLEVEL'as platform, 
                                            1 as erpToType, 
                                            F.CARI_KODU as customercode, 
                                            dbo.TRK(CS.CARI_ISIM) as customername, 
                                            E.TCKIMLIKNO as vkntckn, 
                                            CS.VERGI_NUMARASI as taxnumber, 
                                            CS.CARI_TEL as phone, 
                                            CS.EMAIL as email,
                                            F.GENELTOPLAM amount,
                                            F.DOVIZTIP foreigncurrencytype,

                                            F.FATIRS_NO invoicenumber,
                                            F.GIB_FATIRS_NO gibinvoicenumber,
                                            F.TARIH invoicedate,
                                            F.PROJE_KODU projectcode,
                                            F.ODEMETARIHI paymentdate,
                                            F.ODEMEGUNU paymentday,
                                            ISNULL(K.ISIM,'TL')foreigncurrencyname,
                                            F.DOVIZTUT foreigncurrencyamount,
                                            dbo.TRK(P.PLASIYER_ACIKLAMA)salesmanname,


                                            dbo.TRK(PR.PROJE_ACIKLAMA)projectname,
                                            F.PLA_KODU salesmancode,
                                            CS.GRUP_KODU customergroup,
                                            CG.GRUP_ISIM customergroupname,
                                            CS.RAPOR_KODU1 customergroupcode1,
                                            CK1.GRUP_ISIM customergroupname1,
                                            CS.RAPOR_KODU2 customergroupcode2,
                                            CK2.GRUP_ISIM customergroupname2,
                                            CS.RAPOR_KODU3 customergroupcode3,
                                            CK3.GRUP_ISIM customergroupname3,
                                            CS.RAPOR_KODU4 customergroupcode4,
                                            CK4.GRUP_ISIM customergroupname4,
                                            CS.RAPOR_KODU5 customergroupcode5,
                                            CK5.GRUP_ISIM customergroupname5
                                            FROM TBLFATUIRS F
                                            LEFT OUTER JOIN TBLCASABIT CS ON F.CARI_KODU=CS.CARI_KOD
                                            LEFT OUTER JOIN TBLCASABITEK E ON CS.CARI_KOD=E.CARI_KOD
                                            LEFT OUTER JOIN TBLCAGRUP CG ON CS.GRUP_KODU=CG.GRUP_KOD
                                            LEFT OUTER JOIN TBLCARIKOD1 CK1 ON CS.RAPOR_KODU1=CK1.GRUP_KOD
                                            LEFT OUTER JOIN TBLCARIKOD2 CK2 ON CS.RAPOR_KODU2=CK2.GRUP_KOD
                                            LEFT OUTER JOIN TBLCARIKOD3 CK3 ON CS.RAPOR_KODU3=CK3.GRUP_KOD
                                            LEFT OUTER JOIN TBLCARIKOD4 CK4 ON CS.RAPOR_KODU4=CK4.GRUP_KOD
                                            LEFT OUTER JOIN TBLCARIKOD5 CK5 ON CS.RAPOR_KODU5=CK5.GRUP_KOD
                                            LEFT OUTER JOIN TBLCARIPLASIYER P ON F.PLA_KODU=P.PLASIYER_KODU
                                            LEFT OUTER JOIN TBLPROJE PR ON F.PROJE_KODU=PR.PROJE_KODU
                                            LEFT OUTER JOIN DORLEVEL..KUR K ON F.DOVIZTIP=K.SIRA
                                            WHERE F.FTIRSIP='1'   
                                            AND F.SUBE_KODU=" + companyNr + @"
                                            AND F.ISLETME_KODU=" + firmNumber + " " + where_filter_str;
                    }
                    else if (customerSelectModel.selectedAmountType == AmountTypes.defaultAmount)
                    {
                        // The inner query sums BORC minus ALACAK per customer and currency for one
                        // branch; for example 500 debit and 200 credit give BAKIYE 300. DOVBAK
                        // adds DOVIZ_TUTAR when BORC is positive and subtracts it otherwise. Only
                        // balances of at least 1 remain, so a customer can appear once per
                        // currency, and customers with SUBE_KODU -1 are included for every branch.
                        query = @"SELECT NEWID() as erpCustomerId,'DORLEVEL'as platform, 1 as erpToType, 
                                            CS.CARI_KOD as customercode, dbo.TRK(CS.CARI_ISIM) as customername, EK.TCKIMLIKNO as vkntckn, 
                                            CS.VERGI_NUMARASI as taxnumber, CS.CARI_TEL as phone, CS.EMAIL as email, CBAK.BAKIYE as firstamount, 
                                            CBAK.BAKIYE as amount, CBAK.DOVIZ_TURU as foreignCurrencyType, CBAK.DOVBAK as dovizbakiye
                                            FROM TBLCASABIT CS 
                                            LEFT OUTER JOIN TBLCASABITEK EK ON CS.CARI_KOD=EK.CARI_KOD
                                            LEFT OUTER JOIN (
                                            SELECT CARI_KOD, DOVIZ_TURU,
                                            SUM(BORC)-SUM(ALACAK) BAKIYE, 
                                            SUM(CASE WHEN BORC>0 THEN DOVIZ_TUTAR ELSE -DOVIZ_TUTAR END) DOVBAK 
                                            FROM TBLCAHAR WITH (NOLOCK)
                                            WHERE SUBE_KODU=" + companyNr + @" 
                                            GROUP BY CARI_KOD,DOVIZ_TURU
                                            )CBAK ON ( CS.CARI_KOD = CBAK.CARI_KOD ) 
                                            WHERE CBAK.BAKIYE >=1 and CS.SUBE_KODU IN ( " + companyNr + @", -1)
                                            AND CS.ISLETME_KODU=" + firmNumber + @"  " + where_filter_str;
                    }
                    else
                    {
                        // Applies credits to the oldest debt first. Per customer and due date,
                        // BORC is that date's debit, A1 is the debit due up to that date and A2 is
                        // the total credit. UNPAID is the smaller of BORC and A1-A2, and is 0 when
                        // A1<A2. With 100 due 40 days ago, 200 due 10 days ago and 150 credit, the
                        // first date gets UNPAID 0 and the second gets 150. gun is the
                        // UNPAID-weighted average of days past due, here 10.
                        query = @"SELECT NEWID() as erpCustomerId,'DORLEVEL'as platform, 1 as erpToType, BBA2.CARI_KOD AS customercode, 
                                            dbo.TRK(CAS.CARI_ISIM) as customername, EK.TCKIMLIKNO as vkntckn, CAS.VERGI_NUMARASI as taxnumber, 
                                            CAS.CARI_TEL as phone, CAS.EMAIL as email, CAS.DOVIZ_TURU as foreignCurrencyType,
                                            SUM(UNPAID)firstamount, SUM(UNPAID)amount ,
                                            (CASE WHEN SUM(UNPAID)=0 THEN 0 ELSE(
                                            CASE WHEN ROUND(SUM(PASS*UNPAID)/SUM(UNPAID),0)>0 
                                            THEN ROUND(SUM(PASS*UNPAID)/SUM(UNPAID),0) 
                                            ELSE -ROUND(SUM(PASS*UNPAID)/SUM(UNPAID),0) END)END)gun 
                                            FROM ( 
                                            SELECT BBA.*, 
                                            (CASE WHEN BORC<(CASE WHEN A1-A2<0 THEN 0 ELSE -(A2-A1) END) 
                                            THEN BORC ELSE (CASE WHEN A1-A2<0 THEN 0 ELSE -(A2-A1) END) END) UNPAID, 
                                            (CASE WHEN A1-A2<0 THEN 0 ELSE DATEDIFF(DAY,VADE_TARIHI,GETDATE()) END) PASS 
                                            FROM 
                                            ( SELECT TOP 100 PERCENT 
                                            C.CARI_KOD,VADE_TARIHI,SUM(BORC) BORC,
                                            (SELECT ISNULL(SUM(C2.BORC),0) FROM TBLCAHAR C2 WHERE C2.ALACAK=0 AND C2.CARI_KOD=C.CARI_KOD AND C2.VADE_TARIHI<=C.VADE_TARIHI) A1, 
                                            (SELECT ISNULL(SUM(C2.ALACAK),0) 
                                            FROM TBLCAHAR C2 WHERE C2.BORC=0 AND C2.CARI_KOD=C.CARI_KOD) A2 
                                            FROM TBLCASABIT CS LEFT OUTER JOIN TBLCAHAR C ON CS.CARI_KOD=C.CARI_KOD WHERE C.ALACAK=0 and C.SUBE_KODU = " + companyNr + @"
                                            and CS.SUBE_KODU in(" + companyNr + @") 
                                            and CS.ISLETME_KODU=" + firmNumber + @"  " + where_filter_str + @" GROUP BY C.CARI_KOD,VADE_TARIHI 
                                            ORDER BY C.CARI_KOD ASC, C.VADE_TARIHI ASC
                                            ) BBA ) BBA2  
                                            LEFT OUTER JOIN TBLCASABITEK EK ON BBA2.CARI_KOD=EK.CARI_KOD 
                                            LEFT OUTER JOIN TBLCASABIT CAS ON BBA2.CARI_KOD=CAS.CARI_KOD 
                                            WHERE PASS>=0 GROUP BY BBA2.CARI_KOD,EK.TCKIMLIKNO, CAS.VERGI_NUMARASI, CAS.CARI_TEL,CAS.EMAIL,CAS.CARI_ISIM,CAS.DOVIZ_TURU 
                                            having SUM(UNPAID)>0";
                    }
                    #endregion
                }
                else
                {
                    // The LG layout keeps the five report codes as the SPECODE columns of CLCARD
                    // and has no group-code filter.
                    if (!string.IsNullOrEmpty(customerSelectModel.code1))
                    {
                        filters.Add("  CLNTC.SPECODE in(" + strConvertToDatabaseString(customerSelectModel.code1) + ") ");
                    }
                    if (!string.IsNullOrEmpty(customerSelectModel.code2))
                    {
                        filters.Add("  CLNTC.SPECODE2 in(" + strConvertToDatabaseString(customerSelectModel.code2) + ") ");
                    }
                    if (!string.IsNullOrEmpty(customerSelectModel.code3))
                    {
                        filters.Add("  CLNTC.SPECODE3 in(" + strConvertToDatabaseString(customerSelectModel.code3) + ") ");
                    }
                    if (!string.IsNullOrEmpty(customerSelectModel.code4))
                    {
                        filters.Add("  CLNTC.SPECODE4 in(" + strConvertToDatabaseString(customerSelectModel.code4) + ") ");
                    }
                    if (!string.IsNullOrEmpty(customerSelectModel.code5))
                    {
                        filters.Add("  CLNTC.SPECODE5 in(" + strConvertToDatabaseString(customerSelectModel.code5) + ") ");
                    }
                    if (currencyType > 0)
                    {
                        if (customerSelectModel.selectedAmountType == AmountTypes.defaultAmount)
                        {
                            string trCur = customerSelectModel.currencyType;
                            // Currency "53" widens to the list "53, 0", so lines stored with
                            // either TRCURR value match. Other values are used as given.
                            if (trCur == "53" || trCur == "0")
                            {
                                trCur = "53, 0";
                            }
                            filters.Add("  CLFLN.TRCURR in(" + trCur + ") ");
                        }
                    }
                    if (!string.IsNullOrEmpty(customerSelectModel.customerCode))
                    {
                        filters.Add("  CLNTC.CODE in('" + customerSelectModel.customerCode.Replace("'", "''") + "') ");
                    }
                    if (!string.IsNullOrEmpty(customerSelectModel.department))
                    {
                        // Every character except digits, commas and hyphens is removed, so "1,
                        // 2;x" becomes in(1,2).
                        filters.Add("  CLTOT.DEPARTMENT in(" + Regex.Replace(customerSelectModel.department, @"[^0-9,\-]", "") + ") ");
                    }
                    if (!string.IsNullOrEmpty(customerSelectModel.division))
                    {
                        filters.Add("  CLFLN.BRANCH in(" + Regex.Replace(customerSelectModel.division, @"[^0-9,\-]", "") + ") ");
                    }
                    string firmNr = userInformation.FirmNr.ToString("000");
                    // The period must be text for a number from 0 to 255, or Byte.Parse throws
                    // into the catch. It is padded to two digits, so "3" names tables such as
                    // LG_005_03_CLFLINE.
                    byte CurrentPeriod = System.Byte.Parse(userInformation.CurrentPeriod);
                    string currentPeriod = string.Format("{0}", CurrentPeriod.ToString("00"));
                    string where_filter_str = "";

                    if (filters.Count > 0)
                    {
                        // The LG balance query has no WHERE of its own, so the joined filters open
                        // one, unlike the DORLEVEL branch.
                        where_filter_str = " Where " + string.Join(" AND ", filters);
                    }
                    tempFilters = strConvertToDatabaseString(customerSelectModel.code1);
                    if (customerSelectModel.selectedAmountType == AmountTypes.defaultAmount)
                    {
                        // toplam_borc is debit minus credit only when debit is larger and NULL
                        // otherwise, and the HAVING clause keeps only non-NULL rows. Because the
                        // GROUP BY lists the CLFLN line columns, a customer can appear on several
                        // rows, one per distinct line.
                        query = "SELECT * FROM ( " +
                                        "SELECT CLTOT.TOTTYP as erpToType, " +
                                        " CLNTC.LOGICALREF as erpCustomerId, " +
                                        "CLNTC.CODE as customercode, " +
                                        "CLNTC.DEFINITION_ AS customername, " +
                                        "CLNTC.TCKNO as vkntckn, " +
                                        "CLNTC.TAXNR as taxnumber," +
                                        "'TIGER'as platform, " +
                                        "CLNTC.TELNRS1 as phone, " +
                                        "CLNTC.EMAILADDR as email, " +
                                        "CLNTC.CCURRENCY as foreignCurrencyType , " +
                                        "SUM (CLTOT.DEBIT) as borc, " +
                                        "SUM (CLTOT.CREDIT) as alacak, " +
                                        "CASE WHEN SUM(CLTOT.DEBIT) > SUM (CLTOT.CREDIT) THEN SUM(CLTOT.DEBIT) - SUM (CLTOT.CREDIT) END as toplam_borc, " +
                                        "CLFLN.MODULENR," +
                                        "CLFLN.DATE_, " +
                                        "CLFLN.TRCODE trcode," +
                                        "CLFLN.TRANNO as tranno," +
                                        "CLFLN.SIGN as sign," +
                                        "CLFLN.TRCURR as trcurr," +
                                        "CLFLN.AMOUNT as amount," +
                                        "CLFLN.TRRATE as trrate, " +
                                        "CLFLN.TRNET as trnet " +
                                        " FROM LG_" + firmNr + "_CLCARD CLNTC WITH(NOLOCK) " +
                                        "INNER JOIN LV_" + firmNr + "_" + currentPeriod + "_CLTOTFIL CLTOT WITH(NOLOCK) ON (CLNTC.LOGICALREF = CLTOT.CARDREF) " +
                                        "INNER JOIN LG_" + firmNr + "_" + currentPeriod + "_CLFLINE CLFLN WITH(NOLOCK) ON (CLNTC.LOGICALREF = CLFLN.CLIENTREF) " +
                                        where_filter_str +
                                        " GROUP BY CLTOT.TOTTYP, CLNTC.LOGICALREF, CLNTC.CODE, " +
                                        "CLNTC.DEFINITION_, CLNTC.TCKNO, CLNTC.TAXNR, CLNTC.TELNRS1, CLNTC.EMAILADDR, CLTOT.CARDREF, CLNTC. CCURRENCY, " +
                                        "CLNTC.SPECODE, CLNTC.SPECODE2, CLNTC.SPECODE3, CLNTC.SPECODE4, CLNTC.SPECODE5, CLFLN.MODULENR, CLFLN.DATE_, CLFLN." +
                                        "TRCODE, CLFLN.TRANNO, CLFLN.SIGN, CLFLN.TRCURR, CLFLN.AMOUNT, CLFLN.TRRATE, CLFLN.TRNET " +
                                        " HAVING CASE WHEN SUM(CLTOT.DEBIT) > SUM(CLTOT.CREDIT) THEN SUM(CLTOT.DEBIT) - SUM(CLTOT.CREDIT) END IS NOT NULL) tbl " +
                                        "ORDER BY erpToType ";
                    }
                    else
                    {
                        // Strips "Where" and the CLTOT., CLNTC. and CLFLN. prefixes, then prefixes
                        // AND so the conditions follow PASS>=0 on the outer derived table. For
                        // example " Where   CLNTC.CODE in('C1') " becomes "AND    CODE in('C1') ".
                        where_filter_str = where_filter_str.Replace("Where", "").Replace("CLTOT.", "").Replace("CLNTC.", "").Replace("CLFLN.", "");
                        if (where_filter_str.Length > 0)
                        {
                            where_filter_str = "AND " + where_filter_str;
                        }
                        // Uses the same UNPAID and PASS arithmetic as the DORLEVEL aging query,
                        // with PAYTRANS.DATE_ as the due date. BORC is SUM(TRNET) per customer and
                        // due date, A1 sums SIGN 0 lines due up to that date, and A2 sums SIGN 1
                        // lines. The constant 0 columns give the result the column names of the
                        // balance query.
                        query = "SELECT erpToType,erpCustomerId,customercode,customername,vkntckn,taxnumber,platform,phone,email,foreignCurrencyType," +
                        "0 borc, 0 alacak,0 toplam_borc, 0 MODULENR,0 DATE_,0 trcode,0 tranno,0 sign,0 trcurr,0 trrate, 0 trnet, " +
                            "SUM(UNPAID)amount, SUM(UNPAID)firstamount," +
                            "(CASE WHEN SUM(UNPAID)=0 THEN 0 ELSE(" +
                            "CASE WHEN  ROUND(SUM(PASS*UNPAID)/SUM(UNPAID),0)>0 " +
                            "THEN ROUND(SUM(PASS*UNPAID)/SUM(UNPAID),0) ELSE -ROUND(SUM(PASS*UNPAID)/SUM(UNPAID),0) END)" +
                            "END)GUN FROM " +
                            "(  SELECT MD.*, " +
                            "(CASE WHEN BORC<(CASE WHEN A1-A2<0 THEN 0 ELSE -(A2-A1) END) THEN BORC ELSE (CASE WHEN A1-A2<0 THEN 0 ELSE -(A2-A1) END) END) UNPAID, " +
                            " (CASE WHEN A1-A2<0 THEN 0 ELSE DATEDIFF(DAY,VADE_TARIHI,GETDATE()) END) PASS FROM ( " +
                            "SELECT TOP 100 PERCENT customercode,VADE_TARIHI,SUM(TRNET)BORC,erpCustomerId,erpToType, customername,vkntckn,taxnumber,platform,phone,email, " +
                            "foreignCurrencyType,A1,A2 FROM ( SELECT DISTINCT " +
                            "CL.CODE as customercode,PT.DATE_ AS VADE_TARIHI, CLF.TRNET, CL.LOGICALREF as erpCustomerId, CLTOT.TOTTYP as erpToType, " +
                            "CL.DEFINITION_ AS customername, CL.TCKNO as vkntckn, CL.TAXNR as taxnumber, 'TIGER'as platform, CL.TELNRS1 as phone, " +
                            "CL.EMAILADDR as email, CL.CCURRENCY as foreignCurrencyType,(SELECT ISNULL(SUM(CLF2.TRNET),0) FROM " +
                            "LG_" + firmNr + "_" + currentPeriod + "_CLFLINE CLF2 LEFT OUTER JOIN LG_" + firmNr + "_CLCARD AS CL2 ON CLF2.CLIENTREF=CL2.LOGICALREF LEFT OUTER JOIN " +
                            "LG_" + firmNr + "_" + currentPeriod + "_PAYTRANS AS PT2 ON PT2.FICHEREF=CLF2.SOURCEFREF " +
                            "WHERE CLF2.SIGN=0 AND CL2.CODE=CL.CODE AND PT2.DATE_<=PT.DATE_) A1,(SELECT ISNULL(SUM(CLF2.TRNET),0) FROM LG_" + firmNr + "_" + currentPeriod + "_CLFLINE " +
                            "CLF2 LEFT OUTER JOIN LG_" + firmNr + "_CLCARD AS CL2 ON CLF2.CLIENTREF=CL2.LOGICALREF WHERE CLF2.SIGN=1 AND CL2.CODE=CL.CODE) A2 FROM LG_" + firmNr + "_" + currentPeriod + "_CLFLINE AS CLF " +
                            "LEFT OUTER JOIN LG_" + firmNr + "_CLCARD AS CL ON CLF.CLIENTREF=CL.LOGICALREF LEFT OUTER JOIN LG_" + firmNr + "_" + currentPeriod + "_PAYTRANS AS PT ON PT.FICHEREF=CLF.SOURCEFREF LEFT OUTER JOIN " +
                            "LG_" + firmNr + "_" + currentPeriod + "_INVOICE AS INV ON CLF.SOURCEFREF= INV.LOGICALREF LEFT OUTER JOIN LV_" + firmNr + "_" + currentPeriod + "_CLTOTFIL CLTOT WITH(NOLOCK) ON (CL.LOGICALREF = CLTOT.CARDREF) " +
                            "WHERE CLF.SIGN=0 ) MD2 " +
                            "GROUP BY customercode,VADE_TARIHI,erpCustomerId,erpToType,customername,vkntckn,taxnumber,platform,phone,email, " +
                            "foreignCurrencyType,A1,A2 ORDER BY customercode ASC,VADE_TARIHI ASC ) MD )MD2 WHERE PASS>=0 " + where_filter_str +
                            " GROUP BY customercode,erpCustomerId,erpToType,customername,vkntckn,taxnumber,platform,phone,email,foreignCurrencyType ";
                    }
                }
                #endregion 
                // The same path serves every branch, and the serialized table goes back as success
                // data with an empty message.
                DataTable dt = sqlOperationService.ExecuteQuery(query, Params);
                return new SuccessDataResult<string>(Newtonsoft.Json.JsonConvert.SerializeObject(dt), "");
            }
            catch (Exception ex)
            {
                // The log holds the exception, the full query text and the code1 list, which is
                // enough to rerun the failing query by hand.
                LoggerManager.ErrorLog(ex.ToString() + "   quweryyyy   =  " + query + "     tempFilters=   " + tempFilters);
                return new ErrorDataResult<string>(ex.ToString());
            }
        }
    }
}
