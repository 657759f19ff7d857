/*
 * Reports one order's integration outcome back to the remote service and turns the reply into a
 * success or error result. It builds an IntegrationApiModel and posts it as JSON, with a bearer
 * token, to serviceUrl + "/integration/afterIntegrationOrder". The Dorlevel credit card manager
 * calls it once after each posted item.
 */
using RestSharp;
using System;
using AlvoDex.Integration.LogoIntegration.Concrete;
using AlvoDex.Model;
using AlvoDex.Model.Results;
using Newtonsoft.Json;
using AlvoDex.Business.Concrete;
using System.Net;

namespace AlvoDex.Integration
{
    public class CreditCardOperations
    {
        public static IResult updateIntegrationFromApi(int orderId, string accessToken, string serviceUrl, bool isSuccess, string ReturnResult, string DBErrorDesc, string ErrorCode, string ErrorDesc, string ErpFisNo)
        {
            // ErrorDesc joins the two descriptions with one space, so two empty inputs give " "
            // and ("", "x") gives " x".
            IntegrationApiModel integrationApiModel = new IntegrationApiModel()
            {
                ErrorCode = ErrorCode,
                ReturnResult = ReturnResult,
                ErrorDesc=ErrorDesc+' '+DBErrorDesc,
                IsSuccessful = isSuccess,
                Orderid = orderId,
                ErpFisNo=ErpFisNo
            };

            var client = new RestClient();
            // A timeout of -1 sets no time limit, so the batch loop that calls this waits as long
            // as the server takes to answer.
            client.Timeout = -1;
            var request = new RestRequest(serviceUrl + "/integration/afterIntegrationOrder", Method.POST);
            request.AddHeader("Authorization", "Bearer " + accessToken);
            request.AddHeader("Content-Type", "application/json");
            // This setting is process-wide: it changes the TLS versions for every later connection
            // made through ServicePointManager, not just this request.
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
            var body = JsonConvert.SerializeObject(integrationApiModel);
            request.AddParameter("application/json", body, ParameterType.RequestBody);
            IRestResponse response = client.Execute(request);
            string ResJson = response.Content;
            // On a non-200 status the transport error message, or else the status code and body, is returned. On 200 the body's
            // isSuccess flag decides the result.
            if (response.StatusCode == HttpStatusCode.OK)
            {
                // A 200 body is read for its isSuccess and message fields, and message becomes the
                // error text when isSuccess is false.
                var result = Newtonsoft.Json.JsonConvert.DeserializeObject<IntegrationApiResult>(ResJson);
                if (result.isSuccess)
                {
                    return new SuccessResult();
                }
                else
                {
                    return new ErrorResult(result.message);
                }
            }
            else
            {
                // ErrorMessage is filled when the request fails in transport; otherwise the text
                // is the numeric status and body, e.g. "500 " followed by the body.
                return new ErrorResult(response.ErrorMessage ?? ((int)response.StatusCode + " " + response.Content));
            }

        }
    }
}
