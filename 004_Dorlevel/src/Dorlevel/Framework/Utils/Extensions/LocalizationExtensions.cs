/*
 * Returns day and month names from a culture's DateTimeFormat as lists. The parameterless
 * overloads use the current thread's culture, and the single-name getters index into those lists.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
namespace Dorlevel.Framework.Utils.Extensions
{
    [ComVisible(false)]
    public static class LocalizationExtensions
    {
        public static string GetLocalizedDayOfWeek(System.DayOfWeek dow)
        {
            // DayOfWeek counts from Sunday as 0, matching the order of DayNames, so Monday gives
            // index 1.
            return GetLocalizedDayOfWeeks()[(int)dow];
        }

        public static List<string> GetLocalizedDayOfWeeks()
        {
            return GetLocalizedDayOfWeeks(Thread.CurrentThread.CurrentCulture);
        }

        public static List<string> GetLocalizedDayOfWeeks(CultureInfo culture)
        {
            return culture.DateTimeFormat.DayNames.ToList();
        }

        public static string GetLocalizedMonthName(int monthIndex)
        {
            // monthIndex is zero-based, so 0 gives the first month. MonthNames has 13 entries, so
            // 12 returns the thirteenth and any index outside 0 to 12 throws
            // ArgumentOutOfRangeException.
            return GetLocalizedMonthNames()[monthIndex];
        }

        public static List<string> GetLocalizedMonthNames()
        {
            return GetLocalizedMonthNames(Thread.CurrentThread.CurrentCulture);
        }

        public static List<string> GetLocalizedMonthNames(CultureInfo culture)
        {
            return culture.DateTimeFormat.MonthNames.ToList();
        }
    }

}
