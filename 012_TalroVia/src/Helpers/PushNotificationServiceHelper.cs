/*
 * Sends subscription, unsubscription and notification requests to a remote push-notification
 * service over HTTP, and checks whether that service answers. Each method builds its own
 * HttpClient from the address given by GetServiceAddress and blocks on `.Result` instead of
 * awaiting. The three request methods send a clientId header taken from the request and a
 * clientSecret header from the class constant, and exchange JSON through NtMblJSonSerializer. A
 * non-success HTTP status, or a reply whose Success flag is false, becomes a plain Exception. The
 * shared instance is reached through Self.
 */
using System;
using System.IO.Compression;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using Dapper;
using Microsoft.Data.SqlClient;
using NetOpenX.Rest.Core.Helper;
using TalroVia.Attributes;
using TalroVia.Models;
using TalroVia.Models.PushNotificaiton;


namespace TalroVia.Helpers
{
    public class PushNotificationServiceHelper
    {
        #region Singelton
        /// <summary>
        /// Backing field for Self, created on first access. The constructor stays public, so other
        /// instances can still be made directly.
        /// </summary>
        private static PushNotificationServiceHelper pnsh;

        public static PushNotificationServiceHelper Self
        {
            get
            {
                // Double-checked locking. The outer check skips the lock once the instance exists.
                // The inner check stops two threads that both passed the outer check from each
                // creating an instance.
                if (pnsh == null)
                { lock (lockMe) { if (pnsh == null) { pnsh = new PushNotificationServiceHelper(); } } }
                return pnsh;
            }
        }

        public PushNotificationServiceHelper()
        {

        }
        /// <summary>
        /// A static initializer runs before any static member is used, so this lock object already
        /// exists when Self first locks on it.
        /// </summary>
        static object lockMe = new object();
        #endregion
        #region fields

        static readonly string _ClientSecret = "YOUR_CLIENT_SECRET";
        const string cns_PushNotificationServiceAddress = "https://notifications.example";
        #endregion
        /// <summary>
        /// A configured address overrides the built-in constant. Callers append paths that start
        /// with "/" directly to the returned string.
        /// </summary>
        public string GetServiceAddress()
        {
            if (ServiceParamManager.Self.Param.PushNotificationServiceAddress.isAssigned())
            {
                return ServiceParamManager.Self.Param.PushNotificationServiceAddress;
            }
            else
            {
                return cns_PushNotificationServiceAddress;
            }
        }

