using Newtonsoft.Json;

namespace AlvoDex.Model
{
    /// <summary>
    /// The host's "connection" answer. The master connection reaches the database the host names;
    /// SqlConnectionString is the firm's own database when it has one.
    /// </summary>
    public class HostToPluginConnectionConfigModel : IHostToPluginConnectionConfig
    {
        public string serverName { get; set; }
        public string userName { get; set; }
        public string passWord { get; set; }
        public string DBName { get; set; }
        public string SqlConnectionString { get; set; }
        public string SqlConnectionStringMaster => "Server=" + serverName + ";User Id=" + userName + ";Password=" + passWord + ";Database=" + DBName + ";";
    }

    /// <summary>
    /// The host's "user" answer.
    /// </summary>
    public class HostUserConfigResponseModel
    {
        public string Username { get; set; }
        public string UserNr { get; set; }
        public string UserPass { get; set; }
        public short FirmNr { get; set; }
        public byte CurrentPeriod { get; set; }
    }

    public class UserRightsConfigRequestModel
    {
        public string type { get; set; } = "userRights";
        public string progid { get; set; }
    }

    public class DbInfoModel
    {
        [JsonProperty("serverName")]
        public string ServerName { get; set; }
        [JsonProperty("userName")]
        public string Username { get; set; }
        [JsonProperty("passWord")]
        public string Password { get; set; }
        [JsonProperty("DBName")]
        public string DatabaseName { get; set; }
        public string TigerDatabaseName { get; set; }
        public string Connection => "Server=" + ServerName + ";User Id=" + Username + ";Password=" + Password + ";Database=" + DatabaseName + ";";
    }

    public class FirmInfoModel
    {
        [JsonProperty("FirmNr")]
        public int FirmNumber { get; set; }
        public int CurrentPeriod { get; set; }
        [JsonProperty("UserNr")]
        public int UserNumber { get; set; }
        [JsonProperty("UserName")]
        public string Username { get; set; }
        public string AppVersion { get; set; }
        public string SSOToken { get; set; }
        public int Branch { get; set; }
        public int Id { get; set; }
        public string FirmName { get; set; }
        public string Title { get; set; }
        public string OfficialTitle { get; set; }
        public int LocalCurrencyId { get; set; }
        public int LocalCurrencyType { get; set; }
        public bool CanAcceptEInvoice { get; set; }
        public bool CanUseEArchive { get; set; }
        public string KeyMd5 { get; set; }
        public string PhoneNumber { get; set; }
        public int FirmType { get; set; }
        public string VknTckn { get; set; }
    }

    public class UserInfoModel
    {
        public string Username { get; set; }
        public string Name { get; set; }
        public string Surname { get; set; }
        public string Email { get; set; }
        public string FullName => Name + " " + Surname;
    }

    public class LoginSettings
    {
        public string Connection { get; set; }
        public string LogoCcClientId { get; set; }
        public string LogoCcClientSecret { get; set; }
    }
}
