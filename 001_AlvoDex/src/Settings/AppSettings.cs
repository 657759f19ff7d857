/*
 * Holds the plugin's settings as a lazily built, lock-guarded singleton. On first access it
 * deserializes appsettings.json from the assembly folder and decrypts the two client credentials.
 * It then fills connection and user data from the static Logic.host and reads a license value from
 * an XML file. Finally it loads firm and user details from the database and points DatabaseName at
 * the firm's own database when one exists. The steps must keep this order, because the database
 * reads depend on DbInfo and FirmInfo already being set.
 */
using Newtonsoft.Json;
using System.Data.SqlClient;
using System.IO;
using System.Reflection;
using System.Xml;
using AlvoDex.Common.Utility;
using AlvoDex.Model;

namespace AlvoDex.Settings
{
    public sealed class AppSettings
    {
        private static readonly string _key = "0";

        private static readonly object lockObject = new object();

        private static AppSettings instance = null;

        public static AppSettings Instance
        {
            get
            {

                // The whole check-and-load runs under the lock, so concurrent first accesses build
                // the instance once. The file-existence check still runs on every access.
                lock (lockObject)
                {
                    string appSettingsPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + "/appsettings.json";
                    bool haveAppSettings = File.Exists(appSettingsPath);

                    // Loading needs both an empty slot and the file. Once loaded, the instance is
                    // returned even if the file later disappears, and without the file it stays
                    // null.
                    if (instance == null & haveAppSettings)
                    {
                        instance = new AppSettings();
                        instance = JsonConvert.DeserializeObject<AppSettings>(File.ReadAllText(appSettingsPath));
                        instance.LoginSettings.LogoCcClientId = Crypto.DecryptStringFromBytes(System.Convert.FromBase64String(instance.LoginSettings.LogoCcClientId), _key);
                        instance.LoginSettings.LogoCcClientSecret = Crypto.DecryptStringFromBytes(System.Convert.FromBase64String(instance.LoginSettings.LogoCcClientSecret), _key);

                        // Logic.host is static and set by the Logic constructor, so a Logic must
                        // exist before this line runs.
                        instance.DbInfo = JsonConvert.DeserializeObject<DbInfoModel>(AlvoDex.Logic.host.GetConfig(@"{""type"":""connection""}"));
                        instance.FirmInfo = JsonConvert.DeserializeObject<FirmInfoModel>(AlvoDex.Logic.host.GetConfig(@"{""type"":""user""}"));
                        instance.TigerLicenseValue = GetTigerLicenseValue();
                        // UserInfo must exist before AssignFirmInfoAndUserInfoFromDb writes its
                        // fields.
                        instance.UserInfo = new UserInfoModel();
                        AssignFirmInfoAndUserInfoFromDb();

                        var firmDbName = GetFirmSpecialDatabaseName(instance.DbInfo, instance.FirmInfo.FirmNumber);

                        // The original database name is kept in TigerDatabaseName before being
                        // swapped for the firm's own database.
                        instance.DbInfo.TigerDatabaseName = instance.DbInfo.DatabaseName;
                        if (!string.IsNullOrEmpty(firmDbName))
                            instance.DbInfo.DatabaseName = firmDbName;

                    }
                    return instance;
                }
            }
        }

        public LoginSettings LoginSettings { get; set; }

        /// <summary>
        /// 0 - Exception
        /// 1 - ALL
        /// </summary>
        public int LogLevel { get; set; }

        public DbInfoModel DbInfo { get; set; }
        public FirmInfoModel FirmInfo { get; set; }
        public UserInfoModel UserInfo { get; set; }
        public string TigerLicenseValue { get; set; }
        public string PerRcXrate { get; set; }

        /// <summary>
        /// Uses model.Connection, which is read before DatabaseName is swapped. Any error is caught
        /// and yields an empty string, and a NULL DBNAME also gives an empty string, which leaves
        /// DatabaseName unchanged.
        /// </summary>
        private static string GetFirmSpecialDatabaseName(DbInfoModel model, int firmNumber)
        {
            string firmDbName = string.Empty;

            string sqlFirmDb = $"SELECT [DBNAME],[NR] FROM L_CAPIFIRM WHERE [NR]=@firmNumber";

            try
            {

                using (var connection = new SqlConnection(model.Connection))
                {
                    connection.Open();
                    using (SqlCommand cmd = new SqlCommand(sqlFirmDb, connection))
                    {
                        cmd.Parameters.AddWithValue("firmNumber", firmNumber);
                        using (SqlDataReader reader = cmd.ExecuteReader())
                        {
                            if (reader.Read())
                                firmDbName = reader["DBNAME"].ToString();
                        }
                    }


                }

            }
            catch (System.Exception e)
            {


            }

            return firmDbName;
        }

