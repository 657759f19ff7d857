using System.Text.RegularExpressions;

namespace TalroVia.Helpers
{
    public static class OdataHelper
    {
        private static string ConvertToLikeExpression(string funcName, string input, bool pStart, bool pEnd)
        {
            string tmpStart = pStart ? "%" : "";
            string tmpEnd = pEnd ? "%" : "";
            string pattern = funcName + @"\((?<str>.*?),\s*'(?<subStr>.+?)'\)";
            var output = Regex.Replace(input, pattern, m => $"{m.Groups["str"].Value} LIKE '{tmpStart}{m.Groups["subStr"].Value}{tmpEnd}'");
            return output;
        }

        private static string ConvertToSubstringExpression(string input)
        {
            var pattern = @"substring\((?<argument>[^,]+),\s*(?<subfunction1>\w+)\((?<parameter1>.+?)\)\s*\)";
            var output = Regex.Replace(input, pattern, m =>
            {
                string p_arugment = m.Groups["argument"].Value;
                string p_subfunction1 = m.Groups["subfunction1"].Value;
                string p_parameter1 = m.Groups["parameter1"].Value;
                return $"substring({p_arugment}, {p_subfunction1}({p_parameter1}), LEN({p_arugment}))";
            });
            output = Regex.Replace(output, @"substring\((\w+),\s*(\d)\)", "substring($1, $2,LEN($1))");
            output = Regex.Replace(output, @"substring\('(\w+)',\s*(\d)\)", "substring('$1', $2,LEN('$1'))");
            return output;
        }

        public static string ConvertODataFilterToMSSQLWhereClause(string input)
        {
            // Logical operators
            input = Regex.Replace(input, @"\b(eq)\b", "=");
            input = Regex.Replace(input, @"\b(ne)\b", "<>");
            input = Regex.Replace(input, @"\b(gt)\b", ">");
            input = Regex.Replace(input, @"\b(ge)\b", ">=");
            input = Regex.Replace(input, @"\b(lt)\b", "<");
            input = Regex.Replace(input, @"\b(le)\b", "<=");
            // Arithmetic operators
            input = Regex.Replace(input, @"\b(add)\b", "+");
            input = Regex.Replace(input, @"\b(sub)\b", "-");
            input = Regex.Replace(input, @"\b(div)\b", "/");
            input = Regex.Replace(input, @"\b(mod)\b", "%");
            input = Regex.Replace(input, @"\b(mul)\b", "*");
            // String functions
            input = ConvertToLikeExpression("contains", input, true, true);
            input = ConvertToLikeExpression("startswith", input, false, true);
            input = ConvertToLikeExpression("endswith", input, true, false);
            input = Regex.Replace(input, @"length\((\w+)\)", "LEN($1)");
            input = Regex.Replace(input, @"length\('(\w+)'\)", "LEN('$1')");
            input = Regex.Replace(input, @"indexof\((\w+),\s*'(.+?)'\)", "CHARINDEX('$2',$1)");
            input = Regex.Replace(input, @"indexof\((\w+),\s*(.+?)\)", "CHARINDEX($2,$1)");
            input = Regex.Replace(input, @"indexof\('(\w+)',\s*'(.+?)'\)", "CHARINDEX('$2','$1')");
            input = Regex.Replace(input, @"indexof\('(\w+)',\s*(.+?)\)", "CHARINDEX($2,'$1')");
            input = ConvertToSubstringExpression(input);
            input = Regex.Replace(input, @"tolower\((\w+)\)", "LOWER($1)");
            input = Regex.Replace(input, @"tolower\('(\w+)'\)", "LOWER('$1')");
            input = Regex.Replace(input, @"toupper\((\w+)\)", "UPPER($1)");
            input = Regex.Replace(input, @"toupper\('(\w+)'\)", "UPPER('$1')");

            return input;
        }
    }
}
