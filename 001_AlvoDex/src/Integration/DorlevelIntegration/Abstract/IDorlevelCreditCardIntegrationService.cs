/*
 * Contract for the DORLEVEL-side credit card integration: posting a batch of card payments with an
 * access token and service URL, and sending one order's outcome, error details and ErpFisNo back
 * through the API.
 */
using System.Collections.Generic;
using AlvoDex.Model;
using AlvoDex.Model.Results;

namespace AlvoDex.Integration.DorlevelIntegration.Abstract
{
    public interface IDorlevelCreditCardIntegrationService
    {
        List<IntegrationResultModel> postCreditCart(List<CreditCardPostModel> creditCardPostModel, string accessToken, string serviceUrl);
        IResult updateIntegrationFromApi(int orderId, string accessToken, string serviceUrl, bool isSuccess, string ReturnResult, string DBErrorDesc, string ErrorCode, string ErrorDesc, string ErpFisNo);
    }
}
