using Brarito.Core;
using Brarito.KioskEngine.ComponentModel;
using Brarito.Lua;
using System;
using System.Globalization;
using System.Text;

namespace Brarito.KioskEngine.Kernel
{
    public static class DateFunctions
    {
        #region Lua Functions

        /// <summary>
        /// This method composes a time interval given in the second argument
        /// and adds that interval to the given date. interval is composed of a specific string format
        /// that outlines a time frame in years, months, days, hours, minutes and seconds.
        /// </summary>
        /// <param name="date">A Kernel DateObject containing information about a date.</param>
        /// <param name="interval">Must have the following format [[[years.]months.]days.]hh:mm:ss</param>
        /// <returns>A new LuaDateTable object in the future by adding an interval to a date.</returns>
        [KernelFunction(Name = "kernel.dateadd")]
        internal static LuaTable DateAdd(LuaTable date, string interval)
        {
            // A date that ToDateTime cannot read yields null; the input table is then left
            // undisposed.
            var dateTime = date.ToDateTime();
            var timeSpanText = string.Empty;
            var months = 0;
            var years = 0;

            if (dateTime == null)
            {
                return null;
            }

            // Empty segments are dropped, so "1..2:00:00" splits the same as "1.2:00:00".
            var parts = interval.Split(new[] { '.' }, StringSplitOptions.RemoveEmptyEntries);
            // Parts are read from the right: the last two always form the TimeSpan text
            // "days.hh:mm:ss", a third part from the right is months and a fourth is years. With
            // one part the text is just "hh:mm:ss". More than four parts leaves the text empty, so
            // the parse below fails and null is returned.
            switch (parts.Length)
            {
                case 1:
                    timeSpanText = parts[0];
                    break;
                case 2:
                    timeSpanText = String.Format("{0}.{1}", parts[0], parts[1]);
                    break;
                case 3:
                    timeSpanText = String.Format("{0}.{1}", parts[1], parts[2]);
                    // int.Parse throws on non-numeric months or years, unlike the TimeSpan parse,
                    // which returns null.
                    months = int.Parse(parts[0]);
                    break;
                case 4:
                    timeSpanText = String.Format("{0}.{1}", parts[2], parts[3]);
                    months = int.Parse(parts[1]);
                    years = int.Parse(parts[0]);
                    break;
            }

            TimeSpan timeSpan;
            if (!TimeSpan.TryParse(timeSpanText, out timeSpan))
            {
                return null;
            }

            if (years > 0)
                dateTime = dateTime.Value.AddYears(years);
            if (months > 0)
                dateTime = dateTime.Value.AddMonths(months);

            // The input table is disposed only on success; the early returns leave it alive.
            date.Dispose();

            dateTime = dateTime.Value.Add(timeSpan);

            return ToLuaTable(dateTime);
        }

        /// <summary>
        /// Builds a table shaped like Lua's os.date("*t"). The caller must pass a non-null value.
        /// </summary>
        private static LuaTable ToLuaTable(DateTime? workingDate)
        {
            var luaTable = new LuaTable(KernelService.Instance.LuaRuntime);

            luaTable["month"] = workingDate.Value.Month;
            luaTable["day"] = workingDate.Value.Day;
            luaTable["year"] = workingDate.Value.Year;
            luaTable["hour"] = workingDate.Value.Hour;
            luaTable["min"] = workingDate.Value.Minute;
            luaTable["sec"] = workingDate.Value.Second;
            // Lua counts weekdays from 1 = Sunday, while DayOfWeek counts from 0 = Sunday, so
            // Sunday maps to 1 and Saturday to 7.
            luaTable["wday"] = (int)workingDate.Value.DayOfWeek + 1;

            return luaTable;
        }

        /// <summary>
        /// Compares two DateObject's and returns and int that indicates whether one is greater or lesser than the other.
        /// </summary>
        /// <param name="left">A DateObject that contains information about a date.</param>
        /// <param name="right">A DateObject that contains information about a date.</param>
        /// <returns>-1 if left is less than right. 1 if left is greater than right. 0 if left equals right.</returns>
        /// <exception cref="ArgumentNullException">Thrown if left is null.</exception>
        /// <exception cref="ArgumentNullException">Thrown if right is null.</exception>
        [KernelFunction(Name = "kernel.datecompare")]
        internal static int DateCompare(LuaTable left, LuaTable right)
        {
            // Both tables are converted before the try, so the finally below disposes both even
            // when one conversion yields null and an exception is thrown.
            var leftTime = left.ToDateTime();
            var rightTime = right.ToDateTime();

            try
            {
                if (leftTime == null)
                {
                    throw new ArgumentNullException("left");
                }

                if (rightTime == null)
                {
                    throw new ArgumentNullException("right");
                }

                return leftTime.Value.CompareTo(rightTime.Value);
            }
            finally
            {
                left.Dispose();
                right.Dispose();
            }
        }

