using System;
using System.Text;
using Newtonsoft.Json;

namespace BriraRia
{
    public static class UtiliyExtentions
    {
        /// <summary>
        /// Dates in SQL literals and in JSON answers: ISO 8601, which SQL Server reads the same way
        /// whatever the session language.
        /// </summary>
        public const string DateFormatString = "yyyy-MM-ddTHH:mm:ss";

        public static string Base64Decode(this string base64EncodedData)
        {
            return Encoding.UTF8.GetString(Convert.FromBase64String(base64EncodedData));
        }

        /// <summary>
        /// DBNull counts as unassigned, like null.
        /// </summary>
        public static bool isAssigned(this object value)
        {
            return value != null && !(value is DBNull);
        }
    }

    public static class JSonSerializer<T>
    {
        public static T DeSerialize(string Data)
        {
            return JsonConvert.DeserializeObject<T>(Data);
        }
    }
}
