/*
 * Per-event analytics records for ad activity, one type per kind of event. Most of them extend
 * HttpAnalyticsRequest. GetAdTimeoutEvent and GetAssetAnalyticsRequest extend BaseAnalyticsRequest
 * instead and carry their own fields.
 */
using KioskClientService.API.Ads;
using KioskClientService.API.Services.Ads;
using System;

namespace KioskClientService.API.Services.Analytics.Vistar.Request
{
    public class CacheAnalyticsRequest : HttpAnalyticsRequest
    {
        public int AssetsCached { get; set; }
    }

    public class DownloadAssetAnalyticsRequest : HttpAnalyticsRequest
    {
        public int BytesDownloaded { get; set; }
    }

    public class ExpireAnalyticsRequest : HttpAnalyticsRequest
    {
        /// <summary>
        /// Nullable, so an event can leave this field unset, separately from false.
        /// </summary>
        public bool? Requested { get; set; }
        public AdExpirationSource AdExpirationSource { get; set; }
        public AdLocation AdLocation { get; set; }
    }

    public class GetAdAnalyticsRequest : HttpAnalyticsRequest
    {
        public AdLocation AdLocation { get; set; }
    }

    /// <summary>
    /// Records the ad location and the timeout setting in force, along with its own CreatedOn time.
    /// </summary>
    public class GetAdTimeoutEvent : BaseAnalyticsRequest
    {
        public DateTime CreatedOn { get; set; }
        public AdLocation AdLocation { get; set; }
        public int TimeoutSetting { get; set; }
    }

    public class GetAssetAnalyticsRequest : BaseAnalyticsRequest
    {
        /// <summary>
        /// The asset id, the file path involved, and whether the lookup succeeded.
        /// </summary>
        public string AssetId { get; set; }
        public string FilePath { get; set; }
        public bool Success { get; set; }
    }

    public class ProofOfPlayAnalyticsRequest : HttpAnalyticsRequest
    {
        public int DisplayedMilliseconds { get; set; }
        public DateTime DisplayedTime { get; set; }
        public AdLocation AdLocation { get; set; }
    }
}
