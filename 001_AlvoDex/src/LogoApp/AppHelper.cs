/*
 * Wraps the plugin host so widget code can read configuration, send REST calls through the host,
 * open host forms and dialogs, and show its own forms over the ERP main window. Load must run
 * first. It stores the host, program id and default REST version that later requests put into the
 * JSON of a WidgetConfigReq or HostExecutionReq, which is handed to the host's GetConfig or
 * ExecuteAction. Most methods catch host failures and return an empty string or null, so callers
 * must check results. Host events and actions come back in through ProcessEvent and
 * ProcessExecuteAction. Load subscribes a handler that copies maximize rectangles into
 * LogoBaseForm's static size fields.
 */
using LPlugin;
using Microsoft.Web.WebView2.Core;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using NAF.Plugin.UI;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.NetworkInformation;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Forms;
using AlvoDex.LogoApp.Common;
using AlvoDex.LogoApp.Enums;
using AlvoDex.LogoApp.Models;
using static AlvoDex.LogoApp.AppHelper;

namespace AlvoDex.LogoApp
{
    /// <summary>
    /// COM interop generates no class interface for this class. Callers reach the shared object
    /// through Instance().
    /// </summary>
    [ClassInterface(ClassInterfaceType.None)]   
    public class AppHelper
    {
        /// <summary>
        /// Lazily created by Instance(), with _lockMe guarding the creation.
        /// </summary>
        private static AppHelper _instance;
        private static object _lockMe = new object();

        /// <summary>
        /// Null until Load runs. A call made earlier fails with a NullReferenceException, which
        /// most methods catch and turn into an empty string or null.
        /// </summary>
        private ILogoPluginHost _host;
        /// <summary>
        /// ShowNewForm and ShowNewFormAsDialog make this handle the owner of the forms they show.
        /// While it is zero, those forms end up with no owner window.
        /// </summary>
        public static IntPtr MainERPFormHandleId;

        /// <summary>
        /// Double-checked locking. The outer check skips the lock once the object exists. The inner
        /// check stops two threads that both saw null from each constructing one.
        /// </summary>
        public static AppHelper Instance()
        {
            if (_instance == null)
            {
                lock (_lockMe)
                {
                    if (_instance == null)
                        _instance = new AppHelper();
                }
            }
            return _instance;
        }

        /// <summary>
        /// GetSettingsLogLevel compares setting names to this with exact string equality, so it
        /// must match the stored name character for character.
        /// </summary>
        public static string LogLevelWidgetSettingName = "Log Seviyesi (verbose-5/info-4/warn-3/error-2/fatal-1/kapalı-0)";
        public static string LogLevelWidgetSettingDescription = "Log Seviyesi (verbose-5/info-4/warn-3/error-2/fatal-1/kapalı-0)";

        /// <summary>
        /// Widget tag that GetSettingsLogLevel reads its settings from.
        /// </summary>
        public static int WidgetSettingTagId = 1;

        /// <summary>
        /// Set by Load and sent as progid or progId in most requests.
        /// </summary>
        private string _progId { get; set; }

        /// <summary>
        /// Raised by ProcessEvent for every event the host forwards.
        /// </summary>
        public event EventRaised OnEventRaised;
        public delegate void EventRaised(EventRequest data);

        /// <summary>
        /// Raised by ProcessExecuteAction. Load adds Self_OnExecuteActionRaised to it.
        /// </summary>
        public event ExecuteActionRaised OnExecuteActionRaised;
        public delegate void ExecuteActionRaised(JObject data);
        
        /// <summary>
        /// Default version that RestCall uses when the caller passes none.
        /// </summary>
        public string _restServiceVersion { get; set; }

        /// <summary>
        /// NetOpenXRestService maps to the NetOpenX constant; every other service type maps to the
        /// Tiger constant.
        /// </summary>
        public string GetRestServiceVersion(RestServiceType restServiceType)
        {
            return restServiceType == RestServiceType.NetOpenXRestService ? Constants.NetOpenXRestServiceFinalVersion : Constants.TigerRestServiceFinalVersion;
        }

