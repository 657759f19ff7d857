using System;
using System.Collections.Generic;
using System.Diagnostics;
using Newtonsoft.Json;
using AlvoDex.Business.Abstract;
using AlvoDex.Helper;
using AlvoDex.Integration;
using AlvoDex.LogoApp.Models;
using AlvoDex.Model.ClientModels;
using AlvoDex.Model.Enums;
using AlvoDex.Services;

namespace AlvoDex.Business.Concrete
{
    /// <summary>
    /// Routes each request of the collection client (RequestFromClientModel JSON) to its manager by
    /// requestType and wraps the result in a ResponseToClient. An empty body or an unknown type
    /// answers isSuccess false with a message; an exception is logged and answered with its message.
    /// </summary>
    public class AppHelperManager : IAppHelperService
    {
        private readonly Logic logic = new Logic();

        public ResponseToClient RouteJavascriptCall(string request)
        {
            var response = new ResponseToClient { isSuccess = true };
            try
            {
                var clientRequest = JsonConvert.DeserializeObject<RequestFromClientModel>(request ?? "");
                if (clientRequest == null)
                {
                    response.isSuccess = false;
                    response.message = "İstek boş.";
                    return response;
                }
                response.requestType = clientRequest.requestType;
                var isDorlevel = Logic.GetAppName() == AppNames.DORLEVEL;
                switch (clientRequest.requestType)
                {
                    case RequestTypes.openLinkListCustomerForm:
                    case RequestTypes.getCustomerInfo:
                        response.data = new CustomerManager().OpenCustomerForm();
                        break;
                    case RequestTypes.selectLinkListGroupCodes:
                        response.data = JsonConvert.SerializeObject(new CustomerManager().SelectGroupCodes());
                        break;
                    case RequestTypes.selectDepartmentList:
                        response.data = SelectDepartment();
                        break;
                    case RequestTypes.selectDivisionList:
                        response.data = SelectDivision();
                        break;
                    case RequestTypes.selectCustomerListByFilter:
                        var customers = new CustomerManager().SelectSheetPaymentCustomers(JsonConvert.DeserializeObject<CustomerSelectModel>(clientRequest.requestBody));
                        response.isSuccess = customers.isSuccess;
                        response.data = customers.Data;
                        break;
                    case RequestTypes.openFormByParameter:
                        var form = JsonConvert.DeserializeObject<HostExecutionReq>(clientRequest.requestBody);
                        AppHelper.ModeTypes? mode = Enum.TryParse(form.mode, out AppHelper.ModeTypes parsed) ? parsed : (AppHelper.ModeTypes?)null;
                        response.data = isDorlevel
                            ? AppHelper.Instance().OpenDorlevelForm(form.formId, form.refId, mode, JsonConvert.DeserializeObject<List<string>>(form.content ?? "null"))
                            : AppHelper.Instance().OpenForm(form.formId, mode, form.refId ?? "0");
                        break;
                    case RequestTypes.getDefaultInformation:
                        response.data = SelectDefaultInformation();
                        break;
                    case RequestTypes.getLicenceKey:
                        response.data = isDorlevel ? ConfigHelpers.GetLicenseKey_Dorlevel() : ConfigHelpers.GetLicenseKey();
                        break;
                    case RequestTypes.getClientInfo:
                        var user = AppHelper.Instance().GetUserConfig();
                        response.data = JsonConvert.SerializeObject(new
                        {
                            erpType = Logic.GetAppName(),
                            alvoDexVersion = FileVersionInfo.GetVersionInfo(GetType().Assembly.Location).FileVersion,
                            desktopAppVersion = user?.AppVersion,
                            firmNr = user?.FirmNr,
                            userName = user?.UserName
                        });
                        break;
                    case RequestTypes.exitApp:
                        logic.CloseWindow();
                        break;
                    case RequestTypes.integration:
                    case RequestTypes.singleIntegration:
                        response.data = new IntegrationRouter().routeIntegration(clientRequest);
                        break;
                    case RequestTypes.openErpBankList:
                        response.data = new BankManager().OpenBanklForm(clientRequest.requestDetailType == ErpSyncTypes.receipt);
                        break;
                    case RequestTypes.selectCurrencyList:
                        response.data = SelectList(isDorlevel
                            ? "SELECT SIRA as value, ISIM as label FROM DORLEVEL..KUR"
                            : "SELECT CURTYPE as value, CURCODE as label FROM L_CURRENCYLIST WHERE FIRMNR = @firmNr");
                        break;
                    case RequestTypes.selectErpParameterList:
                        response.data = JsonConvert.SerializeObject(new ParameterManager().selectErpParameterSelectList());
                        break;
                    case RequestTypes.selectContractList:
                        response.data = new BankManager().SelectContractList();
                        break;
                    case RequestTypes.runSqlFromParameter:
                        response.data = new SqlGeneratorManager().RunSqlFromParameter(clientRequest.requestBody);
                        break;
                    default:
                        response.isSuccess = false;
                        response.message = "Tanımsız istek tipi: " + clientRequest.requestType;
                        break;
                }
            }
            catch (Exception ex)
            {
                LoggerManager.ErrorLog(ex.ToString());
                response.isSuccess = false;
                response.message = ex.Message;
            }
            return response;
        }

        /// <summary>
        /// Tiger's departments of the firm as {value, label} rows.
        /// </summary>
        public string SelectDepartment() => SelectList("SELECT NR as value, NAME as label FROM L_CAPIDEPT WHERE FIRMNR = @firmNr");

        /// <summary>
        /// Tiger's divisions (branches) of the firm as {value, label} rows.
        /// </summary>
        public string SelectDivision() => SelectList("SELECT NR as value, NAME as label FROM L_CAPIDIV WHERE FIRMNR = @firmNr");

        /// <summary>
        /// The firm the plug-in works for: Tiger's firm card, or the host's user and firm for Dorlevel.
        /// </summary>
        public string SelectDefaultInformation()
        {
            if (Logic.GetAppName() == AppNames.DORLEVEL)
                return JsonConvert.SerializeObject(AppHelper.Instance().GetUserConfig());
            return JsonConvert.SerializeObject(logic.CapiFirm);
        }

        private static string SelectList(string query)
        {
            var parameters = new Dictionary<string, object> { { "@firmNr", AppOperationServices.getUserInformation().FirmNr } };
            return JsonConvert.SerializeObject(new SqlOperationManager().ExecuteQuery(query, parameters));
        }
    }
}
