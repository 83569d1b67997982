using System;

namespace KioskClientService.API.App
{
    public static class DateExtensions
    {
        /// <summary>
        /// Takes a 3-character representation of the 12 months in the invariant culture and returns an int 1-12
        /// Ex: Sep returns 9
        /// </summary>
        /// <param name="month">three-character month as a string</param>
        /// <returns></returns>
        public static int GetAbbreviatedMonthNumber(this string month)
        {
            // Matching ignores case, so "SEP" also returns 9. An unrecognised value returns 0
            // because FindIndex yields -1.
            return Array.FindIndex(System.Globalization.CultureInfo.InvariantCulture.DateTimeFormat.AbbreviatedMonthNames, t => t.Equals(month, StringComparison.CurrentCultureIgnoreCase)) + 1;
        }
    }
}