        /// <summary>
        /// Joins the firm, the user with the given number and the firm's periods, filtered to the
        /// current period. With several rows the last one wins; with none, the fields keep the
        /// values from the host JSON. A failure clears the singleton and rethrows, so the next
        /// Instance access starts over.
        /// </summary>
        private static void AssignFirmInfoAndUserInfoFromDb()
        {
            //get firm info  from db
            string sql = $@"SELECT L_CAPIFIRM.NAME, L_CAPIUSER.NAME AS CAPUSERNAME, L_CAPIFIRM.EMPLOYERIDTCNO, L_CAPIFIRM.TITLE, L_CAPIFIRM.LOCALCTYP, L_CAPIFIRM.TAXNR, L_CAPIFIRM.OFFICALTITLE, 
L_CAPIPERIOD.PERLOCALCTYPE, ACCEPTEINV, USEEARCHIVE, FIRMTYPE, L_CAPIUSER.LOGICALREF, L_CAPIUSER.EMAILA,
L_CAPIUSER.KEY_MD5,L_CAPIUSER.USERNAME, L_CAPIUSER.USERSURNAME,L_CAPIUSER.PHONENO, PERREPCURR FROM L_CAPIFIRM
                                                            JOIN L_CAPIUSER ON L_CAPIUSER.NR = @userNr
                                                            JOIN L_CAPIPERIOD ON L_CAPIPERIOD.FIRMNR = L_CAPIFIRM.NR
                                                            WHERE L_CAPIPERIOD.NR = @periodNr
                                                            AND L_CAPIFIRM.NR = @firmNr";

            try
            {

                using (var connection = new SqlConnection(instance.DbInfo.Connection))
                {
                    if (connection.State != System.Data.ConnectionState.Open)
                        connection.Open();
                    using (SqlCommand cmd = new SqlCommand(sql, connection))
                    {
                        cmd.Parameters.AddWithValue("firmNr", instance.FirmInfo.FirmNumber);
                        cmd.Parameters.AddWithValue("periodNr", instance.FirmInfo.CurrentPeriod);
                        cmd.Parameters.AddWithValue("userNr", instance.FirmInfo.UserNumber);

                        using (SqlDataReader reader = cmd.ExecuteReader())
                        {
                            while (reader.Read())
                            {
                                // The reader returns DBNull rather than null for NULL columns, so
                                // ?.ToString() gives an empty string there.
                                instance.FirmInfo.FirmName = reader["NAME"]?.ToString();
                                instance.UserInfo.Username = reader["CAPUSERNAME"]?.ToString();
                                instance.FirmInfo.Title = reader["TITLE"]?.ToString();
                                instance.FirmInfo.LocalCurrencyId = reader["PERLOCALCTYPE"] != System.DBNull.Value ? System.Convert.ToInt32(reader["PERLOCALCTYPE"]) : 0;
                                instance.FirmInfo.LocalCurrencyType = reader["LOCALCTYP"] != System.DBNull.Value ? System.Convert.ToInt32(reader["LOCALCTYP"]) : 0;
                                instance.FirmInfo.CanAcceptEInvoice = reader["ACCEPTEINV"] != System.DBNull.Value ? System.Convert.ToBoolean(reader["ACCEPTEINV"]) : false;
                                instance.FirmInfo.CanUseEArchive = reader["USEEARCHIVE"] != System.DBNull.Value ? System.Convert.ToBoolean(reader["USEEARCHIVE"]) : false;
                                instance.FirmInfo.OfficialTitle = reader["OFFICALTITLE"]?.ToString();
                                instance.UserInfo.Email = reader["EMAILA"]?.ToString();
                                instance.FirmInfo.KeyMd5 = reader["KEY_MD5"]?.ToString();
                                instance.FirmInfo.Id = reader["LOGICALREF"] != System.DBNull.Value ? System.Convert.ToInt32(reader["LOGICALREF"]) : 0;
                                instance.UserInfo.Name = reader["USERNAME"]?.ToString();
                                instance.UserInfo.Surname = reader["USERSURNAME"]?.ToString();
                                instance.FirmInfo.PhoneNumber = reader["PHONENO"]?.ToString();
                                instance.PerRcXrate = reader["PERREPCURR"]?.ToString();
                                instance.FirmInfo.FirmType = reader["FIRMTYPE"] != System.DBNull.Value ? System.Convert.ToInt32(reader["FIRMTYPE"]) : -1;

                                // FirmType 0 takes EMPLOYERIDTCNO. Any other value, including the
                                // -1 stored for NULL, takes TAXNR.
                                instance.FirmInfo.VknTckn = instance.FirmInfo.FirmType != 0 ? reader["TAXNR"]?.ToString() : reader["EMPLOYERIDTCNO"]?.ToString();
                            }
                        }
                    }


                }

            }
            catch (System.Exception e)
            {
                instance = null;
                throw;
            }
        }

        /// <summary>
        /// Reads the val attribute of the v element with id 1 under values/form, in the XML file
        /// two directories above the assembly. XmlResolver is null, so Load resolves no external
        /// resources. A missing file, node or attribute leaves the empty default.
        /// </summary>
        private static string GetTigerLicenseValue()
        {
            string licenseValue = string.Empty;
            try
            {
                var dir = Path.Combine(Path.GetFullPath(Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), @"..\..\")), @"LogoUserForm.xml");

                XmlDocument Doc = new XmlDocument();
                Doc.XmlResolver = null;
                Doc.Load(dir);
                licenseValue = Doc.SelectSingleNode(@"values/form/v[@id=1]").Attributes["val"].Value;
            }
            catch (System.Exception)
            {
            }

            return licenseValue;
        }

        /// <summary>
        /// Clears the shared static instance even though this is an instance method. The next
        /// Instance read then rebuilds everything from file, host and database.
        /// </summary>
        public void Reset() => instance = null;
    }
}
