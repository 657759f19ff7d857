/*
 * Turns a settings object into a JSON string and back with Json.NET, keeping the text in JsonData
 * between calls. Serialize collects each property's value and attribute with GetJsonMetadata and
 * hands them to NJsonSettingsConverter. Deserialize parses JsonData into the setting type given to
 * the constructor, so JsonData must be set first.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Newtonsoft.Json;

namespace Dorlevel.Framework.Settings
{
    [ComVisible(false)]
    public class NJsonSettingSerializer : NSettingsSerializer
    {
        public NJsonSettingSerializer(Type settingType) : base(settingType)
        {

        }

        private string _jsonData;
        public string JsonData
        {
            get { return _jsonData; }
            set { _jsonData = value; }
        }

        public override void Serialize(NSettingsBase settings)
        {
            Dictionary<string, object> values = GetJsonMetadata(settings);
            var settSerializer = new JsonSerializerSettings
            {
                Converters = new List<JsonConverter>()
                {
                    new NJsonSettingsConverter(values)
                }
            };

            JsonData = JsonConvert.SerializeObject(settings, settSerializer);
        }

        public override NSettingsBase Deserialize()
        {
            return (NSettingsBase)JsonConvert.DeserializeObject(JsonData, _settingType);
        }
    }

}
