// Stand-in for the vendor's push-notification service (see README) that TalroVia calls at its
// PushNotificationServiceAddress setting. It sends nothing to phones: it records the devices
// subscribed per application and user, and each notification sent to them, in the JSON file given
// as the second argument, and answers in the service's reply shape { Success, Data, Message }.
using System.Net;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;

var prefix = args.Length > 0 ? args[0] : "http://127.0.0.1:5095/";
var recordFile = args.Length > 1 ? args[1] : "push-record.json";
var record = new JsonObject { ["Subscriptions"] = new JsonArray(), ["Notifications"] = new JsonArray() };
var listener = new HttpListener();
listener.Prefixes.Add(prefix);
listener.Start();
Console.WriteLine($"Push notification stand-in on {prefix}, recording to {recordFile}");

JsonArray Subscriptions() => record["Subscriptions"].AsArray();
bool Same(JsonNode node, string name, string value) => string.Equals((string)node[name], value, StringComparison.OrdinalIgnoreCase);
object Fail(string code, string message) => new { Success = false, Data = (object)null, Message = new[] { new { Code = code, Message = message, Type = "Error", UId = Guid.NewGuid().ToString() } } };

object Handle(HttpListenerRequest request)
{
    var path = request.Url.AbsolutePath.Trim('/').ToLowerInvariant();
    var clientId = request.Headers["clientId"];
    // TalroVia sends camelCase names; they are read whatever their case.
    JsonNode body = request.HasEntityBody ? JsonNode.Parse(new StreamReader(request.InputStream, Encoding.UTF8).ReadToEnd(), new JsonNodeOptions { PropertyNameCaseInsensitive = true }) : null;
    switch (request.HttpMethod, path)
    {
        case ("GET", "api/diagnose"):
            return new { Success = true, Data = "running" };
        case ("POST", "api/v1.0/subscription/subscribe"):
            if (string.IsNullOrEmpty((string)body?["Token"]) || string.IsNullOrEmpty((string)body["DeviceId"]))
                return Fail("400", "Token and DeviceId are required.");
            // A device subscribes once per application: a new subscription replaces its last one.
            foreach (var old in Subscriptions().Where(s => Same(s, "AppId", (string)body["AppId"]) && Same(s, "DeviceId", (string)body["DeviceId"])).ToList())
                Subscriptions().Remove(old);
            body["ClientId"] = clientId;
            Subscriptions().Add(body);
            return new { Success = true, Data = body };
        case ("DELETE", "api/v1.0/subscription/unsubscribe"):
            var gone = Subscriptions().Where(s => Same(s, "AppId", request.QueryString["appId"]) && Same(s, "UserId", request.QueryString["userId"])).ToList();
            gone.ForEach(s => Subscriptions().Remove(s));
            return new { Success = true, Data = gone.Count.ToString() };
        case ("POST", "api/v1.0/notification"):
            var devices = Subscriptions().Where(s => Same(s, "AppId", (string)body?["AppId"]) && Same(s, "UserId", (string)body["UserId"])).ToList();
            if (devices.Count == 0)
                return Fail("404", $"User {body?["UserId"]} has no subscribed device.");
            JsonObject sent = null;
            foreach (var device in devices)
            {
                sent = new JsonObject
                {
                    ["AppId"] = (string)body["AppId"], ["ClientId"] = clientId, ["Content"] = body["Content"]?.DeepClone(),
                    ["CreatedDate"] = DateTime.Now, ["FirebaseMessageId"] = Guid.NewGuid().ToString(), ["Status"] = 1,
                    ["TenantId"] = (string)body["TenantId"], ["Token"] = (string)device["Token"], ["UserId"] = (string)body["UserId"]
                };
                record["Notifications"].AsArray().Add(sent);
            }
            return new { Success = true, Data = sent };
        default:
            return null;
    }
}

while (true)
{
    var context = listener.GetContext();
    object answer;
    try
    {
        answer = Handle(context.Request);
        context.Response.StatusCode = answer == null ? 404 : 200;
        File.WriteAllText(recordFile, record.ToJsonString(new JsonSerializerOptions { WriteIndented = true }));
    }
    catch (Exception ex)
    {
        answer = Fail("500", ex.Message);
        context.Response.StatusCode = 500;
    }
    var bytes = Encoding.UTF8.GetBytes(JsonSerializer.Serialize(answer));
    context.Response.ContentType = "application/json";
    context.Response.OutputStream.Write(bytes);
    context.Response.Close();
}
