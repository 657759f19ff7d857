/*
 * Replaces Turkish-specific letters with their closest plain Latin letters so that text can be
 * compared or stored as ASCII-like strings.
 */
namespace Dorlevel.Framework.Utils.Extensions
{
    using System;
    using System.Runtime.InteropServices;

    [ComVisible(false)]
    public static class ConvertorExtensions
    {
        public static string ConvertToEnglish(this string s)
        {
            // When NotAssigned holds, the input is returned as it is instead of being processed.
            if (s.NotAssigned()) return s; 

            return s.Replace('Ğ', 'G')
                    .Replace('Ü', 'U')
                    .Replace('Ş', 'S')
                    .Replace('İ', 'I')
                    .Replace('Ö', 'O')
                    .Replace('Ç', 'C')
                    .Replace('ğ', 'g')
                    .Replace('ü', 'u')
                    .Replace('ş', 's')
                    .Replace('ö', 'o')
                    .Replace('ç', 'c')
                    .Replace('ı', 'i');
        }
    }
}
