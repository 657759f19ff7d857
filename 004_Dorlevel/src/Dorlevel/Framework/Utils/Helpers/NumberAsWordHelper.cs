/*
 * Spells a number as uppercase Turkish words followed by a currency code. ToWord formats the
 * double under the current culture, and NumberAsWordInternal splits it at that culture's decimal
 * separator. The integer part is broken into millions, thousands, hundreds, tens and units.
 * Millions and thousands are spelled by recursive calls made with fin false, so those calls add no
 * currency. The fraction is spelled as a separate number: as KURUŞ for TL, or after a comma for
 * other codes. Words are joined without spaces.
 */
using System;
using System.Globalization;
using System.Text;

namespace Dorlevel.Framework.Utils.Helpers
{
    internal class NumberAsWordHelper
    {
        /// <summary>
        /// Row 0 holds unit words and row 1 holds tens words, both indexed by digit; index 0 is
        /// empty so a zero digit adds nothing.
        /// </summary>
        private static readonly string[][] NumberNames = {
                                                               new string[]
                                                               {
                                                                    "",
                                                                    "BİR",
                                                                    "İKİ",
                                                                    "ÜÇ",
                                                                    "DÖRT",
                                                                    "BEŞ",
                                                                    "ALTI",
                                                                    "YEDİ",
                                                                    "SEKİZ",
                                                                    "DOKUZ"
                                                               },
                                                               new string[]
                                                               {
                                                                    "",
                                                                    "ON",
                                                                    "YİRMİ",
                                                                    "OTUZ",
                                                                    "KIRK",
                                                                    "ELLİ",
                                                                    "ALTMIŞ",
                                                                    "YETMİŞ",
                                                                    "SEKSEN",
                                                                    "DOKSAN"
                                                               }
                                                          };

        private static string NumberAsWordInternal(
                    string nn,            // argument: number converted to a string
                    bool fin = true,
                    string currencyCode = ""
                   )
        {
            StringBuilder result = new StringBuilder();

            // The fraction is found at the current culture's decimal separator, as
            // Convert.ToString writes it under the current culture.
            int nnDot = nn.IndexOf(CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator, StringComparison.Ordinal);

            long longPart;
            long shortPart;
            long junk;

            if (nnDot >= 0)
            {
                longPart = long.Parse(nn.Substring(0, nnDot));
                string fraction = nn.Substring(nnDot + 1);

                // A one-digit fraction is a count of tenths, so it is padded: 0.5 becomes 50.
                if (fraction.Length == 1) fraction += "0";

                shortPart = long.Parse(fraction);
            }
            else
            {
                longPart = long.Parse(nn);
                shortPart = 0;
            }

            // A zero integer part adds no words here, so 0 yields an empty string.
            if (longPart > 0)
            {
                junk = longPart / 1000000;

                if (junk > 0)
                {
                    result.Append(NumberAsWordInternal(junk.ToString(), false)).Append("MİLYON");
                    longPart -= junk * 1000000;
                }

                junk = longPart / 1000;

                if (junk > 0)
                {
                    // One thousand is spelled BİN alone, without the word for one, whereas
                    // millions always keep their count.
                    if (junk > 1)
                    {
                        result.Append(NumberAsWordInternal(junk.ToString(), false));
                    }

                    result.Append("BİN");

                    longPart -= junk * 1000;
                }

                junk = longPart / 100;

                if (junk > 0)
                {
                    // Likewise, 100 is spelled YÜZ alone. Example: 1250 gives BİN, then İKİYÜZ for
                    // the 2 hundreds, then ELLİ.
                    if (junk > 1)
                    {
                        result.Append(NumberNames[0][junk]);
                    }

                    result.Append("YÜZ");

                    longPart -= junk * 100;
                }

                junk = longPart / 10;

                if (junk > 0)
                {
                    result.Append(NumberNames[1][junk]);

                    longPart -= junk * 10;
                }

                junk = longPart;

                if (longPart > 0)
                {
                    result.Append(NumberNames[0][junk]);
                }

                // Only the outer call adds the currency. TL always follows the integer part, while
                // other codes are added here only when there is no fraction, because otherwise
                // they follow the fraction below.
                if (fin && result.Length > 0)
                {
                    if (currencyCode == "TL")
                    {
                        result.Append(" " + currencyCode);
                    }
                    else if (shortPart <= 0)
                    {
                        result.Append(" " + currencyCode);
                    }
                }
            }
            // Example: 12.5 with TL gives ONİKİ TL ELLİ KURUŞ, and with USD it gives ONİKİ , ELLİ
            // USD.
            if (shortPart > 0)
            {
                if (currencyCode == "TL")
                {
                    result.Append(' ' ).Append(NumberAsWordInternal(shortPart.ToString(), false)).Append(" KURUŞ");
                }
                else
                {
                    result.Append(" , ").Append(NumberAsWordInternal(shortPart.ToString(), false) + " " + currencyCode);
                }
            }

            return result.ToString();
        }
        public static string ToWord(double number, string currencyCode)
        {
            // Convert.ToString formats under the current culture, which is why the separator
            // search uses that same culture.
            return NumberAsWordInternal(Convert.ToString(number), true, currencyCode);
        }
    }

}