        /// <summary>
        /// Compares two string date values.
        /// </summary>
        /// <param name="left">The left string. e.g. "20130101"</param>
        /// <param name="right">The right string. e.g. "20130101"</param>
        /// <returns>-1 if left is less than right. 1 if left is greater than right. 0 if left equals right.</returns>
        [KernelFunction(Name = "kernel.stringdatecompare")]
        internal static int StringDateCompare(string left, string right)
        {
            // Compact forms such as "20130101" are read first with the invariant culture; other
            // forms fall back to parsing with the current culture.
            DateTime l, r;
            if ((ParseDateString(left, out l) || DateTime.TryParse(left, out l)) &&
                (ParseDateString(right, out r) || DateTime.TryParse(right, out r)))
            {
                return l.CompareTo(r);
            }
            // Any unparsable side makes the result 1, the same value as "left is greater".
            return 1;
        }

        [KernelFunction(Name = "kernel.getelapseddays")]
        public static object GetElapsedDays(string startDateString, string endDateString)
        {
            // Input is read as the invariant culture with seconds optional. Example: "20130101" to
            // "20130102 12:00" as "201301021200" gives 1.5.
            var formats = new[] 
            { 
                "yyyyMMdd", 
                "yyyyMMddHHmm",
                "yyyyMMddHHmmss"
            };

            DateTime parsedStartDate;
            DateTime parsedEndDate = default(DateTime);
            var startParsed = DateTime.TryParseExact(startDateString, formats, DateTimeFormatInfo.InvariantInfo, DateTimeStyles.None, out parsedStartDate);
            // The end date is parsed only if the start date parsed. A null result means either
            // value was invalid.
            var endParsed = startParsed && DateTime.TryParseExact(endDateString, formats, DateTimeFormatInfo.InvariantInfo, DateTimeStyles.None, out parsedEndDate);
            
            // Days are returned as a fractional double, boxed so that failure can come back to Lua
            // as nil.
            return (startParsed && endParsed) ? (parsedEndDate - parsedStartDate).TotalDays : (object)null;
        }

        public static bool ParseDateString(string dateString, out DateTime date)
        {
            var formats = new[] { "yyyyMMdd", "yyyyMMddHHmm", "yyyyMMddHHmmss" };
            return DateTime.TryParseExact(dateString, formats, DateTimeFormatInfo.InvariantInfo, DateTimeStyles.None, out date);
        }

        [KernelFunction(Name = "kernel.getelapsedhours")]
        internal static object GetElapsedHours(string startDateString, string endDateString)
        {
            var formats = new[] { "yyyyMMdd", "yyyyMMddHHmm", "yyyyMMddHHmmss" };

            DateTime parsedStartDate;
            DateTime parsedEndDate = default(DateTime);
            var startParsed = DateTime.TryParseExact(startDateString, formats, DateTimeFormatInfo.InvariantInfo, DateTimeStyles.None, out parsedStartDate);
            var endParsed = startParsed && DateTime.TryParseExact(endDateString, formats, DateTimeFormatInfo.InvariantInfo, DateTimeStyles.None, out parsedEndDate);
            return (startParsed && endParsed) ? (parsedEndDate - parsedStartDate).TotalHours : (object)null;
        }

        [KernelFunction(Name = "kernel.datetimeparsefromstringdate")]
        internal static LuaTable ParseFromStringDateTime(string datetime)
        {
            var formats = new[]
            {
                "yyyyMMdd",
                "yyyyMMddHHmm",
                "yyyyMMddHHmmss"
            };

            DateTime dateTime;
            if (DateTime.TryParseExact(datetime, formats, DateTimeFormatInfo.InvariantInfo, DateTimeStyles.None, out dateTime))
            {
                return ToLuaTable(dateTime);
            }
            return null;
        }

        [KernelFunction(Name = "kernel.datetimeparsefromstringtime")]
        internal static LuaTable ParseFromStringTime(string time)
        {
            DateTime result;

            try
            {
                // Parsing is pinned to en-US so that forms like "2:30 PM" read the same on any
                // machine locale. A time with no date gets today's date.
                result = DateTime.Parse(time, new CultureInfo("en-US"));
            }
            catch
            {
                return null;
            }

            return ToLuaTable(result);
        }

        [KernelFunction(Name = "kernel.gettimezone")]
        internal static string GetTimezone()
        {
            // The zone is chosen from the daylight state at the moment of the call.
            var tz = TimeZone.CurrentTimeZone.IsDaylightSavingTime(DateTime.Now)
                ? TimeZone.CurrentTimeZone.DaylightName
                : TimeZone.CurrentTimeZone.StandardName;

            var sb = new StringBuilder();
            foreach (var part in tz.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries))
            {
                // Keeps each word's first letter to form an abbreviation, e.g. "Eastern Standard
                // Time" becomes "EST".
                sb.Append(part[0]);
            }
            return sb.ToString();
        }

        [KernelFunction(Name = "kernel.tolocaltime")]
        internal static string ToLocalTime(string datetime, string format)
        {
            var formats = new[]
            {
                "yyyyMMdd",
                "yyyyMMddHHmm",
                "yyyyMMddHHmmss"
            };

            DateTime datetimeParsed;
            // The input is treated as UTC and converted to the machine's local zone before
            // formatting.
            if (DateTime.TryParseExact(datetime, formats, DateTimeFormatInfo.InvariantInfo, DateTimeStyles.AssumeUniversal, out datetimeParsed))
            {
                return datetimeParsed.ToLocalTime().ToString(format);
            }
            return null;
        }

        #endregion


    }
}
