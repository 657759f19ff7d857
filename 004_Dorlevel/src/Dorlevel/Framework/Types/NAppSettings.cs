/*
 * Reads string values from the application configuration's appSettings section, with a default for
 * missing keys. It can also convert the value to a requested type.
 */
using System;
using Dorlevel.Framework.Utils.Extensions;

namespace Dorlevel.Framework.Types
{
    [System.Runtime.InteropServices.ComVisible(false)]
    public class NAppSettings
    {
        public static string ReadSetting(string key, string defaultValue = "")
        {

            var retVal = System.Configuration.ConfigurationManager.AppSettings.Get(key);
            // A key absent from appSettings comes back null and is replaced by the default.
            if (retVal.NotAssigned())
                retVal = defaultValue;
            return retVal;
        }

        public static T ReadSetting<T>(string key, T defaultValue = default(T))
        {
            var value = System.Configuration.ConfigurationManager.AppSettings.Get(key);
            
            // Convert.ChangeType turns "42" into 42 for int, but throws FormatException for text
            // such as "abc" instead of falling back to the default.
            return (value.Assigned())?(T)Convert.ChangeType(value, typeof(T)):defaultValue;
        }
    }
}
