/*
 * Static helpers shared across the service: install paths read from the registry, a cached SSO
 * settings object, Base64 and gzip string codecs, and null-or-blank checks. They also look up
 * model properties by CLR name or JSON name along dotted paths, and map period names from routes
 * to enum values and start dates. The path helpers build on GetDorlevelKokDizin, the string codecs
 * on the byte codecs, and GetPropertyInfoOfClass on GetRelatedProperty and CheckAttributes. Most
 * members are extension methods, so a call such as x.isAssigned() picks its overload by the static
 * type of x.
 */
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Text.Json.Serialization;
using System.Collections.Generic;
using System.Collections;
using System.Data;
using System.Linq;
using System.Linq.Expressions;
using System.Net.Mail;
using System.Reflection;
using System.Security.Cryptography;
using System.Web;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using Microsoft.Win32;
using TalroVia.Models;
using TalroVia.Attributes;


namespace TalroVia.Helpers
{
    public static class UtilityExtentions
    {
        /// <summary>
        /// Filled on the first GetSSOSettings call and reused by later calls.
        /// </summary>
        private static SSOSettings _settings;

        /// <summary>
        /// A custom pattern with millisecond precision. The T and the trailing Z are copied as
        /// literal characters, so the pattern does not itself convert the value to UTC.
        /// </summary>
        public static string DateFormatString
        {
            get
            {
                return "yyyy-MM-ddTHH:mm:ss.fffZ";
            }
        }

        /// <summary>
        /// Reads the install root from the 32-bit registry view under HKLM. A missing key, a
        /// missing value or any error gives "", so the path helpers below return a bare relative
        /// path such as "Servis" instead of throwing.
        /// </summary>
        public static string GetDorlevelKokDizin()
        {
            string kokDizin = "";
            try
            {
                using (var netsus18Reg = RegistryHelper.OpenSubKey(@"SOFTWARE\WOW6432Node\Dorlevel\9.0"))
                {
                    if (netsus18Reg != null)
                    {
                        var kdVal = netsus18Reg.GetValue("KokDizin");
                        if (kdVal != null)
                        {
                            // A non-string value makes the as-cast yield null, so TrimEnd throws
                            // and the catch returns "". Trailing backslashes are stripped, so
                            // C:\Root\ becomes C:\Root.
                            kokDizin = (kdVal as string).TrimEnd('\\').TrimEnd('\\');

                        }
                    }
                }


            }
            catch (Exception)
            {
                kokDizin = "";
            }
            return kokDizin;
        }
        public static string GetServiceFolderPath()
        {
            return Path.Combine(GetDorlevelKokDizin(), "Servis");
        }
        public static string GetTemelsetFolderPath()
        {
            return Path.Combine(GetDorlevelKokDizin(), "Temelset");
        }
        public static string GetMobilNotificationFileFolderPath()
        {
            // Nests under Temelset, giving <root>\Temelset\MobilBildirim; with an empty root the
            // result is just Temelset\MobilBildirim.
            return Path.Combine(GetTemelsetFolderPath(), "MobilBildirim");
        }
        public static string GetServiceX64FolderPath()
        {
            return Path.Combine(GetServiceFolderPath(), "x64");
        }

        public static SSOSettings GetSSOSettings()
        {
            if (isNotAssigned(_settings))
            {
                // SSOHelper.GetSetings is called again on a later call only if it returned null.
                _settings = SSOHelper.GetSetings();
            }
            return _settings;
        }
        public static bool IsInternalLic()
        {
            return true;
        }
        public static string Base64Decode(string base64EncodedData)
        {
            var base64EncodedBytes = System.Convert.FromBase64String(base64EncodedData);
            return System.Text.Encoding.UTF8.GetString(base64EncodedBytes);
        }
        public static string Base64Encode(string plainText)
        {
            var plainTextBytes = System.Text.Encoding.UTF8.GetBytes(plainText);
            return System.Convert.ToBase64String(plainTextBytes);
        }



        public static string GetLocalIp()
        {
            IPHostEntry host;
            // Returned when the host has no IPv4 address; DNS errors are not caught and reach the
            // caller.
            string localIP = "127.0.0.1";
            host = Dns.GetHostEntry(Dns.GetHostName());
            foreach (IPAddress ip in host.AddressList)
            {
                // Only IPv4 is accepted, and the first such address in the resolver's order wins,
                // so on a host with several addresses the result depends on that order.
                if (ip.AddressFamily == AddressFamily.InterNetwork)
                {
                    localIP = ip.ToString();
                    return localIP;
                }
            }
            return localIP;
        }


