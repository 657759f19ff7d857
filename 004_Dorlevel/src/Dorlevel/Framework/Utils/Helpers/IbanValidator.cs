/*
 * Checks an IBAN-style string in three stages joined by short-circuit &&. First the structure:
 * exactly 26 characters, digits or uppercase letters only. Next, the first two characters must be
 * letters. Last comes the mod-97 check digit. A static table maps each uppercase letter to a
 * number, from 10 for A upward, and is used when letters are turned into digits.
 */
using Dorlevel.Framework.Utils.Extensions;
using System;
using System.Collections;
using System.Linq;

namespace Dorlevel.Framework.Utils.Helpers
{
    internal sealed class IbanValidator
    {
        static readonly Hashtable IbanConversionTable;

        static IbanValidator()
        {
            IbanConversionTable = new Hashtable();
            IbanConversionTable['A'] = 10;
            IbanConversionTable['B'] = 11;
            IbanConversionTable['C'] = 12;
            IbanConversionTable['D'] = 13;
            IbanConversionTable['E'] = 14;
            IbanConversionTable['F'] = 15;
            IbanConversionTable['G'] = 16;
            IbanConversionTable['H'] = 17;
            IbanConversionTable['I'] = 18;
            IbanConversionTable['J'] = 19;
            IbanConversionTable['K'] = 20;
            IbanConversionTable['L'] = 21;
            IbanConversionTable['M'] = 22;
            IbanConversionTable['N'] = 23;
            IbanConversionTable['O'] = 24;
            IbanConversionTable['P'] = 25;
            IbanConversionTable['Q'] = 26;
            IbanConversionTable['R'] = 27;
            IbanConversionTable['S'] = 28;
            IbanConversionTable['T'] = 29;
            IbanConversionTable['U'] = 30;
            IbanConversionTable['V'] = 31;
            IbanConversionTable['W'] = 32;
            IbanConversionTable['X'] = 33;
            IbanConversionTable['Y'] = 34;
            IbanConversionTable['Z'] = 35;
        }

        static bool ValidateAlphaChars(string iban)
        {
            string alphaChars = iban.Substring(0, 2);
            bool validAlpha = true;
            foreach (char c in alphaChars)
            {
                validAlpha = (c >= 'A' && c <= 'Z');
                if (!validAlpha)
                    break;
            }
            return validAlpha;
        }

        static bool ValidateStructure(string iban)
        {
            // Null fails here before any Substring call. Lowercase letters and spaces also fail,
            // so callers must normalise input first.
            bool validStructure = iban.Assigned() && (iban.Length == 26);
            if (validStructure)
            {
                foreach (char c in iban)
                {
                    validStructure = (c >= '0' && c <= '9') || (c >= 'A' && c <= 'Z');
                    if (!validStructure)
                        break;
                }
            }
            return validStructure;
        }

        static bool ValidateControlDigit(string ibanToValidate)
        {
            // Moves the first four characters to the end and then replaces each letter with its
            // two-digit value; the result must leave a remainder of 1 when divided by 97.
            string iban = ibanToValidate.Substring(4) + ibanToValidate.Substring(0, 4);
            // Each letter grows the string by one character, so this count is the final length and
            // bounds the scan of the growing string. Replace converts every occurrence of a letter
            // at once.
            int charCount = iban.Count(t => t >= 'A' && t <= 'Z') + iban.Length;
            for (int i = 0; i < charCount; i++)
            {
                if (!(iban[i] < 'A' || iban[i] > 'Z'))
                {
                    iban = iban.Replace(iban[i].ToString(), GetNumericValue(iban[i]));
                }
            }
            // The digit string is too long for Int64, so the remainder is carried in chunks: first
            // 9 digits, then the previous remainder prefixed to the next 9, then to the rest, each
            // chunk staying within Int64.
            Int64 part1 = Convert.ToInt64(iban.Substring(0, 9)) % 97;
            Int64 part2 = Convert.ToInt64(part1.ToString() + iban.Substring(9, 9)) % 97;
            Int64 part3 = Convert.ToInt64(part2.ToString() + iban.Substring(18)) % 97;
            return (part3 == 1);
        }

        static string GetNumericValue(char c)
        {
            // Only A to Z reach here, and those are the table's only keys; the boxed value is
            // unboxed to int.
            int value = (int)IbanConversionTable[c];
            return value.ToString();
        }

        /// <summary>
        /// Validates IBAN 
        /// </summary>
        /// <param name="iban"></param>
        /// <returns></returns>
        public static bool IsValid(string iban)
        {
            // ValidateStructure runs first so the Substring calls in the later checks never see a
            // string shorter than 26 characters.
            return ValidateStructure(iban) && ValidateAlphaChars(iban) && ValidateControlDigit(iban);
        }
    }
}