        /// <summary>
        /// Asks for this program's user rights. Any exception becomes an empty string, and
        /// GetUserRights then deserializes whatever it gets.
        /// </summary>
        private string GetUserRightConfigResponse()
        {

            try
            {
                return _host.GetConfig(new WidgetConfigReq { type = ConfigTypes.userRights.ToString(), progid = _progId }.Serialize());
            }
            catch 
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Same pattern as the rights request, for the appCounter config of this program.
        /// </summary>
        private string GetUserCountConfigResponse()
        {

            try
            {
                return _host.GetConfig(new WidgetConfigReq { type = ConfigTypes.appCounter.ToString(), progid = _progId }.Serialize());
            }
            catch 
            {
                return string.Empty;
            }
        }
        /// <summary>
        /// Same pattern again, for the appActiveUserCount config.
        /// </summary>
        private string GetConcurrentUserCountConfigResponse()
        {

            try
            {
                return _host.GetConfig(new WidgetConfigReq { type = ConfigTypes.appActiveUserCount.ToString(), progid = _progId }.Serialize());
            }
            catch
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Sends only the config type, without a program id, unlike the three requests above.
        /// </summary>
        private string GetConfigResponse(ConfigTypes configType)
        {
            try
            {
                return _host.GetConfig(new WidgetConfigReq { type = configType.ToString() }.Serialize());
            }
            catch
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Returns null when either the host call or the deserialization throws.
        /// </summary>
        public ConnectionConfig GetConnectionConfig()
        {

            ConnectionConfig getConnectionConfig;
            try
            {
                getConnectionConfig = JsonSerializer<ConnectionConfig>.DeSerialize(GetConfigResponse(ConfigTypes.connection));
            }
            catch (Exception)
            {
                getConnectionConfig = null;
            }

            return getConnectionConfig;
        }

        /// <summary>
        /// Returns null on any failure, like GetConnectionConfig.
        /// </summary>
        public UserConfig GetUserConfig()
        {

            try
            {
                return JsonSerializer<UserConfig>.DeSerialize(GetConfigResponse(ConfigTypes.user));
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// The tag picks which widget's settings come back. Returns null when the call or the parse
        /// fails.
        /// </summary>
        public Widget GetSettingsConfig(int tag)
        {
            try
            {
                return JsonSerializer<Widget>.DeSerialize( _host.GetConfig( new WidgetConfigReq { type = ConfigTypes.settings.ToString(), progid = _progId, tag = tag }.Serialize()));
            }
            catch (Exception)
            {
                return null;
            }

        }

        /// <summary>
        /// Sends the whole settings list back with the updateSettings action. Returns null if the
        /// host answers with an empty string or the answer does not parse as HostRestCallResult.
        /// </summary>
        public HostRestCallResult<string> SetSettingsConfig( int _tag, IList<WidgetSetting> _settings)
        {
            try
            {
                string rawResult = _host.ExecuteAction(new HostExecutionReq { actType = HostActionType.updateSettings.ToString(), settings = _settings, progId = _progId, tag = _tag }.Serialize());
                if (string.IsNullOrEmpty(rawResult))
                    return null;
                return JsonConvert.DeserializeObject<HostRestCallResult<string>>(rawResult);
            }
            catch
            {
                return null;
            }

        }


        /// <summary>
        /// Reads the appInfo config; null on failure.
        /// </summary>
        public AppSetting GetAppSettingConfig()
        {

            try
            {
                return JsonSerializer<AppSetting>.DeSerialize(GetConfigResponse(ConfigTypes.appInfo));
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Deserializes the rights list from GetUserRightConfigResponse; null on failure.
        /// </summary>
        public List<UserRight> GetUserRights()
        {
            try
            {
                return JsonSerializer<List<UserRight>>.DeSerialize( GetUserRightConfigResponse() );
            }
            catch(Exception)
            {
                return null;
            }

        }

        public UserCount GetUserCount()
        {
            try
            {
                return JsonSerializer<UserCount>.DeSerialize(GetUserCountConfigResponse());
            }
            catch (Exception)
            {
                return null;
            }

        }

        public UserCount GetConcurrentUserCount()
        {
            try
            {
                return JsonSerializer<UserCount>.DeSerialize(GetConcurrentUserCountConfigResponse());
            }
            catch (Exception)
            {
                return null;
            }

        }

        /// <summary>
        /// Finds the setting named LogLevelWidgetSettingName in widget WidgetSettingTagId and
        /// parses its value. Enum.TryParse accepts a member name or a numeric string, so "3"
        /// becomes the LogLevel whose value is 3. Missing settings, missing names, unparsable
        /// values and exceptions all give Off.
        /// </summary>
        public LogLevel GetSettingsLogLevel()
        {
            LogLevel logLevel = LogLevel.Off;
            try
            {
                Widget settings = GetSettingsConfig( AppHelper.WidgetSettingTagId);
                if (settings != null && settings.settings != null && settings.settings.Any())
                {
                    WidgetSetting logSettings = settings.settings.FirstOrDefault(f => !String.IsNullOrEmpty(f.name) && f.name == AppHelper.LogLevelWidgetSettingName);
                    if (logSettings != null)
                    {
                        // On failure TryParse leaves logLevel at the enum's default value, so it
                        // is reset to Off explicitly.
                        if (!Enum.TryParse(logSettings.value, out logLevel))
                        {
                            logLevel = LogLevel.Off;
                        }
                    }
                }
            }
            catch (Exception)
            {
                logLevel = LogLevel.Off;
            }

            return logLevel;
        }

        /// <summary>
        /// Must run before any other instance call. Running it twice adds the maximize handler
        /// twice, so each maximize message is then processed twice.
        /// </summary>
        public void Load(ILogoPluginHost host, string progId, RestServiceType restServiceType)
        {
            try
            {
                _host = host;
                _progId = progId;
                _restServiceVersion = GetRestServiceVersion(restServiceType);

                OnExecuteActionRaised += new ExecuteActionRaised(Self_OnExecuteActionRaised);
            }
            catch (Exception)
            {

            }
        }



        /// <summary>
        /// Passes on only messages whose "type" is 7. A message without "type" throws, and the
        /// exception is swallowed.
        /// </summary>
        private void Self_OnExecuteActionRaised(JObject data)
        {
            try
            {
                if (data != null)
                {
                    const int ExecuteActionTypes_MaximizeRect = 7;

                    if (data != null && data["type"].Value<int>() == ExecuteActionTypes_MaximizeRect)
                        ProcessMaximizeChangedResult(data);

                }
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Reads width, height, left and top. The static fields change if either height or width is
        /// positive. For example, width 1200 with height 0 still updates them and sets
        /// FormMaxHeight to 0. A missing key throws, and the values stay unchanged.
        /// </summary>
        private void ProcessMaximizeChangedResult(JObject maximizeData)
        {
            try
            {
                int height = 0;
                int width = 0;
                int top = 0;
                int left = 0;
                if (maximizeData != null && maximizeData.Type != JTokenType.Null)
                {
                    width = maximizeData["width"].Value<int>();
                    height = maximizeData["height"].Value<int>();
                    left = maximizeData["left"].Value<int>();
                    top = maximizeData["top"].Value<int>();

                }

                if ((height > 0) || (width > 0))
                {
                    LogoBaseForm.FormMaxHeight = height;
                    LogoBaseForm.FormMaxWidth = width;
                    LogoBaseForm.FormTopPosition = top;
                    LogoBaseForm.FormLeftPosition = left;
                }
            } catch
            {

            }
        }

        /// <summary>
        /// Exceptions from subscribers are swallowed. In a multicast delegate, a handler that
        /// throws also stops the handlers after it from running.
        /// </summary>
        public void ProcessEvent(EventRequest data)
        {
            try
            {
                if (OnEventRaised != null)
                    OnEventRaised(data);
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Same forwarding as ProcessEvent, for execute-action messages.
        /// </summary>
        public void ProcessExecuteAction(JObject data)
        {
            try
            {
                if (OnExecuteActionRaised != null)
                    OnExecuteActionRaised(data);
            }
            catch (Exception)
            {

            }
        }

        public string OpenForm(string formId, ModeTypes? modeParam = null, string refId = "0")
        {
            try
            {
                return _host.ExecuteAction(new HostExecutionReq { actType = HostActionType.openForm.ToString(), mode = modeParam.HasValue ? modeParam.ToString() : null, formId = formId, refId = refId }.Serialize());
            }
            catch (Exception)
            {
                return string.Empty;
            }

        }

        /// <summary>
        /// Reuses the openForm action. The module id goes in formId, the program id in refId, and
        /// the values list is serialized into content.
        /// </summary>
        public string OpenDorlevelForm(int DorlevelModulID, int DorlevelProgramID, List<string> Values = null)
        {


            try
            {
                return _host.ExecuteAction(new HostExecutionReq { actType = HostActionType.openForm.ToString(), mode = null, formId = DorlevelModulID.ToString(), refId = DorlevelProgramID.ToString() , content = JsonSerializer<List<string>>.Serialize(Values)  }.Serialize());
            }
            catch (Exception)
            {
                return string.Empty;
            }

        }

        /// <summary>
        /// Requests the "TrustedAppKey" config, parses it as a JSON object and returns its
        /// TrustedAppKey property. Returns an empty string if the call or the parse throws.
        /// </summary>
        public string GetDorlevelTrustedUpkey()
        {
            try
            {
                string userConfig = _host.GetConfig(new WidgetConfigReq { type = "TrustedAppKey", progid = _progId }.Serialize());
                dynamic dynJson = JObject.Parse(userConfig);
                return dynJson.TrustedAppKey;
            }
            catch (Exception)
            {
                return string.Empty;
            }

        }

        /// <summary>
        /// Returns the raw licenseinfo config, requested without a program id.
        /// </summary>
        public string GetDorlevelLicenseinfo()
        {
            try
            {
                return _host.GetConfig(new WidgetConfigReq { type = "licenseinfo"}.Serialize());
            }
            catch (Exception)
            {
                return string.Empty;
            }

        }
        

        /// <summary>
        /// Has no try/catch, so a null data argument or a host failure reaches the caller as an
        /// exception.
        /// </summary>
        public string OpenLookUp(DorlevelNetLookUp data)
        {

            return _host.ExecuteAction(new HostExecutionReq { actType = "openLookUp", NetLookUp = data.Serialize() }.Serialize());

        }

        /// <summary>
        /// Asks the host to show the given URL through the showURL action.
        /// </summary>
        public string OpenUrlByProduct(string paramUrl)
        {
            try
            {
                return _host.ExecuteAction(new HostExecutionReq { actType = HostActionType.showURL.ToString(), progId = _progId, url = paramUrl }.Serialize());
            }
            catch (Exception)
            {
                return string.Empty;
            }

        }

        /// <summary>
        /// Member names are sent as text. The @ prefix lets "new" be used as a name.
        /// </summary>
        public enum ModeTypes
        {
            @new,
            edit,
            view,
            locate,
            check
        }

        /// <summary>
        /// An explicit restApiVersion wins over the one set in Load. For example, passing "" after
        /// Load with a Tiger service type sends the Tiger constant. If both are empty, the thrown
        /// exception is caught and an empty string comes back, the same result as a host failure.
        /// </summary>
        public string RestCall(RestMethod method, string urlPram, string content, string restApiVersion = "", string firmNo = "0" , string username = "",string password = "")
        {
            try
            {


                if (String.IsNullOrEmpty(restApiVersion) && String.IsNullOrEmpty(_restServiceVersion))
                    throw new Exception("Rest versiyon bilgisi ya da AppInit rest servis tipi set edilmelidir");

                string restApivSet = (!String.IsNullOrEmpty(restApiVersion)) ? restApiVersion : _restServiceVersion;

                return _host.ExecuteAction(new HostExecutionReq { actType = HostActionType.restApi.ToString(), restMethod = method.ToString(), urlParam = urlPram, content = content, restApiVer = restApivSet, firmId = firmNo , progId = _progId , username = username , password = password}.Serialize());
            }
            catch
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Typed form of RestCall that deserializes the host's answer with Json.NET. Returns null
        /// for an empty answer, a missing version or any failure.
        /// </summary>
        public HostRestCallResult<T> RestCall<T>(RestMethod method, string urlPram, string content, string restApiVersion = "", string firmNo = "0", string username = "", string password = "")
        { 
            try
            {
                if (String.IsNullOrEmpty(restApiVersion) && String.IsNullOrEmpty(_restServiceVersion))
                    throw new Exception("Rest versiyon bilgisi ya da AppInit rest servis tipi set edilmelidir");

                string restApivSet = (!String.IsNullOrEmpty(restApiVersion)) ? restApiVersion : _restServiceVersion;

                string rawResult = _host.ExecuteAction( new HostExecutionReq{actType = HostActionType.restApi.ToString(), restMethod = method.ToString(), urlParam = urlPram, content = content, restApiVer = restApivSet, firmId = firmNo, progId = _progId, username = username, password = password }.Serialize() );

                if (string.IsNullOrEmpty(rawResult))
                    return null;
                return JsonConvert.DeserializeObject<HostRestCallResult<T>>(rawResult);
            }
            catch
            {
                return null;
            }
        }
        
        /// <summary>
        /// Sent as restMethod through ToString().
        /// </summary>
        public enum RestMethod
        {
            POST,
            GET,
            PUT,
            DELETE,
            PATCH
        }

        /// <summary>
        /// Loads a dynamic report through the host. Returns null on an empty answer or failure.
        /// </summary>
        public HostRestCallResult<string> ExecuteReport(string path, string password, string author, string editPassword)
        {
            try
            {
                string rawResult = _host.ExecuteAction( new HostExecutionReq { actType = HostActionType.loadDynamicReport.ToString(), password = password , path = path , author = author , editPassword = editPassword }.Serialize() );

                if (string.IsNullOrEmpty(rawResult))
                    return null;
                return JsonConvert.DeserializeObject<HostRestCallResult<string>>(rawResult);
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Asks the host to open an upload dialog; the request has no arguments.
        /// </summary>
        public HostRestCallResult<string> UploadFileDialog()
        {
            try
            {
                string rawResult = _host.ExecuteAction(new HostExecutionReq { actType = HostActionType.uploadFile.ToString() }.Serialize());

                if (string.IsNullOrEmpty(rawResult))
                    return null;
                return JsonConvert.DeserializeObject<HostRestCallResult<string>>(rawResult);
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// The host's download action receives the file path in path.
        /// </summary>
        public HostRestCallResult<string> DownloadFileDialog(string filePath)
        {
            try
            {
                string rawResult = _host.ExecuteAction(new HostExecutionReq { actType = HostActionType.downloadFile.ToString() , path = filePath }.Serialize());

                if (string.IsNullOrEmpty(rawResult))
                    return null;
                return JsonConvert.DeserializeObject<HostRestCallResult<string>>(rawResult);
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// The showPDFFile action receives the file path in path.
        /// </summary>
        public HostRestCallResult<string> ShowPdfFileDialog(string filePath)
        {
            try
            {
                string rawResult = _host.ExecuteAction(new HostExecutionReq { actType = HostActionType.showPDFFile.ToString() , path = filePath }.Serialize());

                if (string.IsNullOrEmpty(rawResult))
                    return null;
                return JsonConvert.DeserializeObject<HostRestCallResult<string>>(rawResult);
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// These names become the actType strings the host reads, so renaming a member changes the
        /// request.
        /// </summary>
        public enum HostActionType
        {
            restApi,
            openForm,
            loadDynamicReport,
            uploadFile,
            downloadFile,
            showPDFFile,
            showURL,
            updateSettings
        }

        /// <summary>
        /// Numeric values of the "type" field in execute-action messages.
        /// Self_OnExecuteActionRaised declares its own constant 7 instead of using this enum.
        /// </summary>
        public enum ExecuteActionTypes
        {
            module = 1, leaf = 2, proc = 3, popupBrw = 4, popUp = 5, initApp = 6, MaximizeRect = 7,
        }

        /// <summary>
        /// Does nothing unless the target is assigned. It clears the owner, copies one masked
        /// extended-style bit from mainFormHandle, makes MainERPFormHandleId the owner, then shows
        /// the form without blocking. mainFormHandle is used only for the style.
        /// </summary>
        public static void ShowNewForm(LogoBaseForm targetForm, IntPtr mainFormHandle, FormStartPosition position = FormStartPosition.CenterScreen)
        {

            if ( Common.Common.Assigned(targetForm) )
            {
                const Int32 GWL_HWNDPARENT = -8;
                const Int32 GWL_EXSTYLE = -20;

                AppInit.SetWindowLong(  targetForm.Handle  , GWL_HWNDPARENT, new IntPtr(0));

                // Keeps just the bit selected by mask 128 from the main window's extended style.
                var windowLongRes = (AppInit.GetWindowLong(mainFormHandle, GWL_EXSTYLE) & 128u); 

                // Replaces the target's whole extended style, so every other extended-style bit of
                // the target is cleared.
                AppInit.SetWindowLong(targetForm.Handle, GWL_EXSTYLE, windowLongRes );

                // The owner becomes the static MainERPFormHandleId, not the mainFormHandle
                // argument.
                AppInit.SetWindowLong( targetForm.Handle  , GWL_HWNDPARENT, MainERPFormHandleId );

                targetForm.StartPosition = position;

                targetForm.TopMost = false; //!!! öncelik alt formda değil ana formda olsun diye.

                targetForm.Show();
            }
        }


        /// <summary>
        /// Modal form of ShowNewForm. The style comes from mainForm.Handle, so mainForm must be
        /// non-null whenever the target is assigned. Returns None without showing anything if the
        /// target is unassigned.
        /// </summary>
        public static DialogResult ShowNewFormAsDialog(LogoBaseForm targetForm, LogoBaseForm mainForm, FormStartPosition position = FormStartPosition.CenterScreen)
        {


            DialogResult formDlgRes = DialogResult.None;

            formDlgRes = DialogResult.None;
            if (Common.Common.Assigned(targetForm))
            {
                const Int32 GWL_HWNDPARENT = -8;
                const Int32 GWL_EXSTYLE = -20;

                AppInit.SetWindowLong(targetForm.Handle, GWL_HWNDPARENT, new IntPtr(0));

                var windowLongRes = (AppInit.GetWindowLong(mainForm.Handle, GWL_EXSTYLE) & 128u);

                AppInit.SetWindowLong(targetForm.Handle, GWL_EXSTYLE, windowLongRes);
                AppInit.SetWindowLong(targetForm.Handle, GWL_HWNDPARENT, MainERPFormHandleId);
                // Hides the dialog from the taskbar, which ShowNewForm does not do.
                targetForm.ShowInTaskbar = false;
                targetForm.StartPosition = position;

                formDlgRes = targetForm.ShowDialog();
            }


            return formDlgRes;
        }

        /// <summary>
        /// Returns None without showing the form when the settings for widgetTag cannot be read. It
        /// saves the edited list back only when the dialog closes with OK; the result of that save
        /// is ignored.
        /// </summary>
        public static DialogResult ShowSettingsForm(LogoBaseForm mainForm, int widgetTag = 1 , FormStartPosition position = FormStartPosition.CenterScreen )
        {

            FrmSettings frmSettings = new FrmSettings();
            DialogResult dlgResult = DialogResult.None;

            Widget settings = Instance().GetSettingsConfig(widgetTag);
            if (settings == null)
                return dlgResult;
            frmSettings.settings = settings.settings ;
            dlgResult = AppHelper.ShowNewFormAsDialog(frmSettings, mainForm, position);

            if (dlgResult == DialogResult.OK)
            {
                Instance().SetSettingsConfig(widgetTag, frmSettings.settings);
            }
            return dlgResult;
        }


        public enum LogType
        {
            Info,
            Error,
            Debug,
            Warning
        }
        /// <summary>
        /// Names are sent as the config type string, so they must match what the host's GetConfig
        /// expects.
        /// </summary>
        public enum ConfigTypes
        {
            restapiversion , settings , user , connection , appInfo , userRights, appCounter, appActiveUserCount
        }
        public enum PluginCategory
        {
            prtERP, prtLogoApp, prtWEB
        }
    }
}
