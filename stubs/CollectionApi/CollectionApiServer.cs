// Stand-in for the collection (virtual POS) REST API that AlvoDex reports to. It listens on
// 127.0.0.1, records every request it receives (in Received and, when given, as JSON lines in a
// file) and answers the three calls the plug-in makes: afterIntegrationOrder (the posting result
// of an order), the error and info logs, and generate-sql-from-type, which fills the SQL template
// of the requested type (sql-templates.json) with the request's parameters as quoted literals.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace CollectionApi
{
    public class ReceivedRequest
    {
        public string Path { get; set; }
        public string Authorization { get; set; }
        public string Body { get; set; }
    }

    public class CollectionApiServer
    {
        private readonly HttpListener _listener = new HttpListener();
        private readonly JObject _templates;
        private readonly string _recordFile;

        public List<ReceivedRequest> Received { get; } = new List<ReceivedRequest>();

        public CollectionApiServer(int port, string templatesFile, string recordFile = null)
        {
            _listener.Prefixes.Add($"http://127.0.0.1:{port}/");
            _templates = JObject.Parse(File.ReadAllText(templatesFile));
            _recordFile = recordFile;
        }

        public void Start()
        {
            _listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        public void Stop() => _listener.Close();

        private void Serve()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try { context = _listener.GetContext(); }
                catch (Exception) { return; }
                string body;
                using (var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
                    body = reader.ReadToEnd();
                var received = new ReceivedRequest { Path = context.Request.Url.AbsolutePath, Authorization = context.Request.Headers["Authorization"], Body = body };
                lock (Received)
                {
                    Received.Add(received);
                    if (_recordFile != null)
                        File.AppendAllText(_recordFile, JsonConvert.SerializeObject(received) + Environment.NewLine);
                }
                var (status, answer) = Answer(received.Path, body);
                var bytes = Encoding.UTF8.GetBytes(answer);
                context.Response.StatusCode = status;
                context.Response.ContentType = "application/json";
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                context.Response.Close();
            }
        }

        private (int, string) Answer(string path, string body)
        {
            if (path.EndsWith("/integration/afterIntegrationOrder"))
            {
                var orderId = (int?)JObject.Parse(body)["Orderid"] ?? 0;
                return (200, JsonConvert.SerializeObject(new { isSuccess = orderId > 0, message = orderId > 0 ? "" : "Orderid yok." }));
            }
            if (path.EndsWith("/error/error-log-from-app") || path.EndsWith("/error/info-log-from-app"))
                return (200, "{}");
            if (path.EndsWith("/sqlgenerator/generate-sql-from-type"))
                return (200, JsonConvert.SerializeObject(new { ResultSql = GenerateSql(JObject.Parse(body)) }));
            return (404, "{}");
        }

        /// <summary>
        /// The template of the request's Type with each {name} replaced by the quoted parameter;
        /// "" for an unknown type or a missing parameter.
        /// </summary>
        private string GenerateSql(JObject request)
        {
            var template = (string)_templates[(string)request["Type"] ?? ""];
            if (template == null)
                return "";
            var parameters = request["Parameters"] as JObject ?? new JObject();
            var missing = false;
            var sql = Regex.Replace(template, @"\{(\w+)\}", m =>
            {
                var value = (string)parameters[m.Groups[1].Value];
                missing |= value == null;
                return "N'" + (value ?? "").Replace("'", "''") + "'";
            });
            return missing ? "" : sql;
        }
    }
}
