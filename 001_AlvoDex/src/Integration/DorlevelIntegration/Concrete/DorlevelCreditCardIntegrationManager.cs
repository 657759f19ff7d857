/*
 * Posts each credit card collection in the list as one of three Dorlevel document kinds, chosen by
 * its ErpSyncType: a cash register customer payment, a fast-payment receipt, or a dekont with
 * customer credit lines and one bank or accounting debit line. Before posting, the project and
 * salesman codes may be replaced by values read from TBLCASABIT, and foreign-currency orders get a
 * converted amount from GetExchangeRate. After each order, its outcome is sent to the remote
 * service through CreditCardOperations and added to the returned list. The NetOpenX50 COM objects
 * live in method locals, and both a per-item finally and an outer finally release them.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using AlvoDex.Business.Abstract;
using AlvoDex.Business.Concrete;
using AlvoDex.Helper;
using AlvoDex.Integration.DorlevelIntegration.Abstract;
using AlvoDex.LogoApp.Models;
using AlvoDex.Model;
using AlvoDex.Model.Enums;
using AlvoDex.Model.Results;
using AlvoDex.Settings;
using System.Data;
using System.Runtime.InteropServices;
using NetOpenX50;
using System.Globalization;
using Newtonsoft.Json;

namespace AlvoDex.Integration.DorlevelIntegration.Concrete
{
    /// <summary>
    /// Posts credit card collections into Dorlevel through NetOpenX50. One company session serves the
    /// whole batch. Each item is posted and reported on its own, so a failing item does not stop
    /// the others.
    /// </summary>
    public class DorlevelCreditCardIntegrationManager : IDorlevelCreditCardIntegrationService
    {
        /// <summary>
        /// Passes every argument unchanged to the static CreditCardOperations method, which is also
        /// what postCreditCart calls directly for each item.
        /// </summary>
        public IResult updateIntegrationFromApi(int orderId, string accessToken, string serviceUrl, bool isSuccess, string ReturnResult, string DBErrorDesc, string ErrorCode, string ErrorDesc, string ErpFisNo)
            => CreditCardOperations.updateIntegrationFromApi(orderId, accessToken, serviceUrl, isSuccess, ReturnResult, DBErrorDesc, ErrorCode, ErrorDesc, ErpFisNo);


        /// <summary>
        /// Returns the named TBLCASABIT column for the customer's row. It returns "" when the
        /// column name is rejected or no row matches.
        /// </summary>
        public string getCustomerProjectCode(string column, string customerCode)
        {
            string retValue = "";
            // The column name is joined into the SQL text, not bound as a parameter, so only
            // letters, digits and underscores pass: "ABC_1" is queried, and "A B" or "A;B" returns
            // "" at once.
            if (!Regex.IsMatch(column ?? "", "^[A-Za-z0-9_]+$"))
            {
                return retValue;
            }
            // With no ORDER BY, top(1) picks an unspecified row when CARI_KOD occurs more than
            // once.
            string query = "select top(1) " + column + " from TBLCASABIT  where CARI_KOD =@customerCode";
            var parametersArray = new Dictionary<string, object>() { { "@customerCode", customerCode ?? "" } };
            ISqlOperationService sqlOperationService = new SqlOperationManager();
            DataTable dr = sqlOperationService.ExecuteQuery(query, parametersArray);
            if (dr.Rows.Count > 0)
            {
                var item = dr.Rows[0];
                // Callers treat a null or empty value the same way and keep the request's own
                // code.
                retValue = item[column].ToNullableString();
            }
            return retValue;
        }

        /// <summary>
        /// This is the same lookup as getCustomerProjectCode, but with the fixed PLASIYER_KODU
        /// column, so the column name needs no check.
        /// </summary>
        public string getCustomerSalesmanCode(string customerCode)
        {
            string retValue = "";
            string query = "select top(1) PLASIYER_KODU from TBLCASABIT  where CARI_KOD =@customerCode";
            var parametersArray = new Dictionary<string, object>() { { "@customerCode", customerCode ?? "" } };
            ISqlOperationService sqlOperationService = new SqlOperationManager();
            DataTable dr = sqlOperationService.ExecuteQuery(query, parametersArray);
            if (dr.Rows.Count > 0)
            {
                var item = dr.Rows[0];
                retValue = item["PLASIYER_KODU"].ToNullableString();
            }
            return retValue;
        }

        public List<AlvoDex.Model.IntegrationResultModel> postCreditCart(List<CreditCardPostModel> creditCardPostModel, string accessToken, string serviceUrl)
        {
            // The kernel is created outside the try so that the outer finally can always free the
            // library and release it.
            Kernel kernel = new Kernel();
            // These COM references are declared outside both try blocks so that either finally can
            // release them, and they are reused from one item to the next.
            Sirket company = null;
            Kasa cashRegister = null;
            Dekomas dekomas = null;


            // Only the most recently added dekont line is held here; each earlier line is released
            // before the next KalemEkle replaces the reference.
            NetOpenX50.Dekont dekontLine = null;


            HizliTahsilatAna hizliTahsilat = null;

           

            List<AlvoDex.Model.IntegrationResultModel> integrationResultModel = new List<AlvoDex.Model.IntegrationResultModel>();
            var json = "";
            try
            {
                var userConfig = AppHelper.Instance().GetUserConfig();
                json = JsonConvert.SerializeObject(userConfig);
                AppHelper appHelper = new AppHelper();
                var TrustedUpKey = appHelper.GetDorlevelTrustedUpkey();
                kernel.HashCode = TrustedUpKey;
                DorlevelAppSettings.initAppSettingsValues();
                var netSettings = DorlevelAppSettings.instance;

                var DatabaseName = netSettings.DbInfo.DatabaseName;
                var username = netSettings.DbInfo.Username;
                var password = netSettings.DbInfo.Password;
                var FirmUserName = netSettings.FirmInfo.Username;
                var SSOToken = netSettings.FirmInfo.SSOToken;
                var Branch = netSettings.FirmInfo.Branch;

                // One session serves all items. If opening it throws, the outer catch adds a
                // single failure entry, and no order is posted or reported to the service.
                company = kernel.yeniSirketWithToken(TVTTipi.vtMSSQL, DatabaseName, username, password, FirmUserName, "", SSOToken, Branch, true);

                foreach (var item in creditCardPostModel)
                {
                    // These per-item values are reset on every pass, so one order's error text or
                    // result cannot carry over to the next.
                    string ErrorCode = "";
                    string ErrorDesc = "";
                    string DBErrorDesc = "";
                    string returnResult = "";
                    bool isSucces = false;
                    int documentId = 0;
                    // The fast-payment line is kept as object only so that the finally can release
                    // it.
                    object fisLine = null;
                    try
                    {
                        var customerCode = item.customerCode;
                        var decimalSeperator = CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator;
                        // Both ',' and '.' become the current culture's decimal separator, so
                        // "12.50" and "12,50" both parse as 12.5. A value with a group separator,
                        // such as "1.234,50", ends up with two separators, decimal.Parse throws,
                        // and the item catch records the error for this order.
                        var totalAmount = item.Lastamount.Replace(",", decimalSeperator).Replace(".", decimalSeperator);
                        decimal lastAmount = decimal.Parse(totalAmount);
                        // This default description is replaced further down for foreign-currency
                        // orders.
                        var erpdescription = "Kredi Kartı" + "/" + item.Ordercode + "/" + item.Customername;
                        double exchangeAmount = (double)0;
                        bool isCustomerSalesmanCode = item.IsCustomerSalesmanCode;
                        bool isCustomerProjectCode = item.IsCustomerProjectCode;
                        string CustomerProjectCodeColumn = item.CustomerProjectCodeColumn;
                        #region Carinin projekodunu plasiyer kodunu
                        string erpprojectcode = item.Erpprojectcode;
                        string erpsalesmancode = item.Erpsalesmancode;

                        // The looked-up project code replaces the request's code only when the
                        // lookup returns a non-empty value; the salesman code below follows the
                        // same rule.
                        if (isCustomerProjectCode)
                        {
                            var erpprojectcodeNullable = getCustomerProjectCode(CustomerProjectCodeColumn, customerCode);
                            if (!String.IsNullOrEmpty(erpprojectcodeNullable))
                            {
                                erpprojectcode = erpprojectcodeNullable;
                            }
                        }
                        if (isCustomerSalesmanCode)
                        {
                            var erpsalesmanCodeNullable = getCustomerSalesmanCode(customerCode);
                            if (!String.IsNullOrEmpty(erpsalesmanCodeNullable))
                            {
                                erpsalesmancode = erpsalesmanCodeNullable;
                            }
                        }
                        #endregion



                        // Isexchangeon is compared with true, so null counts the same as false.
                        if (item.Isexchangeon == true)
                        {
                            // When no DOVIZ row exists, GetExchangeRate throws on Rows[0], and
                            // that exception also lands in the item catch.
                            var erpExecuteRate = GetExchangeRate(item.OrderDate, item.Erpexchangetypeno, item.Erpexchangetype);
                            if (!erpExecuteRate.isSuccess)
                            {
                                isSucces = false;
                                // The exception carries the message into DBErrorDesc through the
                                // item catch.
                                throw new Exception("Günlük Döviz Kuru Alınamadı");
                            }

                            var erpExecuteRateData = Convert.ToDouble(erpExecuteRate.Data);
                            var excuteRate = Convert.ToDecimal(erpExecuteRateData);
                            // A rate above 1 divides and any other rate multiplies: 1000 at rate
                            // 20 gives 50, 1000 at 0.05 gives 50, and 1000 at exactly 1 stays
                            // 1000.
                            if (excuteRate > 1)
                            {
                                exchangeAmount = (double)(lastAmount / excuteRate);
                            }
                            else
                            {
                                exchangeAmount = (double)(lastAmount * excuteRate);
                            }
                            // Takes the segment after the first underscore, e.g. "AB_123_X" gives
                            // "123". An Ordercode with no underscore throws
                            // IndexOutOfRangeException, which becomes this item's error.
                            string fisNo = item.Ordercode.Split('_')[1];
                            var amount = exchangeAmount.ToString("N2");
                            // Shortens the customer name so the whole description fits in 50
                            // characters. With fisNo "123", amount "50.00" and symbol "$", the
                            // fixed part "POS/123/x50.00$" is 15 characters, so the name is cut to
                            // 35; Math.Max turns a negative length into an empty name.
                            int maxLength = 50 - ("POS/" + fisNo + "/x" + amount + item.Erpexchangesymbol).Length;
                            var custName = item.Customername.Length > maxLength ? item.Customername.Substring(0, Math.Max(0, maxLength)) : item.Customername;
                            erpdescription = "POS/" + fisNo + "/" + custName + "x" + amount + item.Erpexchangesymbol;
                        }

                        #region Kasa
                        // Any ErpSyncType other than cash or fastPayment falls through to the
                        // dekont branch.
                        if (item.ErpSyncType == ErpSyncTypes.cash)
                        {
                            cashRegister = kernel.yeniKasa(company);
                            // The cash Fisno keeps the first 15 characters of Ordercode, while the
                            // fast-payment BelgeNo below keeps the last 15.
                            cashRegister.Fisno = item.Ordercode.Length > 15 ? item.Ordercode.Substring(0, 15) : item.Ordercode;
                            cashRegister.Kod = item.customerCode;
                            cashRegister.Tarih = item.OrderDate.Date;
                            cashRegister.KsMas_Kod = item.ErpBankCode;
                            cashRegister.Rapor_Kodu2 = "";
                            // The description is capped at 50 characters and reused unchanged for
                            // the bank and customer movement descriptions.
                            cashRegister.Aciklama = erpdescription.Length > 50 ? erpdescription.Substring(0, 50) : erpdescription;
                            cashRegister.BankaAciklama = cashRegister.Aciklama;
                            cashRegister.CariHareketAciklama = cashRegister.Aciklama;

                            string erpbankcashnumber = "TAH.F_NO:" + item.Ordercode;
                            cashRegister.BankaYevmiyeAciklama = erpbankcashnumber.Length > 50 ? erpbankcashnumber.Substring(0, 50) : erpbankcashnumber;
                            cashRegister.Plasiyer_Kodu = erpsalesmancode;
                            cashRegister.ReferansKodu = item.Erpreferencecode;
                            cashRegister.Tutar = (double)lastAmount;
                            // The currency type stays 0 unless exchange is on; then it is
                            // Erpexchangetypeno, or 0 when that is null.
                            cashRegister.DovizTipi = 0;
                            if (item.Isexchangeon == true)
                            {
                                cashRegister.DovizTipi = item.Erpexchangetypeno.GetValueOrDefault(0);
                                cashRegister.DovizTut = exchangeAmount;
                            }
                            cashRegister.Proje_Kodu = erpprojectcode;
                            cashRegister.IO = "G";
                            cashRegister.Tip = "C";
                            cashRegister.OnayTipi = "A";
                            cashRegister.Cari_Muh = "C";
                            cashRegister.Yedek9 = item.orderId;
                            // The boolean returned by Islem becomes the item's success flag, and a
                            // false return is reported with no error text. Sira becomes the
                            // returned result.
                            isSucces = cashRegister.Islem(NetOpenX50.TKasaIslem.tkCariOdeme);
                            returnResult = cashRegister.Sira + "";
                        }
                        #endregion
                        #region Hızlı tahsilat
                        else if (item.ErpSyncType == ErpSyncTypes.fastPayment)
                        {
                            hizliTahsilat = kernel.YeniHizliTahsilatAna(company);
                            hizliTahsilat.IslemTarihi = item.OrderDate.Date;
                            hizliTahsilat.KasaKod = item.ErpBankCode;
                            // The last 15 characters are kept, so a 20-character order code loses
                            // its first 5.
                            hizliTahsilat.BelgeNo = item.Ordercode.Length > 15 ? item.Ordercode.Substring(item.Ordercode.Length - 15) : item.Ordercode;
                            hizliTahsilat.CariKod = customerCode;
                            // tahsilatYeni returns a new receipt line; it is stored in fisLine so
                            // that the finally releases it.
                            var fis = hizliTahsilat.tahsilatYeni();
                            fisLine = fis;
                            fis.SozKodu = item.erpcontractcode;
                            fis.Proje_Kodu = erpprojectcode;
                            fis.Tutar = (double)lastAmount;
                            fis.PLA_KODU = erpsalesmancode;
                            fis.Referans_Kodu = item.Erpreferencecode;
                            fis.KartNo = "";
                            fis.TaksitSay = item.installment;
                            returnResult = hizliTahsilat.BelgeNo ?? "";
                            // The full item is written to the error log on every fast-payment
                            // attempt, whether it succeeds or not.
                            LoggerManager.ErrorLog(Newtonsoft.Json.JsonConvert.SerializeObject(item));
                            hizliTahsilat.kayitYeni();
                            // Success here means only that kayitYeni returned without throwing.
                            isSucces = true;
                        }
                        #endregion
                        #region Dekont
                        else
                        {
                            #region Dekont
                            dekomas = kernel.yeniDekomas(company);
                            // The new document number is returned as DocumentId; the cash and
                            // fast-payment paths leave it at 0.
                            documentId = dekomas.YeniNumaraAl(item.Erpdocumentserialcode);
                            dekomas.Seri_No = item.Erpdocumentserialcode;
                            dekomas.OtoVadeGunu = false;
                            // The customer side is split only when the flag is set and installment
                            // exceeds 1. For example, 900 over 3 installments gives three customer
                            // lines of 300 each.
                            if (item.isinstallmentrefraction && item.installment > 1)
                            {
                                //Taksit Gün
                                int installment = item.installment;
                                double installmentAmount = (double)lastAmount / installment;
                                double exchangeInstallmentAmount = exchangeAmount / installment;

                                int valorday = item.Valordate.GetValueOrDefault(1);
                                for (int i = 0; i < installment; i++)
                                {
                                    // The valor day grows by 30 for each installment (30, 60, 90,
                                    // …), whatever Valordate holds.
                                    valorday = (i + 1) * 30;
                                    // Releases the previous line's COM reference before the
                                    // variable is pointed at the next line.
                                    if (dekontLine != null && Marshal.IsComObject(dekontLine)) { Marshal.ReleaseComObject(dekontLine); }
                                    dekontLine = dekomas.KalemEkle(TDekontTip.dekCari);
                                    dekontLine.Dekont_No = documentId;
                                    dekontLine.Tutar = installmentAmount;
                                    dekontLine.DovTL = "T";
                                    if (item.Isexchangeon == true)
                                    {
                                        dekontLine.DOVTUT = exchangeInstallmentAmount;
                                        dekontLine.DOVTIP = item.Erpexchangetypeno.GetValueOrDefault(0);
                                        dekontLine.DovTL = "D";
                                    }
                                    // Customer lines take side "A", and the single counter line
                                    // added below takes side "B" for the full amount, so the split
                                    // lines add up to that one line, apart from double rounding.
                                    dekontLine.B_A = "A";
                                    dekontLine.Kod = item.customerCode;
                                    dekontLine.C_M = "C";
                                    dekontLine.OnayTipi = "A";
                                    dekontLine.Proje_Kodu = erpprojectcode;
                                    dekontLine.Referans = item.Erpreferencecode;
                                    dekontLine.ValorTrh = item.OrderDate.Date;
                                    dekontLine.Tarih = item.OrderDate;
                                    dekontLine.ValorGun = valorday;
                                    dekontLine.Kdv_Dahil = "H";
                                    dekontLine.Yedek1 = "H";
                                    dekontLine.Fisno = item.Ordercode;
                                    dekontLine.DEPO_KODU = 0;
                                    dekontLine.Belge_Tipi = "Dekont";
                                    dekontLine.Odeme_Turu = "Kredi Kartı";
                                    dekontLine.Aciklama1 = erpdescription;
                                    dekontLine.Plasiyer = erpsalesmancode;
                                }
                            }
                            else
                            {
                                dekontLine = dekomas.KalemEkle(TDekontTip.dekCari);
                                dekontLine.Dekont_No = documentId;
                                dekontLine.Tutar = (double)lastAmount;
                                dekontLine.DovTL = "T";
                                if (item.Isexchangeon == true)
                                {
                                    dekontLine.DOVTUT = exchangeAmount;
                                    dekontLine.DOVTIP = item.Erpexchangetypeno.GetValueOrDefault(0);
                                    dekontLine.DovTL = "D";
                                }
                                dekontLine.B_A = "A";
                                dekontLine.Kod = item.customerCode;
                                dekontLine.C_M = "C";
                                dekontLine.OnayTipi = "A";
                                dekontLine.Proje_Kodu = erpprojectcode;
                                dekontLine.Referans = item.Erpreferencecode;
                                dekontLine.ValorTrh = item.OrderDate.Date;
                                dekontLine.Tarih = item.OrderDate;
                                dekontLine.ValorGun = item.Valordate.GetValueOrDefault(0);
                                dekontLine.Kdv_Dahil = "H";
                                dekontLine.Yedek1 = "H";
                                dekontLine.Fisno = item.Ordercode;
                                dekontLine.DEPO_KODU = 0;
                                dekontLine.Belge_Tipi = "Dekont";
                                dekontLine.Odeme_Turu = "Kredi Kartı";
                                dekontLine.Aciklama1 = erpdescription;
                                dekontLine.Plasiyer = erpsalesmancode;
                            }
                            #endregion

                            #region Dekont Banka

                            // When Isbanktoaccount is true, the counter line is an accounting line
                            // with C_M "M"; when it is false or null, the counter line is a bank
                            // line with C_M "B".
                            var typeoftransaction = (item.Isbanktoaccount.HasValue && item.Isbanktoaccount.GetValueOrDefault(false) == true) ? TDekontTip.dekMuhasebe : TDekontTip.dekBanka;

                            if (dekontLine != null && Marshal.IsComObject(dekontLine)) { Marshal.ReleaseComObject(dekontLine); }
                            dekontLine = dekomas.KalemEkle(typeoftransaction);
                            dekontLine.Seri_No = item.Erpdocumentserialcode;
                            dekontLine.Tutar = (double)lastAmount;
                            dekontLine.DovTL = "T";
                            if (item.Isexchangeon == true)
                            {
                                dekontLine.DOVTUT = exchangeAmount;
                                dekontLine.DOVTIP = item.Erpexchangetypeno.GetValueOrDefault(0);
                                dekontLine.DovTL = "D";
                            }

                            dekontLine.B_A = "B";
                            dekontLine.OnayTipi = "A";
                            dekontLine.Kdv_Dahil = "H";
                            dekontLine.Yedek1 = "H";
                            // On the counter line, Kod holds the bank code instead of the customer
                            // code.
                            dekontLine.Kod = item.ErpBankCode;
                            dekontLine.C_M = (item.Isbanktoaccount.HasValue && item.Isbanktoaccount.GetValueOrDefault() == true) ? "M" : "B";
                            dekontLine.ValorTrh = item.OrderDate.Date;
                            dekontLine.Tarih = item.OrderDate;
                            dekontLine.ValorGun = item.Valordate.GetValueOrDefault(0);
                            dekontLine.Proje_Kodu = erpprojectcode;
                            dekontLine.Referans = item.Erpreferencecode;
                            dekontLine.Fisno = item.Ordercode;
                            dekontLine.DEPO_KODU = 0;
                            dekontLine.Belge_Tipi = "Dekont";
                            dekontLine.Odeme_Turu = "Kredi Kartı";
                            dekontLine.Aciklama1 = erpdescription;
                            dekontLine.Plasiyer = erpsalesmancode;
                            #endregion
                            // The dekont is completed before Dekont_No is read for the result and
                            // before success is set.
                            dekomas.Tamamla();
                            isSucces = true;
                            returnResult = dekomas.Dekont_No + "";
                        }
                        #endregion
                    }
                    catch (Exception exception)
                    {
                        // An exception ends only the current item, and its message becomes the
                        // item's error text; ErrorCode and ErrorDesc stay empty in this method.
                        isSucces = false;
                        DBErrorDesc = exception.Message;
                        LoggerManager.ErrorLog(exception.ToString());
                    }
                    finally
                    {
                        // The per-item releases set the shared references to null, so the outer
                        // finally and the next item do not release them again.
                        if (fisLine != null && Marshal.IsComObject(fisLine)) { Marshal.ReleaseComObject(fisLine); }
                        if (hizliTahsilat != null && Marshal.IsComObject(hizliTahsilat)) { Marshal.ReleaseComObject(hizliTahsilat); hizliTahsilat = null; }
                        if (cashRegister != null && Marshal.IsComObject(cashRegister)) { Marshal.ReleaseComObject(cashRegister); cashRegister = null; }
                        if (dekontLine != null && Marshal.IsComObject(dekontLine)) { Marshal.ReleaseComObject(dekontLine); dekontLine = null; }
                        if (dekomas != null && Marshal.IsComObject(dekomas)) { Marshal.ReleaseComObject(dekomas); dekomas = null; }
                    }

                    // ErrorDesc is passed in the DBErrorDesc slot and DBErrorDesc in the ErrorDesc
                    // slot, so the service receives the exception message followed by a space.
                    var updateResult = CreditCardOperations.updateIntegrationFromApi(item.orderId, accessToken, serviceUrl, isSucces, returnResult, ErrorDesc, ErrorCode, DBErrorDesc, "");

                    // The returned entry joins the texts as DBErrorDesc + " " + ErrorDesc, so it
                    // holds the message followed by a trailing space.
                    integrationResultModel.Add(new Model.IntegrationResultModel { ErrorCode = ErrorCode.ToString(), ErrorDesc = DBErrorDesc + " " + ErrorDesc, IsSuccess = isSucces, ReturnResult = returnResult, DocumentId = documentId.ToString() });
                    LoggerManager.ErrorLog(ErrorCode.ToString() + DBErrorDesc + " " + ErrorDesc);
                }
                dekomas = kernel.yeniDekomas(company);


            }
            catch (Exception exception)
            {
                LoggerManager.ErrorLog(exception.ToString());
                // An outer failure adds one entry after any items already added, and those earlier
                // entries are kept.
                integrationResultModel.Add(new Model.IntegrationResultModel { ErrorCode = "", ErrorDesc = exception.Message, IsSuccess = false });
            }
            finally
            {
                // These releases run on every exit path. The kernel is released last, after
                // FreeDorlevelLibrary and after the objects created from it.
                if (dekomas != null && Marshal.IsComObject(dekomas))
                {
                    Marshal.ReleaseComObject(dekomas);
                }

                if (dekontLine != null && Marshal.IsComObject(dekontLine))
                {
                    Marshal.ReleaseComObject(dekontLine);
                }

                if (company != null && Marshal.IsComObject(company))
                {
                    Marshal.ReleaseComObject(company);
                }
                kernel.FreeDorlevelLibrary();
                if (Marshal.IsComObject(kernel))
                    Marshal.ReleaseComObject(kernel);
            }

            return integrationResultModel;
        }

        /// <summary>
        /// Reads the latest DOVIZ row dated on or before the order date for the given currency
        /// number, and returns the rate column named by Erpexchangetype.
        /// </summary>
        public IDataResult<string> GetExchangeRate(DateTime orderDate, int? Erpexchangetypeno, string Erpexchangetype)
        {
            string exactRate = "0";
            bool isMatch;
            string query = $"select TARIH, SIRA, DOV_ALIS, DOV_SATIS, EFF_ALIS, EFF_SATIS from DORLEVEL..DOVIZ  where SIRA = {Erpexchangetypeno} and " + " TARIH<=@orderDate order by TARIH desc";
            var parametersArray = new Dictionary<string, object>() { { "@orderDate", orderDate } };
            ISqlOperationService sqlOperationService = new SqlOperationManager();
            DataTable dt = sqlOperationService.ExecuteQuery(query, parametersArray);
            // An empty result throws here, and the exception passes to the caller.
            System.Data.DataRow row = dt.Rows[0];
            // Spaces are removed before a case-sensitive name match, so " DOV_SATIS " matches and
            // "dov_satis" does not.
            var ExchangeType = Erpexchangetype.Replace(" ", "");
            // Each branch needs both a matching name and a non-zero rate. An unknown name or a
            // zero rate leaves exactRate at "0" and returns an error result.
            if (ExchangeType == "DOV_ALIS" &&
                row["DOV_ALIS"] != null &&
                decimal.Parse(row["DOV_ALIS"].ToString()) != 0)
            {
                isMatch = true;
                exactRate = row["DOV_ALIS"].ToString();
            }
            else
            if (ExchangeType == "DOV_SATIS" &&
                row["DOV_SATIS"] != null &&
                decimal.Parse(row["DOV_SATIS"].ToString()) != 0)
            {
                isMatch = true;
                exactRate = row["DOV_SATIS"].ToString();
            }
            else
            if (ExchangeType == "EFF_ALIS" &&
                row["EFF_ALIS"] != null &&
                decimal.Parse(row["EFF_ALIS"].ToString()) != 0)
            {
                isMatch = true;
                exactRate = row["EFF_ALIS"].ToString();
            }
            else
            if (ExchangeType == "EFF_SATIS" &&
                row["EFF_SATIS"] != null &&
                decimal.Parse(row["EFF_SATIS"].ToString()) != 0)
            {
                isMatch = true;
                exactRate = row["EFF_SATIS"].ToString();
            }
            else
            {
                isMatch = false;
            }
            if (isMatch)
            {
                return new SuccessDataResult<string>(exactRate);
            }

            return new ErrorDataResult<string>(exactRate);
        }
    }
}
