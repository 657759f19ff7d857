/*
 * Contract for routing a JavaScript request string to a client response, plus lookups that return
 * department, division and default information as strings.
 */
using Newtonsoft.Json;
using AlvoDex.Model;
using AlvoDex.Model.ClientModels;

namespace AlvoDex.Business.Abstract
{
    public interface IAppHelperService
    {
        ResponseToClient RouteJavascriptCall(string request);
        string SelectDepartment();
        string SelectDivision();
        string SelectDefaultInformation();
    }
}
