using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;

namespace Dorlevel.Framework.Utils.Extensions
{
    [ComVisible(false)]
    public static class ObjectExtensions
    {
        /// <summary>
        /// False for null, DBNull and the empty string; true for anything else.
        /// </summary>
        public static bool Assigned(this object value)
        {
            return !(value == null || value is DBNull || (value is string text && text.Length == 0));
        }

        public static bool NotAssigned(this object value)
        {
            return !value.Assigned();
        }

        /// <summary>
        /// True when the value equals one of the given values.
        /// </summary>
        public static bool isInList(this string value, params string[] list)
        {
            return Array.IndexOf(list, value) >= 0;
        }

        public static int ToInt(this object value)
        {
            return Convert.ToInt32(value);
        }

        /// <summary>
        /// The value stored under key, or the default of V when the key is missing.
        /// </summary>
        public static V Value<T, V>(this IDictionary<T, V> dict, T key)
        {
            return dict.TryGetValue(key, out V value) ? value : default(V);
        }

        /// <summary>
        /// The whole content of the stream, from its start, as base64 text (binary content survives
        /// the round trip through <see cref="StrToStream"/>).
        /// </summary>
        public static string StreamToStr(this Stream stream)
        {
            if (stream.CanSeek)
                stream.Position = 0;
            using (var buffer = new MemoryStream())
            {
                stream.CopyTo(buffer);
                return Convert.ToBase64String(buffer.ToArray());
            }
        }

        public static MemoryStream StrToStream(this string value)
        {
            return new MemoryStream(Convert.FromBase64String(value));
        }
    }
}
