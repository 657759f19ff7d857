using System;
using AlvoDex.Model.Enums;

namespace AlvoDex.Model
{
    /// <summary>
    /// One collection taken by the virtual POS, as the collection service sends it for posting.
    /// </summary>
    public class CreditCardPostModel
    {
        public int orderId { get; set; }
        public string Ordercode { get; set; }
        public DateTime OrderDate { get; set; }
        public int? Valordate { get; set; }
        public string Lastamount { get; set; }
        public int installment { get; set; }
        public bool isinstallmentrefraction { get; set; }
        public int ErpSyncType { get; set; }
        public string customerCode { get; set; }
        public string Customername { get; set; }
        public string Firstname { get; set; }
        public string Lastname { get; set; }
        public string cardMask { get; set; }
        public string Bankrefno { get; set; }
        public bool IsSendDocNumber { get; set; }
        public int ReceiptStatus { get; set; }
        public string ErpBankCode { get; set; }
        public bool? Isbanktoaccount { get; set; }
        public string PaymentSpecCode { get; set; }
        public string PaymentPlanCode { get; set; }
        public string Erpauxcilcode { get; set; }
        public string Erpauthcode { get; set; }
        public string Erpdepartmentcode { get; set; }
        public string Erpdivisioncode { get; set; }
        public string Erpprojectcode { get; set; }
        public string Erpsalesmancode { get; set; }
        public string Erpreferencecode { get; set; }
        public string Erpdocumentserialcode { get; set; }
        public string erpcontractcode { get; set; }
        public bool IsAffectRisk { get; set; }
        public bool IsTransactionItemCardHolderName { get; set; }
        public bool IsCustomerSalesmanCode { get; set; }
        public bool IsCustomerProjectCode { get; set; }
        public string CustomerProjectCodeColumn { get; set; }
        public bool? Isexchangeon { get; set; }
        public int? Erpexchangetypeno { get; set; }
        public string Erpexchangetype { get; set; }
        public string Erpexchangesymbol { get; set; }
    }

    public class IntegrationResultModel
    {
        public bool IsSuccess { get; set; }
        public string ErrorCode { get; set; }
        public string ErrorDesc { get; set; }
        public string ReturnResult { get; set; }
        public string DocumentId { get; set; }
    }

    /// <summary>
    /// Values follow ErpSyncTypes; an account movement is the virement.
    /// </summary>
    public enum ERPIntegrationSyncType
    {
        Hesap_Hareketi = ErpSyncTypes.virement
    }

    public class ErrorModel
    {
        public string ErrorMessage { get; set; }
    }

    /// <summary>
    /// The collection service's answer to a user match.
    /// </summary>
    public class Result
    {
        public bool Success { get; set; }
        public string Message { get; set; }
        public ErrorScope ErrorScope { get; set; }
    }

    public enum ConnectionType
    {
        CloudLogoDesktopApp = 1
    }
}
