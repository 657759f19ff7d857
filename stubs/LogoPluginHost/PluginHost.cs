// Stand-in for the host ERP client (Tiger or Dorlevel) that loads LPlugin plug-ins. It creates the
// plug-in class by its ProgId from the plug-in's assembly, hands itself over through SetHost as the
// LogoPluginHost interface (bound late, as COM would), and answers the plug-in's GetConfig and
// ExecuteAction calls from a JSON data file: "config" by request type, "actions" by actType (and
// formId or lookup view, where a user would pick a record in the host's own window).
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using Newtonsoft.Json.Linq;

namespace LogoHost
{
    public class PluginHost
    {
        private readonly JObject _data;
        private dynamic _plugin;

        public PluginHost(string dataFile)
        {
            _data = JObject.Parse(File.ReadAllText(dataFile));
        }

        /// <summary>
        /// Creates the class registered under progId in the plug-in assembly and gives it this host.
        /// </summary>
        public void Load(string pluginFile, string progId)
        {
            var type = Assembly.LoadFrom(pluginFile).GetExportedTypes()
                .Single(t => t.GetCustomAttribute<ProgIdAttribute>()?.Value == progId);
            _plugin = Activator.CreateInstance(type);
            var hostInterface = type.GetMethod("SetHost").GetParameters()[0].ParameterType;
            _plugin.SetHost((dynamic)new HostProxy(hostInterface, this).GetTransparentProxy());
        }

        public string ExecuteAction(string request) => _plugin.ExecuteAction(request);

        public string GetConfig(string request)
        {
            var type = (string)JObject.Parse(request)["type"];
            return _data["config"]?[type]?.ToString() ?? string.Empty;
        }

        public string HostExecuteAction(string request)
        {
            var action = JObject.Parse(request);
            var actType = (string)action["actType"];
            var target = (string)action["formId"] ?? (string)JObject.Parse((string)action["NetLookUp"] ?? "{}")["ViewName"];
            var answer = _data["actions"]?[actType + "/" + target] ?? _data["actions"]?[actType];
            return answer?.ToString() ?? string.Empty;
        }

        /// <summary>
        /// Implements the plug-in's host interface: GetConfig and ExecuteAction come back to the host.
        /// </summary>
        private class HostProxy : RealProxy
        {
            private readonly PluginHost _host;

            public HostProxy(Type hostInterface, PluginHost host) : base(hostInterface)
            {
                _host = host;
            }

            public override IMessage Invoke(IMessage message)
            {
                var call = (IMethodCallMessage)message;
                var request = (string)call.Args[0];
                var answer = call.MethodName == "GetConfig" ? _host.GetConfig(request) : _host.HostExecuteAction(request);
                return new ReturnMessage(answer, null, 0, call.LogicalCallContext, call);
            }
        }
    }
}