        /// <summary>
        /// Lazy: nothing runs until the result is enumerated, and the source is not modified. Each
        /// enumeration walks the source again and yields value last.
        /// </summary>
        public static IEnumerable<T> Add<T>(this IEnumerable<T> e, T value)
        {
            foreach (var item in e) yield return item;
            yield return value;
        }
        /// <summary>
        /// Null, empty and whitespace-only strings count as unassigned, so "  " gives false here.
        /// The overload is chosen statically: a string held in an object variable goes to the
        /// object overload, where "  " counts as assigned.
        /// </summary>
        public static bool isAssigned(this string tmp)
        {
            if (tmp == null || tmp == string.Empty || tmp.Trim().Length == 0)
            { return false; }
            return true;
        }
        public static bool isAssigned(this object tmp)
        {
            // DBNull.Value counts as unassigned, so database nulls read from DataRow cells behave
            // like null.
            if (tmp == null || tmp is DBNull)
            { return false; }
            return true;
        }
        public static bool HasItems(this DataTable dt)
        {
            return
                    isAssigned(dt) &&
                   dt.Rows.Count > 0;
        }
        public static bool isNotAssigned(this string tmp)
        {
            if (tmp == null || tmp == string.Empty || tmp.Trim().Length == 0)
            { return true; }
            return false;
        }

        public static bool isNotAssigned(this object tmp)
        {
            if (tmp == null || tmp is DBNull)
            { return true; }
            return false;
        }

        public static bool isFALSE(this bool value)
        {
            return !value;
        }

        public static bool isEmptyList(this IList tmp)
        {
            if (tmp == null || tmp.Count == 0)
            { return true; }
            return false;
        }
        /// <summary>
        /// With the default arguments this gives "Message | Source". The inner exception's message
        /// and source are appended only when includeInner is true and an inner exception exists.
        /// </summary>
        public static string GetError(this Exception ex, bool includeSource = true, bool includeInner = false)
        {
            return ex.Message + (includeSource ? " | " + ex.Source : "") + (includeInner && isAssigned(ex.InnerException) ? " | " + ex.InnerException.Message + " | " + ex.InnerException.Source : "");
        }
        public static bool HasItems(this IList list)
        {
            if (isAssigned(list) && list.Count > 0)
            { return true; }
            return false;
        }
        /// <summary>
        /// Reverses Compress: Base64 to bytes, then length-prefixed gzip to bytes, then UTF-8 to
        /// text.
        /// </summary>
        public static string Decompress(string input)
        {
            byte[] bytes = System.Convert.FromBase64String(input);
            Byte[] outArray = UtilityExtentions.Decompress(bytes);
            return System.Text.Encoding.UTF8.GetString(outArray);
        }
        public static string Compress(string input)
        {
            Byte[] bytes = System.Text.Encoding.UTF8.GetBytes(input);
            Byte[] outArray = UtilityExtentions.Compress(bytes);
            return System.Convert.ToBase64String(outArray);
        }

        public static byte[] Decompress(byte[] input)
        {
            using (var source = new MemoryStream(input))
            {
                byte[] lengthBytes = new byte[4];
                // The first 4 bytes hold the uncompressed length written by Compress, in
                // BitConverter's machine byte order; the gzip data starts right after them.
                source.Read(lengthBytes, 0, 4);

                var length = BitConverter.ToInt32(lengthBytes, 0);
                using (var decompressionStream = new System.IO.Compression.GZipStream(source,
                    System.IO.Compression.CompressionMode.Decompress))
                {
                    var result = new byte[length];
                    int totalRead = 0;
                    // GZipStream may return fewer bytes than asked for, so reading loops until
                    // length bytes are filled. If the stream ends early the loop stops and the
                    // rest of the array stays zero.
                    while (totalRead < length)
                    {
                        int read = decompressionStream.Read(result, totalRead, length - totalRead);
                        if (read == 0)
                        { break; }
                        totalRead += read;
                    }
                    return result;
                }
            }
        }

        public static byte[] Compress(byte[] input)
        {
            using (var result = new MemoryStream())
            {
                var lengthBytes = BitConverter.GetBytes(input.Length);
                // Writes the input length before the gzip data so Decompress can size its buffer;
                // for a 10-byte input the prefix is the 4 bytes of the int 10.
                result.Write(lengthBytes, 0, 4);

                using (var compressionStream = new System.IO.Compression.GZipStream(result,
                    System.IO.Compression.CompressionMode.Compress))
                {
                    compressionStream.Write(input, 0, input.Length);
                    compressionStream.Flush();
                }

                // ToArray is called after the gzip stream is disposed, so the gzip footer is
                // included. Disposing that stream also closes result, but MemoryStream.ToArray
                // still works on a closed stream.
                return result.ToArray();
            }
        }

        public static NtMblTableAttribute GetTableAttribute(this System.Type type)
        {
            object[] attribs = type.GetCustomAttributes(false);
            foreach (var item in attribs)
            {
                // Matches by simple class name rather than by type, and returns null when the type
                // carries no such attribute.
                if (item.GetType().Name == typeof(NtMblTableAttribute).Name)
                {
                    return (NtMblTableAttribute)item;
                }
            }
            return null;
        }

