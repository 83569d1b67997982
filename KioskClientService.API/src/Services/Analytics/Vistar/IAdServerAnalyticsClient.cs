/*
 * Sends analytics summaries, one method per kind: get ad, proof of play, expire, cache, get asset,
 * download asset and get-ad timeouts. Each takes its own summary type and returns an APIResponse
 * wrapping an AnalyticsResponse, so all share one result shape.
 */
using System.Threading.Tasks;
using KioskClientService.API.App;
using KioskClientService.API.Services.Analytics.Vistar.Summaries;

namespace KioskClientService.API.Services.Analytics.Vistar
{

    /// <summary>
    /// Communicates Vistar analytics to Analytic queue.
    /// </summary>
    public interface IAdServerAnalyticsClient
    {
        Task<APIResponse<AnalyticsResponse>> PostGetAdAnalytics(VistarGetAdSummary request);
        Task<APIResponse<AnalyticsResponse>> PostProofOfPlayAnalytics(VistarProofOfPlaySummary request);
        Task<APIResponse<AnalyticsResponse>> PostExpireAnalytics(VistarExpireSummary request);
        Task<APIResponse<AnalyticsResponse>> PostCacheAnalytics(VistarCacheSummary request);
        Task<APIResponse<AnalyticsResponse>> PostGetAssetAnalytics(VistarGetAssetSummary request);
        Task<APIResponse<AnalyticsResponse>> PostDownloadAssetAnalytics(VistarDownloadAssetSummary request);
        Task<APIResponse<AnalyticsResponse>> PostGetAdTimeoutEventAnalytics(GetAdTimeoutEventSummary request);
    }
}
