/*
 * Wraps the plug-in host's string-based GetConfig and ExecuteAction calls. Each method builds a
 * request object, serializes it, passes it to the host, and either returns the reply as it is or
 * deserializes it into a typed model. Callers share one object obtained through Instance(), and
 * Load must run first to supply the host, program id and default REST version that most calls
 * read. Host events come in through ProcessEvent and ProcessExecuteAction and are passed on to
 * subscribers; Load subscribes a handler that copies maximize bounds into LogoBaseForm's static
 * limits. Most methods catch exceptions and return null or an empty string, so callers see a
 * failure only as a missing result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;
using System.Xml.Serialization;
using LPlugin;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using RestSharp;
using NAF.Plugin.UI;
using AlvoDex.LogoApp.Enums;
using AlvoDex.LogoApp.Common;
using AlvoDex.LogoApp.Models;
using HostExecutionReq = AlvoDex.LogoApp.Models.HostExecutionReq;

namespace AlvoDex
{
    /// <summary>
    /// The constructor is public, so new AppHelper() creates a separate object with its own host,
    /// program id and handlers that callers of Instance() never see.
    /// </summary>
    public class AppHelper
    {
        #region "----> Instance <----"

        /// <summary>
        /// The outer null check skips the lock once the instance exists. The inner check stops two
        /// threads that both saw null from each creating an instance.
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

        #endregion

        /// <summary>
        /// Set only by Load. Methods that use it before Load hit a NullReferenceException, which
        /// their catch blocks turn into null or an empty string; OpenLookUp has no catch, so the
        /// exception reaches its caller.
        /// </summary>
        private LPlugin.ILogoPluginHost _host;
        /// <summary>
        /// Sent as progid with the user-right, counter and settings requests and as progId in REST
        /// calls. It holds the constructor default until Load replaces it.
        /// </summary>
        private string _progId { get; set; }
        private static AppHelper _instance;
        /// <summary>
        /// Owner handle that ShowNewForm and ShowNewFormAsDialog give to each form, so it has to be
        /// assigned before either method runs.
        /// </summary>
        public static IntPtr MainERPFormHandleId;

        public event EventRaised OnEventRaised;

        public event ExecuteActionRaised OnExecuteActionRaised;
        private static object _lockMe = new object();
        /// <summary>
        /// Default version used by both RestCall overloads when the caller passes none; Load fills
        /// it from GetRestServiceVersion.
        /// </summary>
        public string _restServiceVersion { get; set; }


        /// <summary>
        /// _progId is always null on a new object, so this branch always runs and sets the default
        /// id.
        /// </summary>
        public AppHelper()
        {
            if (string.IsNullOrEmpty(_progId))
            {
                _progId = "AlvoDex.AppInit";
            }
        }


        /// <summary>
        /// Only NetOpenXRestService selects the NetOpenX constant; every other enum value falls
        /// through to the Tiger version.
        /// </summary>
        public string GetRestServiceVersion(RestServiceType restServiceType)
        {
            return restServiceType == RestServiceType.NetOpenXRestService ? Constants.NetOpenXRestServiceFinalVersion :
                Constants.TigerRestServiceFinalVersion;
        }


        /// <summary>
        /// Removes commas and dots so the version reads as one whole number, picks the progid from
        /// it, requests the TrustedAppKey config and reads that property from the JSON reply. It
        /// goes through AppInit._Host rather than the _host field set by Load, and any host or
        /// parse exception returns an empty string.
        /// </summary>
        public string GetDorlevelTrustedUpkey()
        {
            var dorlevelVersionParam = new Logic().getDorlevelVersion()
                .Replace(",", "")
                .Replace(".", "");

            var plugId = "AlvoDex.AppInit";
            long plugVersion = 1;
            // A version string that fails to parse leaves plugVersion at 0, so it falls below the
            // threshold and the older plug-in id is used. For example, "9.04.50" becomes "90450",
            // which is not below the threshold, so "AlvoDex.AppInit" is kept.
            long.TryParse(dorlevelVersionParam, out plugVersion);
            if (plugVersion < 90450)
            {
                plugId = "eLogoBankingDorlevel.AppInit";
            }

           
            try
            {
                var trustedKeyInfo = AppInit._Host.GetConfig(
                    new WidgetConfigReq() { type = "TrustedAppKey", progid = plugId }.Serialize());
                dynamic data = JObject.Parse(trustedKeyInfo);
                return data.TrustedAppKey;
            }
            catch (Exception e)
            {
                return string.Empty;
            }
        }


        /// <summary>
        /// This helper and the two after it differ only in the ConfigTypes name they send. Each
        /// includes _progId and turns a host exception into an empty string, which the typed
        /// getters then deserialize.
        /// </summary>
        private string GetUserRightConfigResponse()
        {
            try
            {
                return _host.GetConfig(
                    new WidgetConfigReq() { type = ConfigTypes.userRights.ToString(), progid = _progId }
                        .Serialize());
            }
            catch
            {
                return string.Empty;
            }
        }


        private string GetUserCountConfigResponse()
        {
            try
            {
                return _host.GetConfig(
                    new WidgetConfigReq() { type = ConfigTypes.appCounter.ToString(), progid = _progId }
                        .Serialize());
            }
            catch
            {
                return string.Empty;
            }
        }


        private string GetConcurrentUserCountConfigResponse()
        {
            try
            {
                return _host.GetConfig(
                    new WidgetConfigReq() { type = ConfigTypes.appActiveUserCount.ToString(), progid = _progId }
                        .Serialize());
            }
            catch
            {
                return string.Empty;
            }
        }


        /// <summary>
        /// Unlike the helpers above, it sends no progid and calls AppInit._Host instead of _host.
        /// </summary>
        private string GetConfigResponse(ConfigTypes configType)
        {
            try
            {
                return AppInit._Host.GetConfig(
                    new WidgetConfigReq() { type = configType.ToString()}
                        .Serialize());
            }
            catch
            {
                return string.Empty;
            }
        }


        /// <summary>
        /// Any exception while deserializing returns null, so callers cannot tell a host failure
        /// from a reply that does not fit ConnectionConfig; the getters below behave the same way.
        /// </summary>
        public ConnectionConfig GetConnectionConfig()
        {
            try
            {
                return JsonSerializer<ConnectionConfig>.DeSerialize(GetConfigResponse(ConfigTypes.connection));
            }
            catch (Exception e)
            {
                return null;
            }
        }


        public UserConfig GetUserConfig()
        {
            try
            {
                return JsonSerializer<UserConfig>.DeSerialize(GetConfigResponse(ConfigTypes.user));
            }
            catch (Exception e)
            {
                return null;
            }
        }

        /// <summary>
        /// The tag chooses which settings set the host returns; GetSettingsLogLevel passes
        /// WidgetSettingTagId.
        /// </summary>
        public Widget GetSettingsConfig(int tag)
        {
            try
            {
                return JsonSerializer<Widget>.DeSerialize(_host
                    .GetConfig(new WidgetConfigReq()
                    {
                        type = ConfigTypes.settings.ToString(),
                        progid = _progId,
                        tag = tag
                    }.Serialize()));
            }
            catch (Exception e)
            {
                return null;
            }
        }


        public AppSetting GetAppSettingConfig()
        {
            try
            {
                return JsonSerializer<AppSetting>.DeSerialize(GetConfigResponse(ConfigTypes.appInfo));
            }
            catch (Exception e)
            {
                return null;
            }
        }


        public List<UserRight> GetUserRights()
        {
            try
            {
                return JsonSerializer<List<UserRight>>.DeSerialize(GetUserRightConfigResponse());
            }
            catch (Exception e)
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
            catch (Exception e)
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
            catch (Exception e)
            {
                return null;
            }
        }

        /// <summary>
        /// GetSettingsLogLevel finds the setting by exact string equality with this name, so the
        /// text must match the stored setting name character for character.
        /// </summary>
        public static string LogLevelWidgetSettingName = "Log Seviyesi (verbose-5/info-4/warn-3/error-2/fatal-1/kapalı-0)";
        public static string LogLevelWidgetSettingDescription = "Log Seviyesi (verbose-5/info-4/warn-3/error-2/fatal-1/kapalı-0)";
        public static int WidgetSettingTagId = 1;

        /// <summary>
        /// Returns Off when the settings are null or empty, when no entry carries the matching
        /// name, when the value fails to parse, or when anything throws.
        /// </summary>
        public LogLevel GetSettingsLogLevel()
        {
            var result = LogLevel.Off;

            try
            {
                var settingsConfig = GetSettingsConfig(WidgetSettingTagId);
                if (settingsConfig != null && settingsConfig.settings != null && settingsConfig.settings.Any())
                {
                    var selectedWidgetSettingLogLevel = settingsConfig.settings.FirstOrDefault(f =>
                        !string.IsNullOrEmpty(f.name) && f.name == LogLevelWidgetSettingName);
                    // Enum.TryParse accepts member names and also numeric text, so a value of "4"
                    // gives (LogLevel)4. On failure it writes the enum default, which is why
                    // result is reset to Off.
                    if (selectedWidgetSettingLogLevel != null &&
                        !Enum.TryParse<LogLevel>(selectedWidgetSettingLogLevel.value, out result))
                        result = LogLevel.Off;
                }
            }
            catch (Exception e)
            {
                result = LogLevel.Off;
            }

            return result;
        }

        /// <param name="restServiceType">Rest servis tipi logo tiger ya da NetOpenX seçilmelidir</param>
        public void Load(LPlugin.ILogoPluginHost host, string progId, RestServiceType restServiceType)
        {
            try
            {
                // Until this runs, calls that use _host or _restServiceVersion fail and return
                // their empty results.
                _host = host;
                _progId = progId;
                _restServiceVersion = GetRestServiceVersion(restServiceType);
                // Each call to Load attaches the handler again, so after two calls every maximize
                // action is processed twice.
                this.OnExecuteActionRaised += Self_OnExecuteActionRaised;
            }
            catch (Exception e)
            {
            }
        }

        /// <summary>
        /// Only type MaximizeRect (7) is acted on. The int cast throws when "type" is missing or
        /// not numeric, and the catch ignores the action.
        /// </summary>
        private void Self_OnExecuteActionRaised(JObject data)
        {
            try
            {
                if (data != null && (int)data["type"] == (int)ExecuteActionTypes.MaximizeRect)
                {
                    ProcessMaximizeChangedResult(data);
                }
            }
            catch (Exception e)
            {
            }
        }

        /// <summary>
        /// Reads integer width, height, left and top from the payload. A missing key makes the
        /// indexer return null, and the catch then drops the whole update.
        /// </summary>
        private void ProcessMaximizeChangedResult(JObject maximizeData)
        {
            try
            {
                var Height = 0;
                var Width = 0;
                var Left = 0;
                var Top = 0;

                if (maximizeData != null && maximizeData.Type != JTokenType.Null)
                {
                    Width = maximizeData["width"].Value<int>();
                    Height = maximizeData["height"].Value<int>();
                    Left = maximizeData["left"].Value<int>();
                    Top = maximizeData["top"].Value<int>();
                }

                // Stops only when both dimensions are zero or negative. Width 1200 with height 0
                // still writes all four values, including the zero height.
                if (Height <= 0 && Width <= 0) return;

                LogoBaseForm.FormMaxHeight = Height;
                LogoBaseForm.FormMaxWidth = Width;
                LogoBaseForm.FormTopPosition = Top;
                LogoBaseForm.FormLeftPosition = Left;
            }
            catch
            {
            }
        }

        /// <summary>
        /// Handlers run in subscription order. If one throws, the rest are skipped and the
        /// exception is swallowed, so the caller never learns of it.
        /// </summary>
        public void ProcessEvent(EventRequest data)
        {
            try
            {
                if (OnEventRaised == null)
                    return;
                OnEventRaised(data);
            }
            catch (Exception e)
            {
            }
        }

        /// <summary>
        /// Same dispatch rules as ProcessEvent, and Load's maximize handler is one of the
        /// subscribers.
        /// </summary>
        public void ProcessExecuteAction(JObject data)
        {
            try
            {
                if (OnExecuteActionRaised == null)
                    return;
                OnExecuteActionRaised(data);
            }
            catch (Exception e)
            {
            }
        }


        /// <summary>
        /// The mode is sent as the enum member name, for example ModeTypes.@new gives "new"; a null
        /// mode leaves the field null. refId defaults to "0".
        /// </summary>
        public string OpenForm(string formId, ModeTypes? modeParam = null, string refId = "0")
        {
            try
            {
                return AppInit._Host.ExecuteAction(new HostExecutionReq()
                {
                    actType = HostActionType.openForm.ToString(), mode = modeParam.HasValue ? modeParam.ToString() : null, formId = formId,
                    refId = refId
                }.Serialize());
            }
            catch (Exception e)
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// The module id goes into formId, the program id into refId, and Values into content as
        /// JSON. A null id throws on ToString, and the method returns an empty string.
        /// </summary>
        public string OpenDorlevelForm(string DorlevelModulID, string DorlevelProgramID, ModeTypes? modeParam = null,
            List<string> Values = null)
        {
            try
            {
                return AppInit._Host.ExecuteAction(new HostExecutionReq()
                {
                    actType = HostActionType.openForm.ToString(), mode = modeParam.HasValue ? modeParam.ToString() : null,
                    formId = DorlevelModulID.ToString(),
                    refId = DorlevelProgramID.ToString(), content = JsonSerializer<List<string>>.Serialize(Values)
                }.Serialize());
            }
            catch (Exception e)
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Sends the literal action "openLookUp", which has no HostActionType member, and passes
        /// the serialized lookup in NetLookUp.
        /// </summary>
        public string OpenLookUp(DorlevelNetLookUp data)
        {
            return _host.ExecuteAction(new HostExecutionReq()
            {
                actType = "openLookUp", NetLookUp = data.Serialize()
            }.Serialize());
        }
        
        /// <summary>
        /// An explicit restApiVersion overrides the one set by Load. With "" passed and Load given
        /// a Tiger type, the Tiger constant is sent. When both are empty the thrown exception is
        /// caught and an empty string comes back, the same as an empty host reply.
        /// </summary>
        public string RestCall(RestMethod method, string urlPram, string content, string restApiVersion = "",
            string firmNo = "0", string username = "", string password = "")
        {
            try
            {
                if (string.IsNullOrEmpty(restApiVersion) && string.IsNullOrEmpty(_restServiceVersion))
                    throw new Exception("Rest versiyon bilgisi ya da AppInit rest servis tipi set edilmelidir");

                var execRestApiVersion = !string.IsNullOrEmpty(restApiVersion) ? restApiVersion : _restServiceVersion;
              
                return _host.ExecuteAction(new HostExecutionReq()
                {
                    actType = HostActionType.restApi.ToString(),
                    restMethod = method.ToString(),
                    urlParam = urlPram,
                    content = content,
                    restApiVer = execRestApiVersion,
                    firmId = firmNo,
                    progId = _progId,
                    username = username,
                    password = password
                }.Serialize());
            }
            catch
            {
                return string.Empty;
            }
        }


        /// <summary>
        /// Takes the same version path as the string overload. An empty reply, a missing version or
        /// JSON that cannot be deserialized into HostRestCallResult&lt;T&gt; all return null.
        /// </summary>
        public HostRestCallResult<T> RestCall<T>(RestMethod method, string urlPram, string content,
            string restApiVersion = "", string firmNo = "0", string username = "", string password = "")
        {
            try
            {
                if (string.IsNullOrEmpty(restApiVersion) && string.IsNullOrEmpty(_restServiceVersion))
                    throw new Exception("Rest versiyon bilgisi ya da AppInit rest servis tipi set edilmelidir");

                var execRestApiVersion = !string.IsNullOrEmpty(restApiVersion) ? restApiVersion : _restServiceVersion;
               
                var res = _host.ExecuteAction(new HostExecutionReq()
                {
                    actType = HostActionType.restApi.ToString(),
                    restMethod = method.ToString(),
                    urlParam = urlPram,
                    content = content,
                    restApiVer = execRestApiVersion,
                    firmId = firmNo,
                    progId = _progId,
                    username = username,
                    password = password
                }.Serialize());

                return string.IsNullOrEmpty(res) ? null : JsonConvert.DeserializeObject<HostRestCallResult<T>>(res);
            }
            catch
            {
                return null;
            }
        }


        /// <summary>
        /// Asks the host to load a dynamic report from path, passing the password, author and edit
        /// password through. The reply is parsed like RestCall&lt;T&gt;.
        /// </summary>
        public HostRestCallResult<string> ExecuteReport(string path, string password, string author, string editPassword)
        {
            try
            {
              

                var res = _host.ExecuteAction(new HostExecutionReq()
                {
                    actType = HostActionType.loadDynamicReport.ToString(),
                    password = password,
                    path = path,
                    author = author,
                    editPassword = editPassword
                }.Serialize());

                return string.IsNullOrEmpty(res) ? null : JsonConvert.DeserializeObject<HostRestCallResult<string>>(res);
            }
            catch
            {
                return null;
            }
        }


        /// <summary>
        /// Sends only the action type; any file choice comes back in the host's reply, and an empty
        /// reply gives null.
        /// </summary>
        public HostRestCallResult<string> UploadFileDialog()
        {
            try
            {
               

                var res = _host.ExecuteAction(new HostExecutionReq()
                {
                    actType = HostActionType.uploadFile.ToString()
                }.Serialize());

                return string.IsNullOrEmpty(res) ? null : JsonConvert.DeserializeObject<HostRestCallResult<string>>(res);
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Passes filePath to the host's download action; the reply is handled like
        /// UploadFileDialog.
        /// </summary>
        public HostRestCallResult<string> DownloadFileDialog(string filePath)
        {
            try
            {
              
                var res = _host.ExecuteAction(new HostExecutionReq()
                {
                    actType = HostActionType.downloadFile.ToString(),
                    path  = filePath
                }.Serialize());

                return string.IsNullOrEmpty(res) ? null : JsonConvert.DeserializeObject<HostRestCallResult<string>>(res);
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Returns the raw license config string without deserializing it. The request carries no
        /// progid, and a host exception gives an empty string.
        /// </summary>
        public string GetDorlevelLicenseinfo()
        {
            try
            {
                var config = _host.GetConfig(
                    new WidgetConfigReq() { type = "licenseinfo" }
                        .Serialize());
                return config;
            }
            catch (Exception e)
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Passes filePath to the host's PDF action; the reply is handled like the file dialogs
        /// above.
        /// </summary>
        public HostRestCallResult<string> ShowPdfFileDialog(string filePath)
        {
            try
            {
              
                var res = _host.ExecuteAction(new HostExecutionReq()
                {
                    actType = HostActionType.showPDFFile.ToString(),
                    path  = filePath
                }.Serialize());

                return string.IsNullOrEmpty(res) ? null : JsonConvert.DeserializeObject<HostRestCallResult<string>>(res);
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Nothing is shown when Assigned() reports false. The form's owner is cleared, given
        /// extended-style bits copied from mainFormHandle, and then owned by MainERPFormHandleId;
        /// mainFormHandle supplies only the style bits.
        /// </summary>
        public static void ShowNewForm(LogoBaseForm targetForm, IntPtr mainFormHandle,
            FormStartPosition position = FormStartPosition.CenterScreen)
        {
            if (!targetForm.Assigned())
                return;

            AppInit.SetWindowLong(targetForm.Handle, AppInit.GWL_HWNDPARENT, (IntPtr)0);
            // Keeps only the bit selected by mask 128 from the main window's extended style and
            // writes it as the form's entire extended style, replacing the form's own bits.
            AppInit.SetWindowLong(targetForm.Handle, AppInit.GWL_EXSTYLE,
                (((uint)AppInit.GetWindowLong(mainFormHandle, AppInit.GWL_EXSTYLE)) & 128u));
            AppInit.SetWindowLong(targetForm.Handle, AppInit.GWL_HWNDPARENT, AppHelper.MainERPFormHandleId);

            // TopMost is cleared so the form stacks through its owner instead of above every
            // window.
            targetForm.StartPosition = position;
            ((Form) targetForm).TopMost = false;

            // Show is modeless, so this method returns while the form stays open.
            targetForm.Show();
        }

        /// <summary>
        /// Same ownership and style steps as ShowNewForm, but the form is kept off the taskbar and
        /// shown modally.
        /// </summary>
        public static void ShowNewFormAsDialog(LogoBaseForm targetForm, LogoBaseForm mainForm,
            FormStartPosition position = FormStartPosition.CenterScreen)
        {
            if (!targetForm.Assigned())
                return;

            AppInit.SetWindowLong(targetForm.Handle, AppInit.GWL_HWNDPARENT, (IntPtr)0);
            AppInit.SetWindowLong(targetForm.Handle, AppInit.GWL_EXSTYLE,
                (((uint)AppInit.GetWindowLong(mainForm.Handle, AppInit.GWL_EXSTYLE)) & 128u));
            AppInit.SetWindowLong(targetForm.Handle, AppInit.GWL_HWNDPARENT, AppHelper.MainERPFormHandleId);

            ((Form) targetForm).ShowInTaskbar = false;
            targetForm.StartPosition = position;
            // ShowDialog blocks until the form closes, and the DialogResult is discarded.
            var res = ((Form) targetForm).ShowDialog();
        }

        #region ConfigTypes and HostActionType

        /// <summary>
        /// Member names are sent as the request type through ToString, so renaming a member changes
        /// what the host receives.
        /// </summary>
        public enum ConfigTypes
        {
            restapiversion, settings, user, connection, appInfo, userRights, appCounter, appActiveUserCount
        }

        /// <summary>
        /// Sent as actType by name, so these names must match what the host expects.
        /// </summary>
        public enum HostActionType
        {
            restApi,
            openForm,
            loadDynamicReport,
            uploadFile,
            downloadFile,
            showPDFFile
        }

        #endregion

        // Enums
        public enum PluginCategory
        {
            prtERP,
            prtLogoApp,
            prtWEB
        }
        /// <summary>
        /// The member name is sent as restMethod, for example RestMethod.GET gives "GET".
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
        /// The explicit numbers are compared with the integer "type" of incoming actions; only
        /// MaximizeRect is handled in this class.
        /// </summary>
        public enum ExecuteActionTypes
        {
            module = 1, leaf = 2, proc = 3, popupBrw = 4, popUp = 5, initApp = 6, MaximizeRect = 7
        }

        /// <summary>
        /// The @ prefix lets the keyword new be a member name; ToString returns "new" without the
        /// @.
        /// </summary>
        public enum ModeTypes
        {
            @new,
            edit,
            view,
            locate,
            check
        }
        #region Delegates

        /// <summary>
        /// Receives the raw JObject given to ProcessExecuteAction, so each handler has to check the
        /// "type" field itself.
        /// </summary>
        public delegate void ExecuteActionRaised(JObject data);

        public delegate void EventRaised(EventRequest data);

        #endregion


    }
}
