/*
 * Routes a client request by its detail type. A credit card request's JSON body becomes a list of
 * CreditCardPostModel, which is posted by the Dorlevel manager when the app name is "DORLEVEL" and
 * by CreditCartIntegrationManager otherwise, and the results come back as JSON text.
 */
using System;
using System.Collections.Generic;
using AlvoDex.Business.Abstract;
using AlvoDex.Business.Concrete;
using AlvoDex.Helper;
using AlvoDex.Integration.LogoIntegration.Abstract;
using AlvoDex.Integration.LogoIntegration.Concrete;
using AlvoDex.Integration.DorlevelIntegration.Abstract;
using AlvoDex.Integration.DorlevelIntegration.Concrete;
using AlvoDex.LogoApp.Models;
using AlvoDex.Model;
using AlvoDex.Model.ClientModels;
using AlvoDex.Model.Enums;
using AlvoDex.Model.Results;
using AlvoDex.Settings;
using NetOpenX50;
using Newtonsoft.Json;


namespace AlvoDex.Integration
{
    public class IntegrationRouter
    {
        /// <summary>
        /// Returns the serialized result list for credit card requests and "" for every other
        /// request type.
        /// </summary>
        public string routeIntegration(RequestFromClientModel request)
        {
            string retValue = "";
            try
            {
                // The app name is read before the switch, even for request types that never use
                // it.
                string logoApp = Logic.GetAppName();

                switch (request.requestDetailType)
                {
                    case IntegrationRequestTypes.creditCard:
                        {

                            // The body must be a JSON array of posting models; a deserialization
                            // error reaches the caller through the rethrow below.
                            var requestJson = Newtonsoft.Json.JsonConvert.DeserializeObject<List<CreditCardPostModel>>(request.requestBody);
                            // Every application name except "DORLEVEL" goes to
                            // CreditCartIntegrationManager. The result list is returned as
                            // serialized JSON.
                            if (logoApp != "DORLEVEL")
                            {
                                ICreditCartIntegrationService creditCartIntegrationService = new CreditCartIntegrationManager();
                                retValue = JsonConvert.SerializeObject(creditCartIntegrationService.postCreditCart(requestJson, request.accessToken, request.serviceUrl));
                            }
                            else
                            {
                                IDorlevelCreditCardIntegrationService creditCartIntegrationService = new DorlevelCreditCardIntegrationManager();
                                retValue = JsonConvert.SerializeObject(creditCartIntegrationService.postCreditCart(requestJson, request.accessToken, request.serviceUrl));
                            }

                        }
                        break;
                    default:
                        break;
                }

                return retValue;
            }
            catch (Exception)
            {
                // The bare throw keeps the original stack trace, so this catch passes every
                // exception on unchanged.
                throw;
            }
        }
    }
}
