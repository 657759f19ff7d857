/*
 * Converters and a generic helper move objects to and from JSON with System.Text.Json. The date
 * converter reads a string by trying a fixed format first and two looser parses after that. It
 * writes with the same format, so dates written here read back on the first attempt. The generic
 * helper builds new options on every call: writing uses camelCase names and drops null members,
 * and reading matches names regardless of case and accepts enum names as strings.
 */
using System;
using System.Globalization;
using System.Text;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace TalroVia.Helpers
{
    public class DorlevelDateTimeConverter : JsonConverter<DateTime>
    {
        public override DateTime Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
        {
            // This stays default (DateTime.MinValue) when the token is a JSON null, because a null
            // string skips the whole parse chain.
            DateTime dateTimeValue = new DateTime();

            string? dateTimeString = reader.GetString();

            // Each parse runs only if the one before it failed: the exact format with invariant
            // culture, then the current culture (null provider), then invariant culture.
            // RoundtripKind keeps a UTC or offset marker in Kind. A JsonException is thrown only
            // when all three fail.
            if (dateTimeString != null
                && !DateTime.TryParseExact(dateTimeString, UtilityExtentions.DateFormatString, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind, out dateTimeValue)
                && !DateTime.TryParse(dateTimeString, null, DateTimeStyles.RoundtripKind, out dateTimeValue)
                && !DateTime.TryParse(dateTimeString, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind, out dateTimeValue))
                throw new JsonException($"Unable to convert \"{dateTimeString}\" to DateTime.");

            return dateTimeValue;
        }

        public override void Write(Utf8JsonWriter writer, DateTime dateTimeValue, JsonSerializerOptions options)
        {
            writer.WriteStringValue(dateTimeValue.ToString(UtilityExtentions.DateFormatString, CultureInfo.InvariantCulture));
        }
    }

    public class DorlevelStringConverter : JsonConverter<string>
    {
        public override string Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
        {
            // Reading runs the token text through DBExtentions.ConvertToTurkish, and writing does
            // the same before encoding with Encoding.Default.
            return DBExtentions.ConvertToTurkish(reader.GetString());
        }

        public override void Write(Utf8JsonWriter writer, string stringValue, JsonSerializerOptions options)
        {
            writer.WriteStringValue(Encoding.Default.GetBytes(DBExtentions.ConvertToTurkish(stringValue)));
        }
    }
    
    public static class NtMblJSonSerializer<T>
    {
        public static string Serialize(T obj)
        {
            // These options are used only for writing: camelCase names, indented output, null
            // members left out, and only the date converter registered.
            var options = new JsonSerializerOptions
            {
                WriteIndented = true,
                PropertyNameCaseInsensitive = true,
                PropertyNamingPolicy = JsonNamingPolicy.CamelCase,
                DefaultIgnoreCondition = JsonIgnoreCondition.WhenWritingNull,
                Converters =
                {
                    new DorlevelDateTimeConverter()
                }
            };
            return JsonSerializer.Serialize(obj, options);
        }

        public static T? DeSerialize(string Data)
        {
            // These options are used only for reading: property names match in any case, and enum
            // members can arrive as their names.
            var options = new JsonSerializerOptions
            {
                WriteIndented = true,
                PropertyNameCaseInsensitive = true,
                Converters =
                {
                    new DorlevelDateTimeConverter(),
                    new JsonStringEnumConverter()
                }
            };
            return JsonSerializer.Deserialize<T>(Data, options);
        }
    }
}
