/*
 * Sends log messages from the app to a remote API over HTTP. Both methods wrap the text in an
 * ErrorModel, serialize it with Json.NET and post it to a path under the given base URL. When no
 * URL is passed they fall back to defaultServiceUrl. ErrorLog posts to the error path and InfoLog
 * to the info path, and neither passes the response back to the caller.
 */
using Newtonsoft.Json;
using RestSharp;
using AlvoDex.Business.Abstract;
using AlvoDex.Model;
using System.Net.Http;
using System.Threading.Tasks;

namespace AlvoDex.Business.Concrete
{
    public static class LoggerManager
    {

        /// <summary>
        /// Public and mutable, so any code can change the target of every later call that omits a
        /// URL.
        /// </summary>
        public static string defaultServiceUrl = "https://collection-api.example/etahsilatapi/api/v1";
        public static void ErrorLog(string errorMessage,string _serviceUrl=null)
        {
            if (string.IsNullOrEmpty(_serviceUrl))
            {
                _serviceUrl = defaultServiceUrl;
            }
            var parameters = new ErrorModel
            {
                ErrorMessage = errorMessage
            };


            var client = new RestClient();
            client.Timeout = -1;
            var request = new RestRequest(_serviceUrl + "/error/error-log-from-app", Method.POST);
            request.AddHeader("Content-Type", "application/json");
            var body = JsonConvert.SerializeObject(parameters);
            request.AddParameter("application/json", body, ParameterType.RequestBody);
            IRestResponse response = client.Execute(request);
            var content = response.Content;
        }



        /// <summary>
        /// Contains no await, so the post runs on the caller's thread and the Task is already
        /// complete when it is returned.
        /// </summary>
        public static async Task InfoLog(string message, string _serviceUrl = null)
        {
            if (string.IsNullOrEmpty(_serviceUrl))
            {
                _serviceUrl = defaultServiceUrl;
            }
            var parameters = new ErrorModel
            {
                ErrorMessage = message
            };


            var client = new RestClient();
            client.Timeout = -1;
            // This is a process-wide static, so the TLS 1.1 and 1.2 choice applies to every later
            // HTTPS connection in the app, including those made by ErrorLog.
            System.Net.ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.Tls11 | System.Net.SecurityProtocolType.Tls12;
            var request = new RestRequest(_serviceUrl + "/error/info-log-from-app", Method.POST);
            request.AddHeader("Content-Type", "application/json");
            var body = JsonConvert.SerializeObject(parameters);
            request.AddParameter("application/json", body, ParameterType.RequestBody);
            IRestResponse response = client.Execute(request);
            var content = response.Content;
        }

    }
}
