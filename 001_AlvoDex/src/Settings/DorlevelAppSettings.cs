using Newtonsoft.Json;
using AlvoDex.Model;

namespace AlvoDex.Settings
{
    /// <summary>
    /// The host's connection and user for a NetOpenX50 company session, read anew on each call of
    /// initAppSettingsValues.
    /// </summary>
    public sealed class DorlevelAppSettings
    {
        public static DorlevelAppSettings instance;

        public DbInfoModel DbInfo { get; set; }
        public FirmInfoModel FirmInfo { get; set; }

        public static void initAppSettingsValues()
        {
            instance = new DorlevelAppSettings
            {
                DbInfo = JsonConvert.DeserializeObject<DbInfoModel>(Logic.host.GetConfig(@"{""type"":""connection""}")),
                FirmInfo = JsonConvert.DeserializeObject<FirmInfoModel>(Logic.host.GetConfig(@"{""type"":""user""}"))
            };
        }
    }
}
