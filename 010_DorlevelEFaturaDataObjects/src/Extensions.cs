/*
 * Extension helpers for strings that go to or come from the database. ConvertFromTurkish and
 * ConvertToTurkish swap Turkish letters and Latin-1 look-alikes in opposite directions, so they
 * work as a round-trip pair. Both act only when BaseRepository reports the SQL Server client
 * provider with a non-Turkish collation. SafeSubstring clips the range instead of throwing when it
 * runs past the end.
 */
using Dorlevel.EFatura.DataObjects.Repository;
using System.Text;

namespace Dorlevel.EFatura.DataObjects
{
    [System.Runtime.InteropServices.ComVisible(false)]
    public static class Extensions
    {
        public static string ConvertFromTurkish(this string s)
        {
            // The provider and collation checks run before the null check, so they run even for
            // null or empty input. With any other provider, or with a Turkish collation, the
            // string comes back unchanged.
            if (BaseRepository.GetProviderType() != ProviderType.SystemDataSqlClient || BaseRepository.IsTurkishCollation())
                return s;

            if (string.IsNullOrEmpty(s))
                return s;

            var str = new System.Text.StringBuilder(s);

            // The effective swaps are Ğ→Ð, Ş→Þ, İ→Ý, ğ→ð, ş→þ and ı→ý. For example "Işık" becomes
            // "Iþýk", and ConvertToTurkish turns it back into "Işık".
            return str.Replace('Ğ', 'Ð').Replace('Ü', 'Ü').Replace('Ş', 'Þ').Replace('İ', 'Ý').Replace('Ö', 'Ö').Replace('Ç', 'Ç').Replace('I', 'I')
                .Replace('ğ', 'ð').Replace('ü', 'ü').Replace('ş', 'þ').Replace('i', 'i').Replace('ö', 'ö').Replace('ç', 'ç').Replace('ı', 'ý')
                .ToString();

        }

        public static string ConvertToTurkish(this string s)
        {
            if (BaseRepository.GetProviderType() != ProviderType.SystemDataSqlClient || BaseRepository.IsTurkishCollation())
                return s;

            if (string.IsNullOrEmpty(s))
                return s;

            var str = new System.Text.StringBuilder(s);

            // This chain is the inverse of the one in ConvertFromTurkish: Ð→Ğ, Þ→Ş, Ý→İ, ð→ğ, þ→ş
            // and ý→ı.
            return str.Replace('Ð', 'Ğ').Replace('Ü', 'Ü').Replace('Þ', 'Ş').Replace('Ý', 'İ').Replace('Ö', 'Ö').Replace('Ç', 'Ç').Replace('I', 'I')
               .Replace('ð', 'ğ').Replace('ü', 'ü').Replace('þ', 'ş').Replace('i', 'i').Replace('ö', 'ö').Replace('ç', 'ç').Replace('ý', 'ı')
                .ToString();
        }

        public static string SafeSubstring(this string input, int startIndex, int length)
        {
            if (string.IsNullOrEmpty(input))
                return input;

            // Take "ABCDE". (1, 3) fits and gives "BCD". (3, 10) overruns and falls through to
            // Substring(3), giving "DE". (5, 2) starts at or past the end and gives an empty
            // string.
            if (input.Length >= startIndex + length)
                return input.Substring(startIndex, length);

            if (input.Length <= startIndex)
                return string.Empty;

            return input.Substring(startIndex);
        }
    }
}
