using System.Text.RegularExpressions;

namespace TalroVia.Helpers
{
    public static class OdataHelper
    {
        private const string OutsideQuotes = @"(?=(?:[^']*'[^']*')*[^']*$)";

        private static string ConvertToLikeExpression(string funcName, string input, bool pStart, bool pEnd)
        {
            string likePrefix = pStart ? "%" : "";
            string likeSuffix = pEnd ? "%" : "";
            string pattern = funcName + @"\((?<str>.*?),\s*'(?<subStr>.+?)'\)";
            return Regex.Replace(input, pattern, m => $"{m.Groups["str"].Value} LIKE '{likePrefix}{m.Groups["subStr"].Value}{likeSuffix}'");
        }

        private static string ConvertToSubstringExpression(string input)
        {
            var pattern = @"substring\((?<argument>[^,]+),\s*(?<subfunction1>\w+)\((?<parameter1>.+?)\)\s*\)";
            var output = Regex.Replace(input, pattern, m =>
            {
                string p_arugment = m.Groups["argument"].Value;
                string p_subfunction1 = m.Groups["subfunction1"].Value;
                string p_parameter1 = m.Groups["parameter1"].Value;
                return $"substring({p_arugment}, {p_subfunction1}({p_parameter1}) + 1, LEN({p_arugment}))";
            });
            output = Regex.Replace(output, @"substring\((\w+),\s*(\d)\)", "substring($1, $2 + 1,LEN($1))");
            output = Regex.Replace(output, @"substring\('(\w+)',\s*(\d)\)", "substring('$1', $2 + 1,LEN('$1'))");
            return output;
        }

        public static string ConvertODataFilterToMSSQLWhereClause(string input)
        {
            // Logical operators
            input = Regex.Replace(input, @"\b(eq)\b" + OutsideQuotes, "=");
            input = Regex.Replace(input, @"\b(ne)\b" + OutsideQuotes, "<>");
            input = Regex.Replace(input, @"\b(gt)\b" + OutsideQuotes, ">");
            input = Regex.Replace(input, @"\b(ge)\b" + OutsideQuotes, ">=");
            input = Regex.Replace(input, @"\b(lt)\b" + OutsideQuotes, "<");
            input = Regex.Replace(input, @"\b(le)\b" + OutsideQuotes, "<=");
            // Arithmetic operators
            input = Regex.Replace(input, @"\b(add)\b" + OutsideQuotes, "+");
            input = Regex.Replace(input, @"\b(sub)\b" + OutsideQuotes, "-");
            input = Regex.Replace(input, @"\b(div)\b" + OutsideQuotes, "/");
            input = Regex.Replace(input, @"\b(mod)\b" + OutsideQuotes, "%");
            input = Regex.Replace(input, @"\b(mul)\b" + OutsideQuotes, "*");
            // String functions
            input = ConvertToLikeExpression("contains", input, true, true);
            input = ConvertToLikeExpression("startswith", input, false, true);
            input = ConvertToLikeExpression("endswith", input, true, false);
            input = Regex.Replace(input, @"length\((\w+)\)", "LEN($1)");
            input = Regex.Replace(input, @"length\('(\w+)'\)", "LEN('$1')");
            input = ConvertToSubstringExpression(input);
            input = Regex.Replace(input, @"indexof\((\w+),\s*'(.+?)'\)", "(CHARINDEX('$2',$1)-1)");
            input = Regex.Replace(input, @"indexof\((\w+),\s*(.+?)\)", "(CHARINDEX($2,$1)-1)");
            input = Regex.Replace(input, @"indexof\('(\w+)',\s*'(.+?)'\)", "(CHARINDEX('$2','$1')-1)");
            input = Regex.Replace(input, @"indexof\('(\w+)',\s*(.+?)\)", "(CHARINDEX($2,'$1')-1)");
            input = Regex.Replace(input, @"tolower\((\w+)\)", "LOWER($1)");
            input = Regex.Replace(input, @"tolower\('(\w+)'\)", "LOWER('$1')");
            input = Regex.Replace(input, @"toupper\((\w+)\)", "UPPER($1)");
            input = Regex.Replace(input, @"toupper\('(\w+)'\)", "UPPER('$1')");

            return input;
        }
    }
}
