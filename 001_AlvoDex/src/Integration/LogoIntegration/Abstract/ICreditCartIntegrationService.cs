/*
 * Contract for posting a batch of credit card payments with an access token and service URL, which
 * returns a list of integration results.
 */
using System.Collections.Generic;
using AlvoDex.Model;

namespace AlvoDex.Integration.LogoIntegration.Abstract
{
    public interface ICreditCartIntegrationService
    {
        List<IntegrationResultModel> postCreditCart(List<CreditCardPostModel> creditCardPostModel, string accessToken, string serviceUrl);
    }
}
