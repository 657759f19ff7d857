/*
 * Wraps Newtonsoft.Json with null-valued properties skipped, returning an empty string or
 * default(T) whenever serialization or parsing fails.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;

namespace AlvoDex.LogoApp.Common
{
    public static class JsonSerializer<T>
    {
        public static string Serialize(T obj)
        {
            string retVal;
            try
            {
                retVal= JsonConvert.SerializeObject(obj, new JsonSerializerSettings()
                {
                    NullValueHandling = NullValueHandling.Ignore
                });
            }
            catch (Exception)
            {
                retVal = String.Empty;
            }

            return retVal;
        }

        /// <summary>
        /// The argument is parsed as JSON; malformed text returns default, which is null for
        /// reference types.
        /// </summary>
        public static T DeSerialize(string xml)
        {
            T retVal;
            try
            {
                retVal = JsonConvert.DeserializeObject<T>(xml, new JsonSerializerSettings()
                {
                    NullValueHandling = NullValueHandling.Ignore
                });
            }
            catch (Exception)
            {
                retVal = default;
            }

            return retVal;
        }
    }
}
