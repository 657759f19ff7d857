/*
 * Acts as the plugin's gateway to its host ERP. It reads connection, user, app and rights
 * configuration from the static host as JSON, caches each on first use, and forwards actions such
 * as a REST ping or a form-open request through the same host. DBInfo depends on User, because
 * choosing the firm's own database needs the firm number. CapiFirm depends on both DBInfo and
 * User. ResetUser drops the user, connection and rights caches so the next access fetches them
 * again.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Diagnostics;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;
using Newtonsoft.Json;
using AlvoDex.LogoApp.Models;
using AlvoDex.Model;
using AlvoDex.Shared.Enums;
using AlvoDex.Tiger.Model;
using Capifirm = AlvoDex.Tiger.Model.CapiFirm;
using static AlvoDex.AppHelper;
using Action = System.Action;
using AppRight = AlvoDex.Shared.Enums.AppRight;
using ConfigTypes = AlvoDex.Shared.Enums.ConfigTypes;

namespace AlvoDex
{
    public class Logic
    {
        #region Constructor

        /// <summary>
        /// Assigned in the constructor. AppSettings also reads it statically, so a Logic must be
        /// constructed before AppSettings.Instance first loads.
        /// </summary>
        public static LPlugin.ILogoPluginHost host;
        /// <summary>
        /// Backing cache for DBInfo. Null means the next DBInfo read fetches and rebuilds it, which
        /// is also the state after a failed load or ResetUser.
        /// </summary>
        public HostToPluginConnectionConfigModel DbInfoCache;
        private HostUserConfigResponseModel UserCache;
        private AppSetting AppSettingsCache;
        public static IntPtr MainERPFormHandleId;
        private const string _ipAddress = "127.0.0.1";
        private Action<string, bool> SignalRMessageActionOAuth;
        private Action<string> SignalRMessageActionOtp;
        private Action DashboardEftF9;
        private Action<string> Outbox;
        private Action CloseDashboard;
        internal Action<bool> EnableForms;
        public const string UnitTestString = "UnitTestr";

        /// <summary>
        /// Win32 IsZoomed reports whether the given window is maximized.
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "IsZoomed")]
        private static extern bool IsZoomed(IntPtr hWnd);

        private bool _agreed = false;
        public bool IsWaitingAuth = false;

        #endregion


        /// <summary>
        /// Binds the static host and probes for the ERP processes by name. A failure in the lookup
        /// is reported in a message box instead of propagating, so construction still completes.
        /// </summary>
        public Logic()
        {
            host = AppInit._Host;

            var validExeNames = new[] { "LENGINE3", "LMAINENG2" };
            try
            {
                var dorleVelProcess = validExeNames.SelectMany(Process.GetProcessesByName).FirstOrDefault();
            }
            catch (InvalidOperationException ex)
            {
                MessageBox.Show("ERP uygulamasına bağlantı başarısız (" + string.Join(", ", validExeNames) + ")" + "\r\n\r\n" + ex.ToString());
            }
            catch (Exception ex)
            {
                MessageBox.Show("ERP uygulamasına bağlantı başarısız (" + string.Join(", ", validExeNames) + ")" + "\r\n\r\n" + ex.ToString());
            }
        }
        public int? HostAppId { get; set; }

        /// <summary>
        /// Creates the COM kernel through late binding and returns its Version. Because the call is
        /// dynamic, a missing member surfaces only at run time as a binder exception.
        /// </summary>
        public string getDorlevelVersion()
        {
            dynamic KernelInstance;                   //NETOPENX50 nesnesine bağlanır
            KernelInstance = new NetOpenX50.Kernel();
            return KernelInstance.Version;
        }

        #region Configuration
        /// <summary>
        /// Fetches the connection config from the host once, then picks the SQL connection string.
        /// If the firm's L_CAPIFIRM row names its own database, a string is built from the server,
        /// user and password fields with that database. Otherwise the master string is used
        /// unchanged. For example, a firm whose DBNAME is non-empty yields "Server=...;Database="
        /// followed by that name.
        /// </summary>
        public HostToPluginConnectionConfigModel DBInfo
        {
            get
            {
                if (DbInfoCache == null)
                {
                    try
                    {
                        DbInfoCache = JsonConvert.DeserializeObject<HostToPluginConnectionConfigModel>(host.GetConfig(JsonConvert.SerializeObject(new { type = ConfigTypes.connection.ToString() })));
                        // HaveFirmSpecialDb sets FirmDbName, which the next line reads, so the
                        // check must run first. It also triggers the first User load.
                        if (HaveFirmSpecialDb(DbInfoCache, User.FirmNr))
                            DbInfoCache.SqlConnectionString = "Server=" + DbInfoCache.serverName + ";User Id=" + DbInfoCache.userName + ";Password=" + DbInfoCache.passWord + ";Database=" + FirmDbName + ";";
                        else
                            DbInfoCache.SqlConnectionString = DbInfoCache.SqlConnectionStringMaster;
                    }
                    catch (Exception)
                    {
                        // Clearing the cache before rethrowing lets the next read retry instead of
                        // returning a half-built model.
                        DbInfoCache = null;
                        throw;
                    }
                }
                return DbInfoCache;
            }
        }

        public string FirmDbName { get; set; } = string.Empty;
        public string IdmPassword { get; } = string.Empty;

        /// <summary>
        /// Looks up the firm's DBNAME through the master connection. FirmDbName is cleared first so
        /// a value from an earlier call cannot survive a failed or empty lookup. Exceptions are
        /// caught and leave it empty, and a NULL DBNAME converts to an empty string, so both cases
        /// return false.
        /// </summary>
        private bool HaveFirmSpecialDb(HostToPluginConnectionConfigModel model, short firmNmbr)
        {
            string sqlFirmDb = "SELECT [DBNAME],[NR] FROM L_CAPIFIRM WHERE [NR]=@firmNmbr";
            FirmDbName = string.Empty;

            try
            {

                using (var connection = new SqlConnection(model.SqlConnectionStringMaster))
                {
                    connection.Open();
                    using (SqlCommand cmd = new SqlCommand(sqlFirmDb, connection))
                    {
                        cmd.Parameters.AddWithValue("firmNmbr", firmNmbr);
                        using (SqlDataReader reader = cmd.ExecuteReader())
                        {
                            if (reader.Read())
                                FirmDbName = reader["DBNAME"].ToString();
                        }
                    }


                }

            }
            catch (Exception e)
            {


            }

            return !string.IsNullOrEmpty(FirmDbName);
        }



        // kullanıcıyı host'tan çeker
        internal HostUserConfigResponseModel User
        {
            // Cached after the first host call. If the reply deserializes to null, the cache stays
            // null and the next read asks the host again.
            get
            {
                if (UserCache == null)
                {
                    var txt = host.GetConfig(@"{""type"":""user""}");
                    UserCache = JsonConvert.DeserializeObject<HostUserConfigResponseModel>(txt);
                }
                return UserCache;
            }
        }

        // appı host'tan çeker
        internal AppSetting appSettings
        {
            get
            {
                if (AppSettingsCache == null)
                {
                    var txt = host.GetConfig(@"{""type"":""appInfo""}");
                    AppSettingsCache = JsonConvert.DeserializeObject<AppSetting>(txt);
                }

                return AppSettingsCache;
            }
        }

        private List<UserRight> UserRightsCache = null;
        private List<UserRight> UserRights
        {
            get
            {
                if (UserRightsCache == null)
                {
                    var query = JsonConvert.SerializeObject(new UserRightsConfigRequestModel { progid = "eLogoBanking.AppInit" });
                    var json = host.GetConfig(query);
                    UserRightsCache = JsonConvert.DeserializeObject<List<UserRight>>(json);
                }
                return UserRightsCache;
            }
        }

        internal bool useMockServices => false;

        internal string ExecuteHostAction(string text)
        {
            return host.ExecuteAction(text);
        }

        /// <summary>
        /// Clears only the user, connection and rights caches. AppSettingsCache and CapiFirmCache
        /// keep their loaded values.
        /// </summary>
        internal void ResetUser()
        {
            UserCache = null;
            DbInfoCache = null;
            UserRightsCache = null;
        }

        /// <summary>
        /// True when any right from the host carries a tag equal to the enum's integer value. The
        /// first call loads the rights, and a null list would make Any throw ArgumentNullException.
        /// </summary>
        internal bool IsAuthorized(AppRight right)
        {
            return UserRights.Any(userRight => userRight.tag == (int)right);
        }

        internal void ShowError(Exception ex)
        {
            var str = new StringBuilder();
            str.AppendLine("Çalışma sırasında beklenmeyen bir hata oluştu. " + ex.Message);
            str.AppendLine();
            str.Append(ex.ToString());
        }
        #endregion

        #region Common
        /// <summary>
        /// Picks the first process whose main window title contains one of the three markers and
        /// whose process name is one of the two browser names, then asks it to close its main
        /// window. With no match it returns without doing anything. CloseMainWindow sends a close
        /// request rather than ending the process.
        /// </summary>
        public void CloseWindow()
        {
            var processlist = Process.GetProcesses();

            var pr = processlist.Where(x =>
                {
                    if (x.MainWindowTitle.Contains("AlvoDex") || x.MainWindowTitle.Contains("Untitled") || x.MainWindowTitle.Contains("Blank Page - Internet Explorer - [InPrivate]"))
                    {
                        if (x.ProcessName == "chrome" || x.ProcessName == "iexplore")
                            return true;
                        return false;
                    }
                    return false;
                })
                .FirstOrDefault();
            processlist.Where(x =>
                {
                    if (x.MainWindowTitle.Contains("AlvoDex") || x.MainWindowTitle.Contains("Untitled") || x.MainWindowTitle.Contains("Blank Page - Internet Explorer - [InPrivate]"))
                    {
                        if (x.ProcessName == "chrome" || x.ProcessName == "iexplore")
                            return true;
                        return false;
                    }
                    return false;
                })
                .ToList();



            if (pr == null)
                return;

            pr.CloseMainWindow();
        }

        #region DomainParameters
        /// <summary>
        /// Joins user name, user number and the firm tax number with underscores. For example,
        /// user1, 4 and 1234567890 give user1_4_1234567890. Reading CapiFirm may run the firm query
        /// on first use.
        /// </summary>
        private string _uniqueInfo
        {
            get
            {
                var uname = User.Username;
                var unr = User.UserNr;
                var firmtaxnr = CapiFirm.TaxNumber;
                return uname + "_" + unr + "_" + firmtaxnr;

            }
        }

        internal enum RuntimeEnvironment
        {
            UnitTest,
            Debug,
            Test,
            Production
        }

        internal enum ExceptionHandlerGiveDirections
        {
            None,
            NullResult,
            Continue
        }

        #endregion

        Capifirm CapiFirmCache;
        /// <summary>
        /// Built on first access from the master connection string, firm number, current period and
        /// user number. The user number fills the query's termNr parameter. A Select that throws
        /// leaves the cache null, so the next access queries again.
        /// </summary>
        internal Capifirm CapiFirm => CapiFirmCache ?? (CapiFirmCache = new Tiger.Db.Capifirm(DBInfo.SqlConnectionStringMaster, User.FirmNr, User.CurrentPeriod, User.UserNr).Select());
        #endregion

        /// <summary>
        /// Sends a GET ping through the host's REST action and reports live only when the reply is
        /// a JSON object whose result_code is 0. Any failure, such as non-JSON text or a missing
        /// result_code, returns false.
        /// </summary>
        public bool IsRestServiceStatusLive()
        {
            try
            {
                var res = JsonConvert.DeserializeObject(host.ExecuteAction(@"{""actType"":""restapi"",""restApiVer"":""v1"",""progId"":""eLogoBanking.AppInit"",""restMethod"":""GET"",""urlParam"":""/methods/ping""}"));
                return (int)((Newtonsoft.Json.Linq.JObject)res)["result_code"] == 0;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Asks the host to open the form with the fixed id in check mode and parses the reply as
        /// ErpHostedResponse. A reply that is not valid JSON throws from the parse.
        /// </summary>
        public string OpenErpAccountForm()
        {
            var result = string.Empty;
            var openFormRequest = JsonConvert.SerializeObject(new
            {
                actType = "openform",
                mode = "check",
                formId = (short)531
            });

            var returnObj = host.ExecuteAction(openFormRequest);
            var hostResponse = JsonConvert.DeserializeObject<ErpHostedResponse>(returnObj);
            return result;
        }


        /// <summary>
        /// Returns the default name unless the configured app name contains one of the listed
        /// markers. Some markers are matched case-sensitively and some after ToLower. For example,
        /// a name containing "Gallero" lowers to "gallero" and selects the alternate name. With no
        /// config the default is kept.
        /// </summary>
        public static string GetAppName()
        {
            var appName = "TIGER";
            if (AppHelper.Instance().GetAppSettingConfig() != null)
            {
                string source = AppHelper.Instance().GetAppSettingConfig().name;
                if (source.Contains("Dorlevel") || source.Contains("DORLEVEL") || source.Contains("VALMEZO") || source.Contains("dorlevel") || source.ToLower().Contains("dorlevel") || source.ToLower().Contains("gallero") || source.ToLower().Contains("entegre") || source.Contains("Entegre"))
                {
                    appName = "DORLEVEL";
                }
            }
            return appName;
        }

        public string LogoCcTokenCache { get; set; }

        /// <summary>
        /// Maps status codes from the sign-in service to user-facing messages. An unknown code is
        /// not a key, so the indexer throws KeyNotFoundException while TryGetValue returns false.
        /// </summary>
        public static readonly Dictionary<string, string> ResponseError = new Dictionary<string, string>
        {
            {"STS_0000", @"Login başarılı."},
            {"STS_0001", @"Kullanıcı adı veya e-posta adresi hatalıdır."},
            {"STS_0002", @"Şifre hatalıdır."},
            {"STS_0003", @"Kullanıcı aktif değildir."},
            {"STS_0004", @"Kullanıcı hesabı kilitlenmiştir."},
            {"STS_0005", @"Kullanıcı adı veya e-posta adresi gereklidir."},
            {"STS_0006", @"Şifre gereklidir."},
            {"STS_0007", @"Kullanıcı adı veya e - posta adresi veya şifre geçersizdir."},
            {"STS_0008", @"Kullanıcı aktivasyonu gereklidir."},
            {"STS_0009", @"Kullanıcı şifresinin geçerliliği dolmuştur. Şifrenin değiştirilmesi gerekmektedir."},
            {"STS_0010", @"Kullanıcı güncelleme hatası, sistem yöneticisine başvurunuz."},
            {"STS_9999", @"Tanımlanamayan hata."},
            {"GLB_0001", @"client_id bilgisi geçersizdir."},
            {"GLB_0002", @"Geçersiz yetki talebi."},
            {"GLB_0003", @"Desteklenmeyen grant_type."},
            {"GLB_0004", @"Yetkisiz istemci."},
            {"GLB_9999", @"Global tanımlanamayan hata."},
        };
    }
}
