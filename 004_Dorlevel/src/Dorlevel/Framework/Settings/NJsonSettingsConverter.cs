/*
 * Adds a shared "Metadata" object to every settings object written to JSON. It applies to any type
 * derived from NSettingsBase. The metadata dictionary comes in through the constructor.
 */
using Dorlevel.Framework.Utils.Extensions;
using System;
using System.Collections.Generic;
using Dorlevel.Framework.Types;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Dorlevel.Framework.Settings
{
    [System.Runtime.InteropServices.ComVisible(false)]
    public class NJsonSettingsConverter : JsonConverter
    {
        private Dictionary<string, object> _metadata;
        public NJsonSettingsConverter(Dictionary<string, object> metadata) 
        {
            this._metadata = metadata;
        }
        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
          
            // Converts the value with a default serializer first, so the settings object's own
            // properties come before the appended metadata.
            JObject o = JObject.FromObject(value);
            // JObject.Add throws ArgumentException if the converted object already has a property
            // named "Metadata".
            o.Add("Metadata", JToken.FromObject(this._metadata));
            o.WriteTo(writer);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            return null;
        }

        public override bool CanConvert(Type objectType)
        {
            // Matches NSettingsBase itself and every type derived from it.
            return typeof(NSettingsBase).IsAssignableFrom(objectType);

        }

    }
}
