/*
 * Keeps per-call context. InitService stores the task parameters and pulls the query manager and
 * auth item from them, so derived services call it before using Auth.
 */
using TalroVia.Helpers;
using TalroVia.Interfaces;
using TalroVia.Models;

namespace TalroVia.Services
{
    public class BaseService:IBaseService
    {
        public QueryManager Query { get; set; }
        public TaskParams Params { get; set; }
        public OAuthItem Auth { get; set; }

        public BaseService()
        {
        }
        public virtual void InitService(TaskParams taskParams)
        {
            Params = taskParams;
            Query = Params.Get("query");
            Auth = Params.Get("auth");
        }
    }
}
