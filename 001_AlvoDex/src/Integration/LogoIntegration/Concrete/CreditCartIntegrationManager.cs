/*
 * Posts card payment records into the ERP as account vouchers through the UnityObjects API, one
 * voucher per input item. Each outcome is reported to a remote service and to the caller. For each
 * item it logs the shared application in and queries ledger codes for the customer and bank from
 * firm-numbered tables. It then fills the voucher header and one or two transaction lines, posts
 * the voucher and records an IntegrationResultModel. A failure on one item is caught, so the rest
 * of the list is still processed.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using AlvoDex.Business.Abstract;
using AlvoDex.Business.Concrete;
using AlvoDex.Helper;
using AlvoDex.Integration.LogoIntegration.Abstract;
using AlvoDex.LogoApp.Models;
using AlvoDex.Model;
using AlvoDex.Model.Results;

namespace AlvoDex.Integration.LogoIntegration.Concrete
{
    public class IntegrationApiModel
    {
        public int Orderid { get; set; }
        public string ErrorCode { get; set; }
        public string ErrorDesc { get; set; }
        public bool IsSuccessful { get; set; }
        public string ReturnResult { get; set; }
        public string ErpFisNo { get; set; }
    }
    public class IntegrationApiResult
    {
        public bool isSuccess { get; set; }
        public string message { get; set; }
    }
    public class CreditCartIntegrationManager : ICreditCartIntegrationService
    {
        /// <summary>
        /// Runs the parameterized ledger-code queries; each manager instance creates its own.
        /// </summary>
        ISqlOperationService sqlOperationService;
        public CreditCartIntegrationManager()
        {
            sqlOperationService = new SqlOperationManager();
        }

        /// <summary>
        /// Builds three text forms of orderDate, shifted by valorDate days when isAddValorDate is
        /// true: yyyy-MM-ddTHH:mm:ssZ, dd.MM.yyyy and yyyy.MM.dd.
        /// </summary>
        public DateTimeModel getDateString(int valorDate, DateTime orderDate, bool isAddValorDate)
        {
            DateTime bufferDate = isAddValorDate ? orderDate.AddDays(valorDate) : orderDate;
            string Year = bufferDate.Year.ToString();
            int mon = bufferDate.Month;
            // Values below 10 get a leading "0", so month 3 becomes "03" and every field stays two
            // digits wide.
            string Month = mon < 10 ? "0" + mon : mon.ToString();
            int d = bufferDate.Day;
            string Day = d < 10 ? "0" + d : d.ToString();


            int h = bufferDate.Hour;
            string Hour = h < 10 ? "0" + h : h.ToString();
            int mi = bufferDate.Minute;
            string Minute = mi < 10 ? "0" + mi : mi.ToString();
            int s = bufferDate.Second;
            string Second = s < 10 ? "0" + s : s.ToString();


            // The Z is appended as plain text; the hour is whatever the DateTime holds, with no
            // conversion to UTC.
            string dateTimeZ = $"{Year}-{Month}-{Day}T{Hour}:{Minute}:{Second}Z";
            string yeardate = $"{Day}.{Month}.{Year}";//23.11.2023            
            string dateyear = $"{Year}.{Month}.{Day}";//2023.11.23

            return new DateTimeModel { dateyear = dateyear, yeardate = yeardate, yeardateTimeZ = dateTimeZ };
        }
        /// <summary>
        /// Processes items in list order, and each item adds at most one entry to the result. A
        /// failed ERP login only logs and adds nothing, so the returned list can be shorter than
        /// the input.
        /// </summary>
        public List<IntegrationResultModel> postCreditCart(List<CreditCardPostModel> creditCardPostModel, string accessToken, string serviceUrl)
        {
            List<IntegrationResultModel> result = new List<IntegrationResultModel>();
            foreach (var item in creditCardPostModel)
            {
                try
                {
                    DateTime bufferDate = item.OrderDate;
                    string Year = bufferDate.Year.ToString();
                    int mon = bufferDate.Month;
                    string Month = mon < 10 ? "0" + mon : mon.ToString();
                    int d = bufferDate.Day;
                    string Day = d < 10 ? "0" + d : d.ToString();


                    int h = bufferDate.Hour;
                    string Hour = h < 10 ? "0" + h : h.ToString();
                    int mi = bufferDate.Minute;
                    string Minute = mi < 10 ? "0" + mi : mi.ToString();
                    int s = bufferDate.Second;
                    string Second = s < 10 ? "0" + s : s.ToString();


                    string dateTimeZ = $"{Year}-{Month}-{Day}T{Hour}:{Minute}:{Second}Z";
                    // Packs the time of day into one integer: hour times 2^24, minute times 2^16,
                    // second times 2^8. For 14:05:09 that is 234881024 + 327680 + 2304 =
                    // 235211008. Hour 23 still fits in an int.
                    int packedTime = bufferDate.Hour * 16777216 + bufferDate.Minute * 65536 + bufferDate.Second * 256;
                    var time = packedTime.ToString();
                    string dateDay = $"{Day}.{Month}.{Year}";

                    // A null value date counts as 0, which keeps the voucher on the order date.
                    int valorDate = item.Valordate ?? 0;

                    string numberDecimalSeparator = System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator;
                    // Both ',' and '.' become the current culture's decimal separator before
                    // decimal.Parse. A null Lastamount, or a grouped amount with two marks, throws
                    // and the item ends in the catch.
                    string lastamount = item.Lastamount.Replace(",", numberDecimalSeparator).Replace(".", numberDecimalSeparator);
                    decimal lastamountDecimal = decimal.Parse(lastamount);
                    // The amount is written back with '.' as decimal mark; under a comma-decimal
                    // culture "12,5" becomes 12.5 and then "12.5".
                    string lastamountStr = decimal.ToDouble(lastamountDecimal).ToString().Replace(',', '.');
                    // The user config supplies the firm number, version string and user name for
                    // the ERP login below.
                    var userConfig = AppHelper.Instance().GetUserConfig();
                    int FirmNr = userConfig.FirmNr;
                    string AppVersion = userConfig.AppVersion;
                    string UserName = userConfig.UserName;

                    int installment = item.installment;
                    // Installment text for NOTES2 and the line descriptions: "Peşin" for a single
                    // installment, otherwise the count followed by " Taksit Ödeme".
                    string Expdsc = installment == 1 ? "Peşin" : installment + " Taksit Ödeme";
                    string fiche_number = "";
                    // The bank reference becomes the document number only when the item asks for
                    // it; otherwise DOC_NUMBER stays empty.
                    if (item.IsSendDocNumber)
                    {
                        fiche_number = item.Bankrefno;
                    }

                    var receiptStatus = item.ReceiptStatus;
                    string ErpPaymentSpecCode = "";
                    string ErpPaymentPlancode = "";
                    if (true)
                    {
                        // Payment spec and plan codes are always copied from the item; each is
                        // written to the lines only when non-empty.
                        ErpPaymentSpecCode = item.PaymentSpecCode;
                        ErpPaymentPlancode = item.PaymentPlanCode;
                    }

                    // The password comes from the User of a new Logic instance; Global.Login
                    // reuses an existing session if one is open.
                    Logic login = new Logic();
                    string pass = login.User.UserPass;
                    if (Helper.Global.Login(FirmNr, AppVersion, UserName, pass))
                    {
                        // By default the voucher has one line of type 70 against the bank account.
                        // The Hesap_Hareketi sync type switches to type 5 with two lines and no
                        // bank-account fields.
                        int loopcount = 1;
                        string trcode = "70";
                        bool b2b = false;

                        if (item.ErpSyncType == (int)ERPIntegrationSyncType.Hesap_Hareketi)
                        {
                            loopcount = 2;
                            trcode = "5";
                            b2b = true;
                        }

                        // Both lookups query the database. The customer lookup has no catch of its
                        // own, so a SQL failure aborts this item through the outer catch. The bank
                        // lookup logs its own errors and returns empty.
                        string ArpGlCode = GetCustomerGlCode(item.customerCode);
                        string bankGlCode = getBankGlCode(item.ErpBankCode);
                        // Creates a new ARAP voucher record from the shared application object
                        // before any field is set.
                        UnityObjects.Data voucher = Helper.Global.UnityApp.NewDataObject(UnityObjects.DataObjectType.doARAPVoucher);
                        voucher.New();
                        voucher.DataFields.FieldByName("INTERNAL_REFERENCE").Value = (object)null;
                        voucher.DataFields.FieldByName("TYPE").Value = trcode;
                        if (!string.IsNullOrEmpty(ArpGlCode))
                            voucher.DataFields.FieldByName("GL_CODE").Value = ArpGlCode;
                        voucher.DataFields.FieldByName("NUMBER").Value = "~";
                        // With a positive value date, DAYS is set and the header DATE moves
                        // forward by that many days. DATE_CREATED and every line DATE keep the
                        // original order date.
                        if (valorDate > 0)
                        {

                            DateTimeModel dateTimeModel = getDateString(valorDate, bufferDate, true);
                            voucher.DataFields.FieldByName("DAYS").Value = (object)valorDate;
                            voucher.DataFields.FieldByName("DATE").Value = (object)bufferDate.AddDays(valorDate);
                        }
                        else
                        {
                            voucher.DataFields.FieldByName("DATE").Value = (object)bufferDate;
                        }

                        voucher.DataFields.FieldByName("DOC_NUMBER").Value = fiche_number;
                        voucher.DataFields.FieldByName("TOTAL_CREDIT").Value = (object)null;
                        voucher.DataFields.FieldByName("TOTAL_DEBIT").Value = (object)null;
                        voucher.DataFields.FieldByName("RC_TOTAL_CREDIT").Value = (object)null;
                        voucher.DataFields.FieldByName("RC_TOTAL_DEBIT").Value = (object)null;
                        voucher.DataFields.FieldByName("NOTES1").Value = (object)(item.Customername + "/Sanal Pos Ödeme");
                        voucher.DataFields.FieldByName("NOTES2").Value = (object)Expdsc;
                        voucher.DataFields.FieldByName("DATE_CREATED").Value = (object)bufferDate;
                        voucher.DataFields.FieldByName("ARP_CODE").Value = (object)item.customerCode;
                        // In the two-line case no bank account is set on the header.
                        if (!b2b)
                            voucher.DataFields.FieldByName("BANKACC_CODE").Value = (object)item.ErpBankCode;
                        voucher.DataFields.FieldByName("TIME").Value = (object)time;
                        voucher.DataFields.FieldByName("AUXIL_CODE").Value = (object)item.Erpauxcilcode;
                        voucher.DataFields.FieldByName("AUTH_CODE").Value = (object)item.Erpauthcode;
                        if (!string.IsNullOrEmpty(item.Erpdepartmentcode))
                            voucher.DataFields.FieldByName("DEPARTMENT").Value = (object)item.Erpdepartmentcode;
                        if (!string.IsNullOrEmpty(item.Erpdivisioncode))
                            voucher.DataFields.FieldByName("DIVISION").Value = (object)item.Erpdivisioncode;
                        if (item.IsAffectRisk)
                            voucher.DataFields.FieldByName("AFFECT_RISK").Value = (object)"1";
                        voucher.DataFields.FieldByName("PROJECT_CODE").Value = (object)item.Erpprojectcode;
                        voucher.DataFields.FieldByName("SALESMAN_CODE").Value = (object)item.Erpsalesmancode;
                        voucher.DataFields.FieldByName("TOTAL_DEBIT").Value = (object)null;
                        // Builds one payment-list entry as hand-written JSON. The same text,
                        // wrapped in brackets, goes on every line; TOTAL carries the dot-formatted
                        // amount and both dates use dd.MM.yyyy.
                        StringBuilder paymentEntry = new StringBuilder();
                        paymentEntry.Append("{");
                        paymentEntry.Append("\"TRCODE\":\"" + trcode + "\",");
                        paymentEntry.Append("\"DATE\":\"" + dateDay + "\",");
                        paymentEntry.Append("\"MODULENR\":\"5\",");
                        paymentEntry.Append("\"SIGN\":\"1\",");
                        paymentEntry.Append("\"PROCDATE\":\"" + dateDay + "\",");
                        paymentEntry.Append("\"TOTAL\":\"" + lastamountStr + "\",");
                        paymentEntry.Append("\"TRRATE\":\"1\",");
                        paymentEntry.Append("\"DATA_REFERENCE\":\"0\",");
                        paymentEntry.Append("\"PAY_NO\":\"1\",");
                        paymentEntry.Append("\"DISCTRDELLIST\":\"0\"");
                        paymentEntry.Append("}");
                        var paymentlist = paymentEntry.ToString();


                        UnityObjects.Lines transactions = voucher.DataFields.FieldByName("TRANSACTIONS").Lines;
                        for (var i = 0; i < loopcount; i++)
                        {
                            transactions.AppendLine();
                            // Every field write in this loop targets the line just appended, at
                            // index Count - 1.
                            transactions[transactions.Count - 1].FieldByName("PAYMENT_LIST").Value =
                                "[" + paymentlist + "]";
                            if (!b2b)
                            {
                                transactions[transactions.Count - 1].FieldByName("BANKACC_CODE").Value =
                                    (object)item.ErpBankCode;
                                transactions[transactions.Count - 1].FieldByName("DEBIT").Value = (object)null;
                            }

                            string customerCodeArp = i == 1 ? item.ErpBankCode : item.customerCode;
                            transactions[transactions.Count - 1].FieldByName("ARP_CODE").Value =
                                (object)customerCodeArp;
                            transactions[transactions.Count - 1].FieldByName("CYPHCODE").Value = (object)null;
                            transactions[transactions.Count - 1].FieldByName("DATE").Value = (object)bufferDate;
                            transactions[transactions.Count - 1].FieldByName("AUTH_CODE").Value =
                                (object)item.Erpauthcode;
                            transactions[transactions.Count - 1].FieldByName("PROJECT_CODE").Value =
                                (object)item.Erpprojectcode;
                            transactions[transactions.Count - 1].FieldByName("SALESMAN_CODE").Value =
                                (object)item.Erpsalesmancode;
                            transactions[transactions.Count - 1].FieldByName("DOC_NUMBER").Value =
                                (object)fiche_number;
                            transactions[transactions.Count - 1].FieldByName("DESCRIPTION").Value =
                                (object)(item.Customername + "/Sanal Pos Ödeme");
                            // DESCRIPTION is set above and then overwritten here. With card-holder
                            // naming it becomes first and last name plus the installment text;
                            // otherwise it is the customer name, the fixed suffix and the
                            // installment text.
                            if (item.IsTransactionItemCardHolderName)
                            {
                                transactions[transactions.Count - 1].FieldByName("DESCRIPTION").Value =
                                    (object)(item.Firstname + " " + item.Lastname + "  " + Expdsc);
                            }
                            else
                            {
                                transactions[transactions.Count - 1].FieldByName("DESCRIPTION").Value =
                                    (object)(item.Customername + "/Sanal Pos Ödeme " +
                                             Expdsc);
                            }
                            if (item.IsAffectRisk)
                                transactions[transactions.Count - 1].FieldByName("AFFECT_RISK").Value =
                                    (object)"1";

                            // On the second line the ledger code is looked up again for the code
                            // used as that line's ARP code, and ArpGlCode keeps that value.
                            if (i == 1)
                            {
                                ArpGlCode = GetCustomerGlCode(customerCodeArp);
                            }
                            if (!string.IsNullOrEmpty(ArpGlCode))
                                transactions[transactions.Count - 1].FieldByName("GL_CODE1").Value =
                                    (object)ArpGlCode;
                            // A found bank ledger code is written to both GL_CODE2 and
                            // BANK_GL_CODE on every line.
                            if (!string.IsNullOrEmpty(bankGlCode))
                            {
                                transactions[transactions.Count - 1].FieldByName("GL_CODE2").Value =
                                    (object)bankGlCode;
                                transactions[transactions.Count - 1].FieldByName("BANK_GL_CODE").Value =
                                    (object)bankGlCode;
                            }

                            if (i == 0)
                            {
                                transactions[transactions.Count - 1].FieldByName("CREDIT").Value =
                                    (object)lastamountStr;
                            }
                            else
                            {
                                transactions[transactions.Count - 1].FieldByName("DEBIT").Value =
                                    (object)lastamountStr;
                            }

                            transactions[transactions.Count - 1].FieldByName("AMOUNT").Value = (object)lastamountStr;
                            transactions[transactions.Count - 1].FieldByName("VAT_RATE").Value = (object)null;
                            transactions[transactions.Count - 1].FieldByName("DISCOUNT_RATE").Value = (object)null;
                            transactions[transactions.Count - 1].FieldByName("DATE_CREATED").Value =
                                (object)bufferDate;
                            transactions[transactions.Count - 1].FieldByName("CREDIT_CARD_NO").Value =
                                (object)item.cardMask;
                            if (!string.IsNullOrEmpty(ErpPaymentSpecCode))
                                transactions[transactions.Count - 1].FieldByName("AUXIL_CODE").Value =
                                    ErpPaymentSpecCode;
                            if (!string.IsNullOrEmpty(ErpPaymentPlancode))
                                transactions[transactions.Count - 1].FieldByName("PAYMENT_CODE").Value =
                                    ErpPaymentPlancode;
                        }
                        // The whole item is serialized to the error log before posting, whatever
                        // the outcome.
                        LoggerManager.ErrorLog("Logo Aktarım Denemesi     = " + JsonConvert.SerializeObject(item));

                        string erpFisRefNo = "";
                        string errorCode = "";
                        string errorDesc = "";
                        string dbErrorDesc = "";
                        string fiche_name = "";
                        bool isSuccesfull = false;

                        int returnResult = -1;
                        // On success the new record's internal reference and assigned number are
                        // read back from the voucher; returnResult stays -1 otherwise.
                        if (voucher.Post())
                        {
                            returnResult = voucher.DataFields.FieldByName("INTERNAL_REFERENCE").Value;
                            fiche_name = voucher.DataFields.FieldByName("NUMBER").Value;
                            isSuccesfull = true;
                            erpFisRefNo = item.Ordercode;
                        }
                        else
                        {
                            // A nonzero ErrorCode takes priority. Otherwise the validation errors
                            // are concatenated without separators into dbErrorDesc.
                            if (voucher.ErrorCode != 0)
                            {
                                errorCode = voucher.ErrorCode.ToString();
                                errorDesc = voucher.ErrorDesc;
                                dbErrorDesc = voucher.DBErrorDesc;
                            }
                            else if (voucher.ValidateErrors.Count > 0)
                            {
                                string output = "";
                                for (int i = 0; i < voucher.ValidateErrors.Count; i++)
                                {
                                    output += voucher.ValidateErrors[i].Error;
                                }
                                dbErrorDesc = output;
                            }
                        }

                        // Reports the outcome of this order to the remote service for both success
                        // and failure, with the reference, error texts and slip number.
                        var res = CreditCardOperations.updateIntegrationFromApi(item.orderId, accessToken, serviceUrl, isSuccesfull, returnResult.ToString(), dbErrorDesc, errorCode, errorDesc, fiche_name);

                        if (!isSuccesfull)
                        {
                            LoggerManager.ErrorLog("ErrorCode = " + errorCode + "   ErrorDesc = " + errorDesc + "  DBErrorDesc = " + dbErrorDesc);
                        }
                        // ErrorDesc joins errorDesc and dbErrorDesc with a space, so a failure
                        // with only validation errors starts with a space.
                        result.Add(new IntegrationResultModel() { ErrorCode = errorCode.ToString(), ErrorDesc = errorDesc + " " + dbErrorDesc, IsSuccess = isSuccesfull, ReturnResult = returnResult.ToString(), DocumentId = fiche_name });
                    }
                    else
                    {
                        LoggerManager.ErrorLog("Login error.  firmNumber= " + FirmNr + "   AppVersion= = " + AppVersion + "  UserName= " + UserName);
                    }
                }
                catch (Exception ex)
                {
                    // Any exception for an item adds a failed entry holding only the message and
                    // moves on to the next item; this path sends no report to the remote service.
                    result.Add(new IntegrationResultModel() { ErrorCode = "", ErrorDesc = ex.Message, IsSuccess = false });
                    LoggerManager.ErrorLog(ex.ToString());
                }
            }
            return result;
        }

        /// <summary>
        /// Finds the ledger account code linked to a bank account card. It joins the firm's BANKACC
        /// table through CRDACREF rows with TRCODE 6 and TYP 8 to EMUHACC and returns MUHCODE of
        /// the first row. Empty input returns "" without a query, and any error is logged and also
        /// returns "".
        /// </summary>
        private string getBankGlCode(string bankCode)
        {
            try
            {
                if (string.IsNullOrEmpty(bankCode))
                    return "";

                UserConfig userConfig = AlvoDex.Services.AppOperationServices.getUserInformation();

                Dictionary<string, object> parameters = new Dictionary<string, object>();
                parameters.Add("@code", bankCode);
                // The firm number is zero-padded to three digits to form table names, e.g. firm 5
                // gives LG_005_BANKACC. Only the code itself is a bound parameter.
                string firmNr = userConfig.FirmNr.ToString("000");
                string query = @"SELECT CLCARD.CODE, CLCARD.DEFINITION_, EMUH.MUHCODE, EMUH.MUHDEFINITION_ FROM  LG_" + firmNr + "_BANKACC AS CLCARD " +
                                    @"LEFT OUTER JOIN (SELECT CRDACREF.CARDREF, EMUHACC.CODE AS MUHCODE, EMUHACC.DEFINITION_ AS MUHDEFINITION_ " +
                                    @"FROM LG_" + firmNr + "_CRDACREF AS CRDACREF" +
                                    @"
                                    FULL OUTER JOIN LG_" + firmNr + "_EMUHACC AS EMUHACC ON CRDACREF.ACCOUNTREF = EMUHACC.LOGICALREF                               " +
                                    @"WHERE (CRDACREF.TRCODE = 6 AND CRDACREF.TYP=8) ) AS EMUH ON CLCARD.LOGICALREF = EMUH.CARDREF  " +
                                    @"where CODE= @code";

                var query_result = sqlOperationService.ExecuteQuery(query, parameters);
                // No row gives an empty string. A null column also yields "", since DBNull's
                // ToString is empty and ToNullableString maps null to "".
                return query_result.Rows.Count > 0 ? query_result.Rows[0]["MUHCODE"].ToNullableString() : string.Empty;
            }
            catch (Exception ex)
            {
                LoggerManager.ErrorLog("getbankglcode error = " + ex.ToString());
            }
            return "";
        }
        /// <summary>
        /// The same lookup for a customer card, joining CLCARD through CRDACREF rows with TRCODE 5
        /// to EMUHACC. Empty input returns "", but query errors propagate to the caller.
        /// </summary>
        public string GetCustomerGlCode(string customerCode)
        {
            if (string.IsNullOrEmpty(customerCode))
                return "";

            UserConfig userConfig = AlvoDex.Services.AppOperationServices.getUserInformation();

            Dictionary<string, object> parameters = new Dictionary<string, object>();
            parameters.Add("@code", customerCode);
            string firmNr = userConfig.FirmNr.ToString("000");
            string query = @"SELECT CLCARD.CODE, CLCARD.DEFINITION_, EMUH.MUHCODE, EMUH.MUHDEFINITION_
                              FROM LG_" + firmNr + @"_CLCARD AS CLCARD LEFT OUTER 
                              JOIN (SELECT CRDACREF.CARDREF, EMUHACC.CODE AS MUHCODE, EMUHACC.DEFINITION_ AS MUHDEFINITION_
                               FROM lg_" + firmNr + @"_CRDACREF AS CRDACREF FULL OUTER
                               JOIN lg_" + firmNr + @"_EMUHACC AS EMUHACC ON CRDACREF.ACCOUNTREF = EMUHACC.LOGICALREF
                               WHERE (CRDACREF.TRCODE = 5)) AS EMUH ON CLCARD.LOGICALREF = EMUH.CARDREF where CODE=@code";

            var query_result = sqlOperationService.ExecuteQuery(query, parameters);
            return query_result.Rows.Count > 0 ? query_result.Rows[0]["MUHCODE"].ToNullableString() : string.Empty;
        }

    }
    /// <summary>
    /// Holds the three text forms built by getDateString: yeardateTimeZ as yyyy-MM-ddTHH:mm:ssZ,
    /// yeardate as dd.MM.yyyy, dateyear as yyyy.MM.dd.
    /// </summary>
    public class DateTimeModel
    {
        public string yeardateTimeZ { get; set; }
        public string yeardate { get; set; }
        public string dateyear { get; set; }
    }
}
