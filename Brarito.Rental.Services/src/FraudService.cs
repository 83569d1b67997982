/*
 * Exposes fraud-detection settings and image housekeeping through a single shared instance.
 * Boolean flags and title-type lists are read on each access from the "Fraud" category of the
 * "system" configuration, and fall back to defaults when the configuration service or the key is
 * missing. Fraud barcodes are passed to the health service as a statistic. CleanImageFolder
 * removes aged files from the HAL video folder, then empties or removes its fraud_images
 * subfolder, logging failures instead of throwing them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Brarito.Core;
using Brarito.KioskEngine.ComponentModel.EventArguments;
using Brarito.Rental.Model;
using Brarito.KioskEngine.ComponentModel;
using Brarito.Rental.Model.Catalog;
using Brarito.Rental.Model.DataService;
using Brarito.Rental.Model.KioskProduct;
using Brarito.Rental.Model.Health;
using System.Linq;
using Newtonsoft.Json;
using Brarito.FraudServices.Proxy.ComponentModel;
using Brarito.Rental.Services.Configuration;

namespace Brarito.Rental.Services
{
    public class FraudService : IFraudService
    {
        public static FraudService Instance => Singleton<FraudService>.Instance;
        private const string _imageFolderPath = @"c:\program files\brarito\halservice\video";
        private readonly string _fraudImageFolderPath = Path.Combine(_imageFolderPath, "fraud_images");

        private FraudService()
        {
           
        }

        /// <summary>
        /// The IR scan is supported once the HAL reports an install date for the IR hardware.
        /// </summary>
        public bool HardwareSupportsIRScan
        {
            get
            {
                DateTime? installDate = null;
                // When no hardware service is registered the call is skipped and installDate stays
                // null, so the property reports false.
                ServiceLocator.Instance.GetService<Brarito.HardwareServices.Proxy.ComponentModel.IHardwareService>()?.IRHardwareInstalled(out installDate);
                return installDate != null;
            }
        }

        public bool IsIRSecurityEnabled => GetFraudSetting("IRSecurityEnabled", false);

        public bool IsFraudImageEnabled => GetFraudSetting("FraudImageEnabled", false);

        /// <summary>
        /// Comma-separated title types of the system configuration's Fraud category.
        /// </summary>
        public IEnumerable<TitleType> FraudPaperExcludedFormats => GetFormats("FraudPaperExcludedFormats");

        public IEnumerable<TitleType> FraudPeelIncludeFormats => GetFormats("FraudPeelIncludeFormats");

        private static T GetFraudSetting<T>(string setting, T defaultValue)
        {
            var configService = ServiceLocator.Instance.GetService<IConfigurationService>();
            // The out value is used only when TryGetValue succeeds; otherwise defaultValue is
            // returned, for example false for the two flags above.
            return configService != null && configService.TryGetValue("system", "Fraud", setting, out T value) ? value : defaultValue;
        }

        private static IEnumerable<TitleType> GetFormats(string setting)
        {
            // Splits on commas, drops empty entries, trims each name and parses it
            // case-insensitively; for example " a, ,b " yields two names. A name that is not a
            // TitleType member makes Enum.Parse throw, and ToList makes that happen here rather
            // than during later enumeration.
            return GetFraudSetting(setting, string.Empty).Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(format => (TitleType)Enum.Parse(typeof(TitleType), format.Trim(), true)).ToList();
        }

        public void AddToFraudStatistics(string fraudBarcodes)
        {
            if (string.IsNullOrWhiteSpace(fraudBarcodes))
            {
                LogHelper.Instance.Log("AddToFraudStatistics No fraud barcodes data provided.", LogEntryType.Info);
                return;
            }

            // If no health service is registered, the barcodes are logged as a failure and dropped
            // rather than queued.
            var healthService = ServiceLocator.Instance.GetService<IHealthServices>();

            if (healthService == null)
            {
                LogHelper.Instance.Log("Enqueuing Statistic FraudCleanSync Failed.", LogEntryType.Info);
                return;
            }

            LogHelper.Instance.Log("Enqueuing Statistic FraudCleanSync with value: " + fraudBarcodes, LogEntryType.Info);
            healthService.EnqueueStatistic("FraudCleanSync", fraudBarcodes);
        }

        private void DeleteImage(string folderPath, string imageName)
        {
            if (string.IsNullOrWhiteSpace(imageName))
            {
                LogHelper.Instance.Log("Delete Image failed because no image name provided.", LogEntryType.Info);
                return;
            }

            var fileFullPath = Path.Combine(folderPath, imageName);

            // A missing file is logged and skipped, not treated as an error.
            if (!File.Exists(fileFullPath))
            {
                LogHelper.Instance.Log(("Image " + imageName + " doesn't exist."), LogEntryType.Info);
                return;
            }

            try
            {
                LogHelper.Instance.Log(("Delete Image " + imageName), LogEntryType.Info);
                File.Delete(fileFullPath);
            }
            catch (Exception ex)
            {
                // Exceptions are logged and swallowed, so one file that cannot be deleted does not
                // stop DeleteImages from trying the rest.
                LogHelper.Instance.Log(("Failed to delete image " + imageName), ex);
            }
        }

        private void DeleteImages(string folderPath, IEnumerable<string> images)
        {
            // Count enumerates the sequence once and ForEach enumerates it again, so a deferred
            // query such as the one in CleanImageFolder is evaluated twice.
            LogHelper.Instance.Log(String.Format("Attempting to delete {0} images.", (images != null ? images.Count() : 0)), LogEntryType.Info);
            images?.ForEach(x => DeleteImage(folderPath, x));
        }

        public void CleanImageFolder()
        {
            try
            {
                if (!Directory.Exists(_imageFolderPath))
                {
                    LogHelper.Instance.Log(@"FraudService.CleanImageFolder did not find the image folder path: c:\program files\brarito\halservice\video - bailing", LogEntryType.Info);
                    return;
                }

                var folderInfo = new DirectoryInfo(_imageFolderPath);

                // Only files directly in the folder are listed; the contents of fraud_images are
                // handled separately below.
                var files = folderInfo.GetFiles();

                var keepImagesForNumberOfDays = Configuration.Configuration.Instance.KeepHalImagesForNumberOfDays;

                // A file is deleted once it is older than the configured number of days. With a
                // setting of 7, a file created 7.5 days ago is removed and one created 6.9 days
                // ago is kept.
                var filesToDelete = from x in files
                                    where (DateTime.Now - x.CreationTime).TotalDays > keepImagesForNumberOfDays
                                    select x.Name;

                DeleteImages(_imageFolderPath, filesToDelete);

                if (Directory.Exists(_fraudImageFolderPath))
                {
                    LogHelper.Instance.Log("Remove Old fraud image folder files.");

                    var fraudFolderInfo = new DirectoryInfo(_fraudImageFolderPath);
                    var fraudFiles = fraudFolderInfo.GetFiles();


                    if (fraudFiles.Any())
                    {
                        // With a threshold of 0, any file whose creation time lies before the
                        // moment of the check qualifies.
                        var fraudFilesToDelete = from x in fraudFiles
                                                 where (DateTime.Now - x.CreationTime).TotalDays > 0
                                                 select x.Name;

                        DeleteImages(_fraudImageFolderPath, fraudFilesToDelete);
                    }
                    else
                    {
                        LogHelper.Instance.Log("Remove Old fraud image directory.");
                        // This runs only when the folder has no files. Directory.Delete without
                        // recursion throws if subfolders remain, and the catch below logs that
                        // exception.
                        Directory.Delete(_fraudImageFolderPath);
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.Instance.Log("FraudService.CleanImageFolder experienced an unhandled exception", ex);
            }
        }
    }
}
