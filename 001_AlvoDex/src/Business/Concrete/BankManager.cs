using System.Collections.Generic;
using System.Data;
using Newtonsoft.Json;
using AlvoDex.Business.Abstract;
using AlvoDex.LogoApp.Models;
using AlvoDex.Model.ClientModels;
using AlvoDex.Model.Enums;
using AlvoDex.Services;

namespace AlvoDex.Business.Concrete
{
    /// <summary>
    /// Lets the user pick the account a collection is posted to, in the ERP's own list. Tiger posts
    /// to a bank account; Dorlevel receipts go to a bank, its cash and quick collections to a cash
    /// register. The picked account comes back as CustomerModel JSON (code and description).
    /// </summary>
    public class BankManager : IBankService
    {
        private const string TigerBankAccountFormId = "1537";

        public string OpenBanklForm(bool isReceipt)
        {
            var account = new CustomerModel();
            if (Logic.GetAppName() == AppNames.DORLEVEL)
            {
                account.code = OpenDorlevelLookUp(isReceipt ? "BANKA" : "KASA", isReceipt ? "Banka Rehber" : "Kasa Rehber");
                return JsonConvert.SerializeObject(account);
            }
            var picked = JsonConvert.DeserializeObject<ErpHostedResponse>(AppHelper.Instance().OpenForm(TigerBankAccountFormId, AppHelper.ModeTypes.check));
            if (picked?.checkedIds != null && picked.checkedIds.Count > 0)
            {
                var firmNr = AppOperationServices.getUserInformation().FirmNr.ToString("000");
                var parameters = new Dictionary<string, object> { { "@ref", picked.checkedIds[0] } };
                DataTable dt = new SqlOperationManager().ExecuteQuery("SELECT CODE, DEFINITION_ FROM LG_" + firmNr + "_BANKACC WHERE LOGICALREF = @ref", parameters);
                if (dt.Rows.Count > 0)
                {
                    account.code = dt.Rows[0]["CODE"].ToString();
                    account.description = dt.Rows[0]["DEFINITION_"].ToString();
                }
            }
            return JsonConvert.SerializeObject(account);
        }

        /// <summary>
        /// Dorlevel's contract lookup; the picked contract code, "" when none is picked.
        /// </summary>
        public string SelectContractList() => OpenDorlevelLookUp("SOZLESME", "Sözleşme Rehber");

        private static string OpenDorlevelLookUp(string viewName, string caption)
        {
            var lookUp = new DorlevelNetLookUp { ViewName = viewName, LookUpCation = caption, ReturnIndex = 1 };
            lookUp.LookUpFields.Add(new DorlevelLookUpFields { FieldCaption = "Kod", FieldName = "KOD", FieldType = 1 });
            lookUp.LookUpFields.Add(new DorlevelLookUpFields { FieldCaption = "Açıklama", FieldName = "ACIKLAMA", FieldType = 1 });
            var picked = JsonConvert.DeserializeObject<ErpHostedDorlevelResponse>(AppHelper.Instance().OpenLookUp(lookUp));
            return string.IsNullOrEmpty(picked?.result_Data) || picked.result_Data == "0" ? "" : System.Net.WebUtility.UrlDecode(picked.result_Data);
        }
    }
}