        public static PropertyInfo GetPropertyInfoOfClass(this System.Type type, string propertyName)
        {
            // Dotted paths recurse: "Customer.Address" resolves Customer on type, then looks up
            // Address on that property's type. A missing intermediate segment throws
            // NtMblException 500, while a missing last segment returns null.
            if (propertyName.Contains("."))
            {
                var firstOne = propertyName.Split('.')[0];
                var rest = propertyName.Remove(0, firstOne.Length + 1);
                PropertyInfo pro = GetRelatedProperty(type, firstOne);
                if (isAssigned(pro))
                {
                    var pType = pro.PropertyType;
                    return GetPropertyInfoOfClass(pType, rest);
                }
                else
                {
                    throw new NtMblException(500, $"Property '{firstOne}' name/attribute not found");
                }
            }
            else
            {
                return GetRelatedProperty(type, propertyName);
            }

        }

        private static PropertyInfo GetRelatedProperty(System.Type type, string propertyName)
        {
            // The CLR name is tried first, ignoring case. Only when that fails are the properties
            // scanned for a JsonPropertyName that matches, again ignoring case, and the first
            // match in GetProperties order wins.
            var property = type.GetProperty(propertyName, BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);
            if (isNotAssigned(property))
            {
                var properties = type.GetProperties();
                foreach (PropertyInfo item in properties)
                {
                    if (CheckAttributes(item, propertyName))
                    {
                        property = item; break;
                    }
                }
            }
            return property;
        }

        private static bool CheckAttributes(PropertyInfo property, string propertyName)
        {
            var attribs = property.GetCustomAttributes(false);
            if (isAssigned(attribs))
            {
                foreach (var item in attribs)
                {
                    // Compared by simple name, like GetTableAttribute. Both names are upper-cased
                    // with the invariant culture, so matching does not vary with the server's
                    // culture.
                    if (item.GetType().Name == typeof(JsonPropertyNameAttribute).Name)
                    {
                        var realAtt = (JsonPropertyNameAttribute)item;
                        if (realAtt.Name.ToUpperInvariant() == propertyName.ToUpperInvariant())
                        {
                            return true;
                        }

                    }
                }
            }
            return false;
        }



        public static bool IsFloatingType(object o)
        {
            // Uses the TypeCode of the runtime type, so decimal, float and double give true while
            // integer types, boxed ones included, give false.
            var oType = Type.GetTypeCode(o.GetType());
            switch (oType)
            {
                case TypeCode.Decimal:
                case TypeCode.Single:
                case TypeCode.Double:
                    return true;

            }
            return false;
        }
        public static bool IsDateTimeType(object o)
        {
            var oType = Type.GetTypeCode(o.GetType());
            switch (oType)
            {
                case TypeCode.DateTime:
                    return true;

            }
            return false;
        }

        public static DateTime GetStartDateOfTransactionsPeriod(this DateTime date, TransactionsPeriod periodType)
        {
            switch (periodType)
            {
                // Last10 and Today fall through and return date unchanged; the start date moves
                // back only for Weekly, HalfMonth and Monthly.
                case TransactionsPeriod.Last10:
                    break;

                case TransactionsPeriod.Today:
                    break;
                case TransactionsPeriod.Weekly:
                    return date.AddDays(-7);
                case TransactionsPeriod.HalfMonth:
                    return date.AddDays(-15);
                case TransactionsPeriod.Monthly:
                    // AddMonths clamps to the last day of the target month, so starting from a
                    // 31st whose previous month has 30 days gives the 30th.
                    return date.AddMonths(-1);
                default:
                    break;
            }
            return date;
        }

        public static TransactionsPeriod GetTransactionsPeriodType(string period)
        {
            // Matching ignores case, so "HalfMonth" and "halfmonth" both map to HalfMonth; any
            // unrecognized text yields Last10 rather than an error.
            switch (period.ToLowerInvariant())
            {
                case "last10":
                    return TransactionsPeriod.Last10;

                case "today":
                    return TransactionsPeriod.Today;

                case "weekly":
                    return TransactionsPeriod.Weekly;

                case "halfmonth":
                    return TransactionsPeriod.HalfMonth;

                case "monthly":
                    return TransactionsPeriod.Monthly;

                default:
                    return TransactionsPeriod.Last10;
            }
        }

        public static DashboardPeriod GetDashboardPeriodType(string period)
        {
            // Unrecognized text maps to Daily, so "quarterly" gives Daily and therefore a start
            // date equal to the input.
            switch (period.ToLowerInvariant())
            {
                case "daily":
                    return DashboardPeriod.Daily;

                case "weekly":
                    return DashboardPeriod.Weekly;

                case "monthly":
                    return DashboardPeriod.Monthly;

                case "yearly":
                    return DashboardPeriod.Yearly;

                default:
                    return DashboardPeriod.Daily;
            }
        }
        public static DateTime GetStartDateOfDashboardPeriod(this DateTime date, DashboardPeriod periodType)
        {
            switch (periodType)
            {
                // Daily returns the date unchanged. Yearly uses AddYears, which moves a leap day
                // to 28 February.
                case DashboardPeriod.Daily:
                    return date;


                case DashboardPeriod.Weekly:
                    return date.AddDays(-7);

                case DashboardPeriod.Monthly:
                    return date.AddMonths(-1);
                case DashboardPeriod.Yearly:
                    return date.AddYears(-1);
                default:
                    break;
            }
            return date;
        }
    }

}
