/*
 * String extensions that swap Turkish letters for substitute characters and swap six of them back,
 * plus a helper that sets the read-only flag on every column of a DataTable.
 */
using System.Data;
using System.Text;
using System.Text.RegularExpressions;

namespace TalroVia.Helpers
{
    public static class DBExtentions
    {
        public static string ConvertFromTurkish(this string s)
        {
            if (string.IsNullOrEmpty(s))
                return s;

            StringBuilder sb = new StringBuilder(s);
            // Null or empty input comes back as is; otherwise each letter is replaced across the
            // whole string, e.g. "Şişli" becomes "Þiþli" and dotless ı becomes ý.
            return sb.Replace('Ğ', 'Ð').Replace('Ü', 'Ü').
                Replace('Ş', 'Þ').Replace('İ', 'Ý').Replace('Ö', 'Ö').Replace('Ç', 'Ç').
                    Replace('I', 'I').
                 Replace('ğ', 'ð').Replace('ü', 'ü').Replace('ş', 'þ').Replace('i', 'i').
                Replace('ö', 'ö').Replace('ç', 'ç').Replace('ı', 'ý').ToString();
        }

        public static string ConvertToTurkish(this string s)
        {
            if (string.IsNullOrEmpty(s))
                return s;

            // Only six substitutes are mapped back, so "Þiþli" returns to "Şişli"; the default
            // branch is unreachable because the pattern matches only those six characters.
            Regex regexReplaceFromDorleVel = new Regex("Ð|Þ|Ý|ð|þ|ý");

            MatchEvaluator matchEvaluator = new MatchEvaluator((Match match) =>
            {
                switch (match.Value)
                {
                    case "Ð":
                        return "Ğ";
                    case "Þ":
                        return "Ş";
                    case "Ý":
                        return "İ";
                    case "ð":
                        return "ğ";
                    case "þ":
                        return "ş";
                    case "ý":
                        return "ı";

                    default:
                        throw new Exception("Unexpected match!");
                }
            });

            return regexReplaceFromDorleVel.Replace(s, matchEvaluator);
        }

        public static void SetAllColumnsReadOnly(DataTable dataTable, bool readOnlyValue)
        {
            foreach (DataColumn column in dataTable.Columns)
            {
                // Columns already holding the requested value are left untouched.
                if (column.ReadOnly != readOnlyValue)
                    column.ReadOnly = readOnlyValue;
            }
        }
    }
}
