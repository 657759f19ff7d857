/*
 * Builds the OWIN pipeline: each request goes through DorlevelMiddleware, then
 * OwinCrossMiddleware, then Web API. Web API gets attribute routes plus a conventional
 * api/{controller}/{action}/{param} route. It also gets a JSON formatter that uses a shared date
 * format and skips object cycles, and a logger that sends unhandled exceptions to the Utils
 * exception log.
 */
using Microsoft.Owin;
using Owin;
using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Formatting;
using System.Threading.Tasks;
using System.Web;
using System.Web.Http;
using System.Web.Http.ExceptionHandling;
using System.Web.Http.Owin;
using System.Web.Http.Results;

namespace MelvoVio
{
    class Startup
    {
        public void Configuration(IAppBuilder appBuilder)
        {
            // Registration order is execution order, so this runs first and the CORS middleware
            // wraps everything after it.
            appBuilder.Use(typeof(DorlevelMiddleware));

            appBuilder.Use(typeof(OwinCrossMiddleware));

            HttpConfiguration httpConfig = new HttpConfiguration();

            // Replace, rather than Add, leaves this as the only exception logger. Its output
            // reaches log_exception.txt only when SaveLog and SaveExceptionLog are both set.
            httpConfig.Services.Replace(typeof(IExceptionLogger), new UnhandledExceptionLogger());

            httpConfig.MapHttpAttributeRoutes();

            //WebApiConfig
            var jsonFormatter = httpConfig.Formatters.OfType<JsonMediaTypeFormatter>().First();

            jsonFormatter.SerializerSettings.DateFormatString = BriraRia.UtiliyExtentions.DateFormatString;

            // Circular references are left out during serialization instead of throwing.
            jsonFormatter.SerializerSettings.ReferenceLoopHandling = Newtonsoft.Json.ReferenceLoopHandling.Ignore;

            // Because param is optional, both api/a/b and api/a/b/c match this route.
            httpConfig.Routes.MapHttpRoute(name: "DefaultApi", routeTemplate: "api/{controller}/{action}/{param}", defaults: new { param = RouteParameter.Optional });

            appBuilder.UseWebApi(httpConfig);
        }

        public class UnhandledExceptionLogger : ExceptionLogger
        {
            public override void Log(ExceptionLoggerContext context)
            {
                string exception = context.Exception.ToString();
                Utils.Log("Global Exception: " + exception, LogType.ExceptionLog);
            }
        }

        public class DorlevelMiddleware : OwinMiddleware
        {
            public DorlevelMiddleware(OwinMiddleware next) : base(next)
            {
            }

            public override async Task Invoke(IOwinContext context)
            {
                // Passes each request on to the next component unchanged.
                await Next.Invoke(context);
            }
        }

        public class OwinCrossMiddleware : OwinMiddleware
        {
            public OwinCrossMiddleware(OwinMiddleware next)
                : base(next)
            {

            }

            public override async Task Invoke(IOwinContext context)
            {
                var request = context.Request;
                var response = context.Response;

                // cross-origin request, or CORS preflight request
                response.OnSendingHeaders(state =>
                {
                    var theResponse = (IOwinResponse)state;

                    // A header is added only when it is absent, so values a controller has already
                    // set are kept.
                    if (!theResponse.Headers.ContainsKey("Access-Control-Allow-Origin"))
                    {
                        theResponse.Headers.Add("Access-Control-Allow-Origin", new[] { "*" });
                    }

                    if (!theResponse.Headers.ContainsKey("Access-Control-Allow-Headers"))
                    {
                        theResponse.Headers.Add("Access-Control-Allow-Headers", new[] { "*" });
                    }

                    if (!theResponse.Headers.ContainsKey("Access-Control-Allow-Methods"))
                    {
                        theResponse.Headers.Add("Access-Control-Allow-Methods", new[] { "*" });
                    }

                    // When Web API answers an OPTIONS request with 405 because no action accepts
                    // that method, this rewrites it to 200 OK so the preflight succeeds.
                    if (theResponse.StatusCode == 405)
                    {
                        if ((HttpMethod.Options == new HttpMethod(request.Method)))
                        {
                            theResponse.StatusCode = 200;
                            theResponse.ReasonPhrase = HttpStatusCode.OK.ToString();
                        }
                    }

                }, response);

                await Next.Invoke(context);
            }
        }
    }
}