        /// <summary>
        /// Returns true only when a GET on the diagnose path comes back with a 2xx status. Any
        /// exception, such as an unreachable host or a timeout, is swallowed and reported as false.
        /// No Timeout is set here, so the HttpClient default applies.
        /// </summary>
        public bool ServiceHealthCheck()
        {
            var result = false;
            using (var client = new HttpClient())
            {
                var url = GetServiceAddress() + "/api/diagnose/";

                var responseString = string.Empty;

                try
                {
                    var response = client.GetAsync(url).Result;
                    if (response.IsSuccessStatusCode)
                    {
                        result = true;
                    }
                }
                catch (Exception)
                {
                    result = false;
                }

            }
            return result;
        }
        public PushNotifSubscriptionResponse Subscribe(PushNotifSubscriptionRequest request)
        {
            var result = "";

            var clnId = request.ClientId;
            var clnSecret = _ClientSecret;

            HttpClientHandler handler = new HttpClientHandler();
            using var httpClient = new HttpClient(handler);

            // If the 3-second limit expires, the blocking `.Result` below throws instead of
            // returning a response.
            httpClient.Timeout = TimeSpan.FromSeconds(3);
            // BaseAddress holds the full endpoint and is then passed as the request URI itself.
            httpClient.BaseAddress = new Uri(GetServiceAddress() + "/api/v1.0/subscription/subscribe/");

            // A null ClientId is sent as an empty header value rather than leaving the header out.
            httpClient.DefaultRequestHeaders.Add("clientId", clnId ?? "");
            httpClient.DefaultRequestHeaders.Add("clientSecret", clnSecret ?? "");

            // The whole request object, ClientId included, is serialized as the UTF-8 JSON body.
            using (var response = httpClient.PostAsync(httpClient.BaseAddress, new StringContent(NtMblJSonSerializer<PushNotifSubscriptionRequest>.Serialize(request), Encoding.UTF8, "application/json")).Result)
            {
                if (response.IsSuccessStatusCode)
                {
                    var apiResult = response.Content.ReadAsStringAsync().Result;
                    var jResult = NtMblJSonSerializer<PushNotifSubscriptionResponse>.DeSerialize(apiResult);
                    // The service can answer 2xx and still refuse. In that case every returned
                    // message is joined, one per line, into the exception text.
                    if (!jResult.Success)
                    {
                        var mesage = "";
                        foreach (var m in jResult.Message)
                        {
                            mesage += $"Code: {m.Code}, Message: {m.MessageText}, Type: {m.Type}, UId: {m.UId} {Environment.NewLine}";
                        }
                        throw new Exception("Subscription request is unsuccessful. Messages : " + mesage);
                    }
                    return jResult;

                }
                else
                {
                    // On a non-2xx status the body is not read, so only the status code reaches
                    // the caller.
                    throw new Exception($"Subscription request is unsuccessful. Response Code : {response.StatusCode}");
                }
            }
        }
        public PushNotifUnsubscriptionResponse Unsubscribe(PushNotifUnsubscriptionRequest request)
        {

            var result = "";

            var clnId = request.ClientId;
            var clnSecret = _ClientSecret;

            HttpClientHandler handler = new HttpClientHandler();
            using var httpClient = new HttpClient(handler);
            httpClient.Timeout = TimeSpan.FromSeconds(3);
            // Unsubscribe sends a DELETE with no body. The subscription is identified only by
            // appId and userId in the query string.
            httpClient.BaseAddress = new Uri($"{GetServiceAddress()}/api/v1.0/subscription/unsubscribe/?appId={request.AppId}&userId={request.UserId}");

            httpClient.DefaultRequestHeaders.Add("clientId", clnId ?? "");
            httpClient.DefaultRequestHeaders.Add("clientSecret", clnSecret ?? "");

            using (var response = httpClient.DeleteAsync(httpClient.BaseAddress).Result)
            {
                if (response.IsSuccessStatusCode)
                {
                    var apiResult = response.Content.ReadAsStringAsync().Result;
                    var jResult = NtMblJSonSerializer<PushNotifUnsubscriptionResponse>.DeSerialize(apiResult);
                    if (!jResult.Success)
                    {
                        var mesage = "";
                        foreach (var m in jResult.Message)
                        {
                            mesage += $"Code: {m.Code}, Message: {m.MessageText}, Type: {m.Type}, UId: {m.UId} {Environment.NewLine}";
                        }
                        throw new Exception("Unsubscription request is unsuccessful. Messages : " + mesage);
                    }
                    return jResult;

                }
                else
                {
                    throw new Exception($"Unsubscription request is unsuccessful. Response Code : {response.StatusCode}");
                }
            }
        }

        /// <summary>
        /// Unlike Subscribe and Unsubscribe, no Timeout is set, so the HttpClient default applies.
        /// The outgoing JSON and both failure paths are written to LogMe before anything is thrown.
        /// </summary>
        public PushNotifNotificationResponse Notification(PushNotifNotificationRequest request)
        {

            var result = "";

            var clnId = request.ClientId;
            var clnSecret = _ClientSecret;

            HttpClientHandler handler = new HttpClientHandler();

            using var httpClient = new HttpClient(handler);
            httpClient.BaseAddress = new Uri(GetServiceAddress() + "/api/v1.0/notification/");

            httpClient.DefaultRequestHeaders.Add("clientId", clnId ?? "");
            httpClient.DefaultRequestHeaders.Add("clientSecret", clnSecret ?? "");

            LogMe.Add("Send Notification: " + NtMblJSonSerializer<PushNotifNotificationRequest>.Serialize(request), LogType.Info);

            // The request is serialized a second time here for the body, separately from the copy
            // logged above.
            using (var response = httpClient.PostAsync(httpClient.BaseAddress, new StringContent(NtMblJSonSerializer<PushNotifNotificationRequest>.Serialize(request), Encoding.UTF8, "application/json")).Result)
            {
                if (response.IsSuccessStatusCode)
                {
                    // Success is logged as soon as the status is 2xx, before the reply's own
                    // Success flag is checked below.
                    LogMe.Add("Notification send successfully",LogType.Info);
                    var apiResult = response.Content.ReadAsStringAsync().Result;
                    var jResult = NtMblJSonSerializer<PushNotifNotificationResponse>.DeSerialize(apiResult);
                    if (!jResult.Success)
                    {
                        var mesage = "";
                        foreach (var m in jResult.Message)
                        {
                            mesage += $"Code: {m.Code}, Message: {m.MessageText}, Type: {m.Type}, UId: {m.UId} {Environment.NewLine}";
                        }
                        LogMe.Add("Notification request is unsuccessful. Messages : " + mesage, LogType.Error);
                        throw new Exception("Notification request is unsuccessful. Messages : " + mesage);
                    }
                    return jResult;

                }
                else
                {
                    LogMe.Add($"Notification request is unsuccessful. Response Code : {response.StatusCode}", LogType.Error);
                    throw new Exception($"Notification request is unsuccessful. Response Code : {response.StatusCode}");
                }
            }
        }


    }
}
