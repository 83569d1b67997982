using KioskClientService.API.App;
using Microsoft.Extensions.Logging;
using System;

namespace KioskClientService.API.Services.Planograms
{
    /// <summary>
    /// Planogram for the kiosk
    /// </summary>
    public class Planogram
    {
        #region ctor

        /// <summary>
        /// Very basic class that holds a planogram
        /// </summary>
        /// <param name="path"></param>
        /// <param name="filename"></param>
        /// <param name="name"></param>
        /// <param name="startDate"></param>
        /// <param name="type"></param>
        private Planogram(string path, string filename, string name, DateTime startDate, string type)
        {
            Path = path;
            Filename = filename;
            Name = name;
            StartDate = startDate;
            FileType = type;
        }

        #endregion

        #region static methods

        /// <summary>
        /// Expects a file name like Name_MonDD.ext. Example: "Front_Oct12.rtf" gives name "Front",
        /// a start of 12 October, and type "rtf". Any rule that fails returns null after logging.
        /// </summary>
        public static Planogram Create<T>(string fullFilename, ILogger<T> logger)
        {
            string filename = System.IO.Path.GetFileName(fullFilename);
            // The path is everything before the first occurrence of the file name, so it keeps its
            // trailing separator.
            string path = fullFilename.Substring(0, fullFilename.IndexOf(filename));
            // Both an underscore and a period must be present before the splits below index into
            // their parts.
            if (string.IsNullOrEmpty(filename) || filename.IndexOf('_') < 0 || filename.IndexOf('.') < 0)
            {
                logger.LogErrorWithSource("Invalid filename for planogram: " + filename);
                return null;
            }

            // split the filename
            string[] fileParts = filename.Split('_');
            string name = fileParts[0];
            // Only one underscore is allowed, so the name part itself cannot contain one.
            if (fileParts.Length > 2)
            {
                logger.LogErrorWithSource("Too many underscores for planogram: " + filename);
                return null;
            }

            // next split the start date/extension
            string[] dateParts = fileParts[1].Split('.');
            if (dateParts.Length != 2)
            {
                logger.LogErrorWithSource("Invalid number of periods for planogram: " + filename);
                return null;
            }

            DateTime? startDate = ParseStartDate(dateParts[0], logger);
            if (!startDate.HasValue)
            {
                logger.LogErrorWithSource("Invalid start date for planogram: " + filename);
                return null;
            }

            // The extension is lower-cased, so ".RTF" and ".rtf" are both accepted.
            string type = dateParts[1].ToLower();
            if (type != "rtf" && type != "xps")
            {
                logger.LogErrorWithSource("Invalid file type for planogram: " + filename);
                return null;
            }

            return new Planogram(path, filename, name, startDate.Value, type);
        }

        /// <summary>
        /// Parses a three-letter month abbreviation followed by a one- or two-digit day, such as
        /// "Oct2" or "Oct12". The year is inferred from today's date.
        /// </summary>
        private static DateTime? ParseStartDate<T>(string dateString, ILogger<T> logger)
        {
            // Oct2 or Oct12
            if (dateString.Length < 4 || dateString.Length > 5)
                return null;

            int month = DateExtensions
                .GetAbbreviatedMonthNumber(dateString.Substring(0, 3));

            if (month < 1) return null;

            int day;
            if (!int.TryParse(dateString.Substring(3), out day))
                return null;

            int year = DateTime.Now.Year;

            // special cases for Dec 31 to Jan 1 and Jan 1 to Dec 31 changeover
            // if it is year end and planogram is January, bump to new year
            // also if Dec pogs are staged during the first few weeks of January
            if (month == 1 && DateTime.Now.Month == 12)
            {
                year += 1;
            }
            else if (month > 10 && DateTime.Now.Month < 3)
            {
                year -= 1;
            }

            // The day is checked against the chosen year, so Feb29 is accepted only when that year
            // is a leap year.
            if (day < 1 || day > DateTime.DaysInMonth(year, month)) return null;

            return new DateTime(year, month, day);
        }

        #endregion

        #region properties

        public string Name { get; set; }
        public DateTime StartDate { get; set; }
        public string FileType { get; set; }
        public string Filename { get; set; }
        public string Path { get; set; }

        #endregion
    }
}
