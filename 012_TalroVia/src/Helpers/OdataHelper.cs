/*
 * Turns an OData filter string into text for a SQL Server WHERE clause, checked against the
 * properties of the given model type. Quoted values are first set aside as numbered placeholders
 * and every remaining token is checked. A chain of regex rewrites then maps OData operators and
 * string functions onto T-SQL forms before the values are put back. The rewrites run in a fixed
 * order, since later patterns expect the output of earlier ones.
 */
using System.Text.RegularExpressions;
using TalroVia.Models;

namespace TalroVia.Helpers
{
    public static class OdataHelper
    {
        /// <summary>
        /// Lookahead that holds only when an even number of quotes follows up to the end, so a
        /// match sits outside any quoted literal.
        /// </summary>
        private const string OutsideQuotes = @"(?=(?:[^']*'[^']*')*[^']*$)";
        // Words a filter may use besides its model's columns: the operators and functions turned below, and OData's that SQL Server knows by the same name.
        private static readonly string[] FilterWords = { "eq", "ne", "gt", "ge", "lt", "le", "add", "sub", "div", "mod", "mul", "and", "or", "not", "in", "null",
            "contains", "startswith", "endswith", "length", "substring", "indexof", "tolower", "toupper", "year", "month", "day", "concat", "trim", "floor", "ceiling" };

        /// <summary>
        /// Rewrites funcName(expr, 'text') into expr LIKE 'text' with % on the chosen sides;
        /// contains(Name,'v0') becomes Name LIKE '%v0%', which the final restore turns into Name
        /// LIKE '%ab%' when the value was ab.
        /// </summary>
        private static string ConvertToLikeExpression(string funcName, string input, bool pStart, bool pEnd)
        {
            string likePrefix = pStart ? "%" : "";
            string likeSuffix = pEnd ? "%" : "";
            string pattern = funcName + @"\((?<str>.*?),\s*'(?<subStr>.+?)'\)";
            return Regex.Replace(input, pattern, m => $"{m.Groups["str"].Value} LIKE '{likePrefix}{m.Groups["subStr"].Value}{likeSuffix}'");
        }

        /// <summary>
        /// OData substring counts from zero while SQL Server counts from one, so each start index
        /// gets + 1, and LEN of the first argument is passed as the length to keep the rest of the
        /// string.
        /// </summary>
        private static string ConvertToSubstringExpression(string input)
        {
            // Handles a start index given by a call; since length becomes LEN before this runs,
            // substring(Name, length(Code)) arrives as substring(Name, LEN(Code)) and leaves as
            // substring(Name, LEN(Code) + 1, LEN(Name)).
            var pattern = @"substring\((?<argument>[^,]+),\s*(?<subfunction1>\w+)\((?<parameter1>.+?)\)\s*\)";
            var output = Regex.Replace(input, pattern, m =>
            {
                string p_arugment = m.Groups["argument"].Value;
                string p_subfunction1 = m.Groups["subfunction1"].Value;
                string p_parameter1 = m.Groups["parameter1"].Value;
                return $"substring({p_arugment}, {p_subfunction1}({p_parameter1}) + 1, LEN({p_arugment}))";
            });
            // Handles a one-digit start index, e.g. substring(Name, 2) becomes substring(Name, 2 +
            // 1,LEN(Name)); the next line does the same for a quoted placeholder.
            output = Regex.Replace(output, @"substring\((\w+),\s*(\d)\)", "substring($1, $2 + 1,LEN($1))");
            output = Regex.Replace(output, @"substring\('(\w+)',\s*(\d)\)", "substring('$1', $2 + 1,LEN('$1'))");
            return output;
        }

        public static string ConvertODataFilterToMSSQLWhereClause(string input, Type classType)
        {
            // String values wait as v0, v1... inside their quotes and come back at the end; outside them stand only
            // numbers, brackets, commas, the words above and the model's columns.
            var values = new List<string>();
            // A doubled quote inside a literal stays part of one value and is restored as written.
            input = Regex.Replace(input, @"'((?:[^']|'')*)'", m => { values.Add(m.Groups[1].Value); return $"'v{values.Count - 1}'"; });
            // A token is a word, a placeholder, a signed number, a space, bracket or comma;
            // anything else lands in the bad group, so a character such as / or = rejects the
            // filter.
            foreach (Match m in Regex.Matches(input, @"(?<word>[^\W\d]\w*)|'v\d+'|-?\d+(?:\.\d+)?|[\s(),]|(?<bad>.)"))
            {
                // A word passes if its lowercase form is in FilterWords or if isNotAssigned does
                // not flag what GetPropertyInfoOfClass returns for it as written.
                if (m.Groups["bad"].Success || m.Groups["word"].Success && !FilterWords.Contains(m.Value.ToLowerInvariant()) && classType.GetPropertyInfoOfClass(m.Value).isNotAssigned())
                    throw new NtMblException(500, $"Invalid filter term '{m.Value}'");
            }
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
            // CHARINDEX takes the sought text first and is one-based with 0 for no match, so the
            // arguments swap and - 1 gives the zero-based index or -1; the quoted form runs before
            // the next line, which would also match it.
            input = Regex.Replace(input, @"indexof\((\w+),\s*'(.+?)'\)", "(CHARINDEX('$2',$1)-1)");
            input = Regex.Replace(input, @"indexof\((\w+),\s*(.+?)\)", "(CHARINDEX($2,$1)-1)");
            input = Regex.Replace(input, @"indexof\('(\w+)',\s*'(.+?)'\)", "(CHARINDEX('$2','$1')-1)");
            input = Regex.Replace(input, @"indexof\('(\w+)',\s*(.+?)\)", "(CHARINDEX($2,'$1')-1)");
            input = Regex.Replace(input, @"tolower\((\w+)\)", "LOWER($1)");
            input = Regex.Replace(input, @"tolower\('(\w+)'\)", "LOWER('$1')");
            input = Regex.Replace(input, @"toupper\((\w+)\)", "UPPER($1)");
            input = Regex.Replace(input, @"toupper\('(\w+)'\)", "UPPER('$1')");

            // The optional % groups keep wildcards the LIKE rewrite placed beside a placeholder;
            // the number indexes values in the order the literals appeared.
            return Regex.Replace(input, @"'(%?)v(\d+)(%?)'", m => $"'{m.Groups[1].Value}{values[int.Parse(m.Groups[2].Value)]}{m.Groups[3].Value}'");
        }
    }
}
