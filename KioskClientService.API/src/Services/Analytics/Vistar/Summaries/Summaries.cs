/*
 * Aggregated analytics summaries for ad events, one type per ad-server analytics route. The ones
 * that extend HttpSummary add per-event statistics on top of it. The per-location dictionaries use
 * string keys, apart from GetAdTimeoutEventSummary, which keys requests by AdLocation.
 */
using KioskClientService.API.Ads;
using KioskClientService.API.Services.Analytics.Vistar.Request;
using System.Collections.Generic;

namespace KioskClientService.API.Services.Analytics.Vistar.Summaries
{
    public class GetAdTimeoutEventSummary : Summary
    {
        /// <summary>
        /// Request counts keyed by the AdLocation enum itself, not by a string.
        /// </summary>
        public Dictionary<AdLocation, int> RequestsByAdLocation { get; set; }
        /// <summary>
        /// Maps int keys to int request counts.
        /// </summary>
        public Dictionary<int, int> RequestsByHour { get; set; }
    }

    public class VistarCacheSummary : HttpSummary
    {
        /// <summary>
        /// Median values are nullable doubles, while the maximum and minimum are plain ints.
        /// </summary>
        public double? MedianAssetsCached { get; set; }
        public int MaxAssetsCached { get; set; }
        public int MinAssetsCached { get; set; }
    }

    public class VistarDownloadAssetSummary : HttpSummary
    {
        public int TotalBytesDownloaded { get; set; }
        public double? MedianBytesDownloaded { get; set; }
        public int MaxBytesDownloaded { get; set; }
    }

    public class VistarExpireSummary : HttpSummary
    {
        public int ExpiredByServiceCount { get; set; }
        public double? ExpireHealth { get; set; }
        /// <summary>
        /// Each of these dictionaries maps a location string to a nullable statistic, so a location
        /// can be present with no value.
        /// </summary>
        public Dictionary<string, double?> MedianResponseTimeByLocation { get; set; }
        public Dictionary<string, int?> MaxResponseTimeByLocation { get; set; }
        public Dictionary<string, double?> SuccessRateByLocation { get; set; }
    }

    public class VistarGetAdSummary : HttpSummary
    {
        public Dictionary<string, double?> MedianResponseTimeByLocation { get; set; }
        public Dictionary<string, int?> MaxResponseTimeByLocation { get; set; }
        public Dictionary<string, double?> SuccessRateByLocation { get; set; }
    }

    public class VistarGetAssetSummary : Summary
    {
        /// <summary>
        /// Nullable, so the summary can carry no rate at all.
        /// </summary>
        public double? SuccessRate { get; set; }
    }

    public class VistarProofOfPlaySummary : HttpSummary
    {
        /// <summary>
        /// Median, maximum and minimum of the displayed durations, plus the same per-location
        /// response-time and success-rate maps as the get-ad summary.
        /// </summary>
        public double? MedianDisplayedDuration { get; set; }
        public int MaxDisplayedDuration { get; set; }
        public int MinDisplayedDuration { get; set; }
        public Dictionary<string, double?> MedianResponseTimeByLocation { get; set; }
        public Dictionary<string, int?> MaxResponseTimeByLocation { get; set; }
        public Dictionary<string, double?> SuccessRateByLocation { get; set; }
    }
}
