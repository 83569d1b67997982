/*
 * Turns a local asset file path into a WelcomeScreenAsset by parsing its file name, and logs and
 * returns null when the name lacks either date. The name is lowercased and split on underscores.
 * The first token becomes Name, and tokens shaped key-value set start, end, order or
 * productgroupid. The service calls LoadFromFile for each file in its asset folder, and
 * GetWelcomeScreenAsset is the smaller shape it returns to callers.
 */
using Microsoft.Extensions.Logging;
using System;
using System.Linq;
using System.Globalization;
using System.IO;

namespace KioskClientService.API.Services.WelcomeScreen
{
    /// <summary>
    /// File type is expected in this order: name_start_end_exension
    /// ex: summersale_20200601-20200630.mp4
    /// ex: 191_20200701-20200831.jpg
    /// </summary>
    public class WelcomeScreenAsset
    {
        public string Name { get; set; }
        public DateTime StartDate { get; set; }
        public DateTime EndDate { get; set; }
        public int? Order { get; set; }
        public int? ProductGroupId { get; set; }
        public string FileType { get; set; }
        public string FileName { get; set; }
        public string FilePath { get; set; }

        /// <summary>
        /// The generic parameter only types the logger; any exception inside is logged and turned
        /// into null, so callers only need a null check.
        /// </summary>
        public static WelcomeScreenAsset LoadFromFile<T>(string filePath, ILogger<T> logger)
        {
            try
            {
                // A null path, or a path ending in a separator, gives a null or empty name and is
                // rejected.
                string fileName = Path.GetFileName(filePath);

                if (string.IsNullOrWhiteSpace(fileName))
                {
                    logger.LogErrorWithSource("Invalid filename for WelcomeScreenAsset: " + filePath);
                    return null;
                }

                string fileExtension = Path.GetExtension(fileName);

                if (string.IsNullOrWhiteSpace(fileExtension))
                {
                    logger.LogErrorWithSource("Invalid filename extension for WelcomeScreenAsset: " + fileName);
                    return null;
                }

                // The extension is stored without the dot and in lower case, so .MP4 becomes mp4.
                fileExtension = fileExtension.Replace(".", "").ToLower();

                string startDate = string.Empty;
                string endDate = string.Empty;
                int order = 0;
                int productGroupId = 0;
                // Example: promo_start-yyyyMMdd_end-yyyyMMdd_order-2.mp4 splits into promo,
                // start-…, end-… and order-2, which gives Name promo and Order 2 and leaves
                // ProductGroupId at 0.
                var splitName = Path.GetFileNameWithoutExtension(fileName).ToLower().Split('_').ToList();
                // Split always yields at least one token, so Name is the first token even when
                // that token is itself a key-value pair.
                string name = splitName.FirstOrDefault();

                splitName.ForEach(value =>
                {
                    // Tokens without exactly one dash are ignored, unknown keys are skipped, and a
                    // key repeated later overwrites the earlier value.
                    if (value.Contains('-'))
                    {
                        var v = value.Split('-');
                        if (v.Length == 2)
                        {
                            if (v[0] == "start")
                            {
                                startDate = v[1];
                            }
                            else if (v[0] == "end")
                            {
                                endDate = v[1];
                            }
                            else if (v[0] == "productgroupid")
                            {
                                // A failed parse sets the out value to 0, so Order and
                                // ProductGroupId are 0, never null, when they are absent or
                                // unreadable.
                                int.TryParse(v[1], out productGroupId);
                            }
                            else if (v[0] == "order")
                            {
                                int.TryParse(v[1], out order);
                            }
                        }
                    }
                });

                if (string.IsNullOrEmpty(startDate) || string.IsNullOrEmpty(endDate))
                {
                    logger.LogErrorWithSource("start or end date is missing for WelcomeScreenAsset: " + fileName);
                    return null;
                }

                // Text that does not fit yyyyMMdd leaves the date at DateTime.MinValue. The
                // service's active filter then treats a start of MinValue as already started and
                // an end of MinValue as already ended.
                DateTime.TryParseExact(startDate, "yyyyMMdd", CultureInfo.CurrentCulture, DateTimeStyles.None, out DateTime start);
                DateTime.TryParseExact(endDate, "yyyyMMdd", CultureInfo.CurrentCulture, DateTimeStyles.None, out DateTime end);

                return new WelcomeScreenAsset
                {
                    FilePath = filePath,
                    FileName = fileName,
                    Name = name,
                    StartDate = start,
                    EndDate = end,
                    FileType = fileExtension,
                    Order = order,
                    ProductGroupId = productGroupId,
                };
            }
            catch (Exception ex)
            {
                logger.LogErrorWithSource(ex, "Exception for WelcomeScreenAsset: " + filePath);

                return null;
            }
        }
    }

    public class GetWelcomeScreenAsset
    {
        public string Name { get; set; }
        public int? ProductGroupId { get; set; }
        public string FilePath { get; set; }
    }
}
