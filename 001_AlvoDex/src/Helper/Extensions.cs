/*
 * Converts number text to float under the current thread culture, accepting either comma or period
 * as the decimal mark.
 */
using System;

namespace AlvoDex.Helper
{
    public static class Extensions
    {
        public static float StringToFloat(this string strnumber)
        {
            char decSeparatorChar = Convert.ToChar(System.Threading.Thread.CurrentThread.CurrentCulture.NumberFormat.NumberDecimalSeparator);

            if (string.IsNullOrEmpty(strnumber) == true)
            {
                return 0f;
            }
            // Both ',' and '.' become the culture's separator, so "1,5" and "1.5" both parse to
            // 1.5. A grouped value such as "1.234,5" ends up with two decimal marks and
            // float.Parse throws.
            return float.Parse(strnumber.Replace(',', decSeparatorChar).Replace('.', decSeparatorChar));
        }
    }
}
