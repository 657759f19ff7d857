using Dorlevel.Framework.Utils.Extensions;
using System.Runtime.InteropServices;

namespace Dorlevel.Framework.Utils.Helpers
{
    /// <summary>
    /// Contains static methods to convert Turkish characters.
    /// </summary>
    [ComVisible(false)]
    public sealed class TurkishConvertor
    {
        /// <summary>
        /// Converts Turkish characters to their Latin-1 code page counterparts.
        /// </summary>
        /// <param name="s">String for string convertion.</param>
        /// <returns>Returns converted string.</returns>
        public static string ConvertFromTurkish(string s)
        {
            // Every mapping is one char to another, so the length is kept; a value that is not
            // assigned is returned as is.
            return s.NotAssigned() ? s :
                        s.Replace('Ğ', 'Ð').Replace('Ü', 'Ü').Replace('Ş', 'Þ').Replace('İ', 'Ý')
                        .Replace('Ö', 'Ö').Replace('Ç', 'Ç').Replace('I', 'I').Replace('ğ', 'ð')
                        .Replace('ü', 'ü').Replace('ş', 'þ').Replace('i', 'i').Replace('ö', 'ö')
                        .Replace('ç', 'ç').Replace('ı', 'ý');
        }

        /// <summary>
        /// Converts a Turkish character to its Latin-1 code page counterpart.
        /// </summary>
        /// <param name="c">Character to be converted.</param>
        /// <returns>Converted character.</returns>
        public static char ConvertFromTurkish(char c)
        {
            // Goes through the string overload so the mapping lives in one place; the result keeps
            // length one.
            return ConvertFromTurkish(c.ToString())[0];
        }

        /// <summary>
        /// Converts Latin-1 code page counterparts back to Turkish characters.
        /// </summary>
        /// <param name="s">String for string convertion.</param>
        /// <returns>Returns converted Turkish string.</returns>
        public static string ConvertToTurkish(string s)
        {
            // Inverse of ConvertFromTurkish. Text that already held Ð, Þ, Ý, ð, þ or ý before
            // conversion comes back with Turkish letters in those places, so such text does not
            // survive a round trip unchanged.
            return s.NotAssigned() ? s :
                       s.Replace('Ð', 'Ğ').Replace('Ü', 'Ü').Replace('Þ', 'Ş').Replace('Ý', 'İ')
                       .Replace('Ö', 'Ö').Replace('Ç', 'Ç').Replace('I', 'I').Replace('ð', 'ğ')
                       .Replace('ü', 'ü').Replace('þ', 'ş').Replace('i', 'i').Replace('ö', 'ö')
                       .Replace('ç', 'ç').Replace('ý', 'ı');
        }

        /// <summary>
        /// Converts a Latin-1 code page counterpart back to a Turkish character.
        /// </summary>
        /// <param name="c">Character to be converted.</param>
        /// <returns>Converted Turkish character.</returns>
        public static char ConvertToTurkish(char c)
        {
            // Goes through the string overload, as ConvertFromTurkish(char) does.
            return ConvertToTurkish(c.ToString())[0];
        }

    }
}
