using System;
using System.Runtime.InteropServices;
using LPlugin;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using AlvoDex.Business.Concrete;
using AlvoDex.Helper;
using AlvoDex.LogoApp.Common;
using AlvoDex.LogoApp.Enums;
using AlvoDex.LogoApp.Models;
using AlvoDex.Model.Enums;

namespace AlvoDex
{
    /// <summary>
    /// The plug-in object the host ERP client creates by its ProgId. It keeps the host, answers the
    /// host's questions and hands the host's requests on to the request routing.
    /// </summary>
    [ComVisible(true), Guid("0C6A6E55-3D1B-4C43-9C52-6F2A51F0A7D1"), ProgId(ProgIdName), ClassInterface(ClassInterfaceType.None)]
    public class AppInit : ILogoPlugin
    {
        public const string ProgIdName = "AlvoDex.AppInit";
        public const int GWL_HWNDPARENT = -8;
        public const int GWL_EXSTYLE = -20;

        public static LogoPluginHost _Host;

        [DllImport("user32.dll")]
        public static extern int GetWindowLong(IntPtr hWnd, int nIndex);

        [DllImport("user32.dll")]
        public static extern int SetWindowLong(IntPtr hWnd, int nIndex, uint dwNewLong);

        [DllImport("user32.dll")]
        public static extern IntPtr SetWindowLong(IntPtr hWnd, int nIndex, IntPtr dwNewLong);

        public void SetHost(LogoPluginHost host)
        {
            _Host = host;
            // appSettings.xml beside the plug-in may point the collection service elsewhere.
            var serviceUrl = ConfigHelpers.GetAppSettings("ServiceUrl");
            if (!string.IsNullOrEmpty(serviceUrl))
                LoggerManager.defaultServiceUrl = serviceUrl;
            AppHelper.Instance().Load(host, ProgIdName, Logic.GetAppName() == AppNames.DORLEVEL ? RestServiceType.NetOpenXRestService : RestServiceType.LogoObjectsRestService);
        }

        public string ExecuteAction(string request)
        {
            AppHelper.Instance().ProcessExecuteAction(JsonSerializer<JObject>.DeSerialize(request));
            return JsonConvert.SerializeObject(new AppHelperManager().RouteJavascriptCall(request));
        }

        public string GetConfig(string request)
        {
            return new AppRights().Serialize();
        }

        public string GetDescription() => "AlvoDex";

        public int GetVersion() => GetType().Assembly.GetName().Version.Major;

        public string GetExtension(string request) => string.Empty;

        public string GetApiKey(string request) => string.Empty;

        public string OnEvent(string request)
        {
            AppHelper.Instance().ProcessEvent(JsonSerializer<EventRequest>.DeSerialize(request));
            return string.Empty;
        }

        public string GetWidgets() => string.Empty;

        public string ShowWidget(string request) => string.Empty;
    }
}
