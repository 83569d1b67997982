/*
 * Passes screen ad requests and impression records on to an injected Vistar ad service. The
 * synchronous lookup is logged on entry and exit. It returns null when no inner service was
 * supplied. Impressions are passed on only for ads that implement IVistarAd; any other case is
 * logged and reported as false.
 */
using System;
using Brarito.Rental.Model.Ads;
using Brarito.Core;
using System.Threading.Tasks;
using Brarito.KioskEngine.ComponentModel;

namespace Brarito.Rental.Services.Ads
{
    public class AdService:IAdService
    {
        /// <summary>
        /// This may be null. GetScreenAd and RecordAdImpression check for that before they use it.
        /// </summary>
        private IVistarAdService  _vistarAdService;

        public AdService(IVistarAdService vistarAdService)
        {
            this._vistarAdService = vistarAdService;
        }

        public IAd GetScreenAd(AdLocation adLocation)
        {
            LogHelper.Instance.Log("AdService.GetScreenAd - started");
            // With no inner service the null-conditional yields null, so the log line that follows
            // reports HasResult: False.
            IAd result = this._vistarAdService?.GetScreenAd(adLocation);
            bool hasResult = result != null;
            LogHelper.Instance.Log($"AdService.GetScreenAd - finished HasResult: {hasResult}");
            return result;
        }

        /// <summary>
        /// Makes an async request to get a screen ad.
        /// </summary>
        public async Task<IAd> GetScreenAdAsync(AdLocation adLocation)
        {
            // ConfigureAwait(false) lets the continuation resume without returning to the caller's
            // captured synchronization context.
            return await (this._vistarAdService?.GetScreenAdAsync(adLocation)).ConfigureAwait(continueOnCapturedContext: false);
        }

        /// <summary>
        /// Records/Requests ad impression.
        /// </summary>
        public bool RecordAdImpression(IAdImpression adImpression)
        {
            bool result = false;
            // The impression is passed on only when its ad is an IVistarAd and an inner service
            // exists. A null impression, a null ad, another ad type or a missing service leaves
            // the result false. The error log then shows the ad's runtime type, which is blank
            // when there is no ad.
            if (adImpression?.Ad is IVistarAd && this._vistarAdService != null)
            {
                result = this._vistarAdService.RecordAdImpression(adImpression);
            }
            else
            {
                LogHelper.Instance.Log($"Error in AdService.CreateImpression.  Invalid adImpression type: {adImpression?.Ad?.GetType()}");
            }
            return result;
        }

        /// <summary>
        /// Asynchronous request for RecordAdImpression
        /// </summary>
        public async Task<bool> RecordAdImpressionAsync(IAdImpression adImpression)
        {
            bool result = false;
            // Only the ad's type is checked here before the inner asynchronous call.
            if (adImpression?.Ad is IVistarAd)
            {
                result = await (this._vistarAdService?.RecordAdImpressionAsync(adImpression)).ConfigureAwait(continueOnCapturedContext: false);
            }
            else
            {
                LogHelper.Instance.Log($"Error in AdService.CreateImpression.  Invalid adImpression type: {adImpression?.Ad?.GetType()}");
            }
            return result;
        }
    }
}
