/*
 * Contract for posting an object to a named API method, optionally at another base URL.
 */
namespace AlvoDex.Business.Abstract
{
    public interface IApiOperationService
    {
        string ApiPost(object parameters, string method, string _serviceUrl = null);
    }
}
