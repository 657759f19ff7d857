using Newtonsoft.Json;
using RestSharp;
using AlvoDex.Business.Abstract;

namespace AlvoDex.Business.Concrete
{
    /// <summary>
    /// Posts JSON to a method of the collection service and returns the answer's body; "" when
    /// the service can't be reached.
    /// </summary>
    public class ApiOperationManager : IApiOperationService
    {
        public string ApiPost(object parameters, string method, string _serviceUrl = null)
        {
            if (string.IsNullOrEmpty(_serviceUrl))
            {
                _serviceUrl = LoggerManager.defaultServiceUrl;
            }
            var client = new RestClient();
            client.Timeout = -1;
            var request = new RestRequest(_serviceUrl + method, Method.POST);
            request.AddHeader("Content-Type", "application/json");
            request.AddParameter("application/json", JsonConvert.SerializeObject(parameters), ParameterType.RequestBody);
            return client.Execute(request).Content;
        }
    }
}
