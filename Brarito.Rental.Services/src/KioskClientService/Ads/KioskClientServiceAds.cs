/*
 * Calls the kiosk client service's ads endpoints to fetch an ad for a screen location, expire an
 * ad by id and report proof of play for an impression, with blocking and awaitable variants.
 * Requests go through the base class's web-request helpers, and a missing response comes back as
 * null or false. Each call except the timeout report also logs its outcome. A blocking get that
 * times out also reports the timeout to the analytics endpoint on a background task.
 */
using Brarito.Core;
using Brarito.Rental.Model;
using Brarito.Rental.Model.Ads;
using Brarito.Rental.Model.KioskClientService.Ads;
using Brarito.Rental.Services.App;
using BaseResponse = Brarito.Rental.Model.BaseResponse;
using Brarito.Rental.Services.Configuration;
using System;
using System.Net;
using System.Threading.Tasks;

namespace Brarito.Rental.Services.KioskClientService.Ads
{
    public class KioskClientServiceAds : BaseKioskClientService, IKioskClientServiceAds
    {
        private const string _apiPath = "api/ads";
        private const string _analyticsPath = "api/analytics";
        private const int _defaultTimeout = 500;
        /// <summary>
        /// Timeout argument shared by both proof-of-play posts.
        /// </summary>
        private const int _longTimeout = 2000;

        public IGetAdResponse GetAd(AdLocation adLocation)
        {
            // Read from configuration on every call, so a changed setting applies to the next
            // request; the same value goes into any timeout report.
            int timeoutSetting = Brarito.Rental.Services.Configuration.Configuration.Instance.Current.MarketingAd.VistarGetAdTimeout;

            // The :D format puts the enum's numeric value, not its name, into the query string.
            WebResult<GetAdResponse> execute = ExecuteWebRequest<GetAdResponse>(new Uri($"{KioskClientServiceBaseUrl}/{_apiPath}?location={adLocation:D}"), null, "GET", timeoutSetting);

            LogResponse<GetAdResponse>($"KioskClientServiceAds.GetAd for ad location: {adLocation}", execute);
            // Only a timeout status triggers the report, which runs on the thread pool without
            // being awaited, so GetAd does not wait for it and its result is dropped.
            if (execute.ExceptionStatus == WebExceptionStatus.Timeout)
            {
                Task.Run(() => PostGetAdTimeoutEvent(adLocation, timeoutSetting));
            }

            return execute?.Response;
        }

        public async Task<IGetAdResponse> GetAdAsync(AdLocation adLocation)
        {
            WebResult<GetAdResponse> webResult = await ExecuteAsyncWebRequest<GetAdResponse>(new Uri($"{KioskClientServiceBaseUrl}/{_apiPath}?location={adLocation:D}"), null, "GET", Brarito.Rental.Services.Configuration.Configuration.Instance.Current.MarketingAd.VistarGetAdTimeout).ConfigureAwait(false);

            LogResponse<GetAdResponse>($"KioskClientServiceAds.GetAd for ad locataion: {adLocation}", webResult);

            return webResult?.Response;
        }

        /// <summary>
        /// Posts to the ad's expire path with a much longer timeout argument than the other ad
        /// calls; true only when a response arrived with Success set.
        /// </summary>
        public async Task<bool> ExpireAd(string advertisementId)
        {
            Uri parameters = new Uri($"{KioskClientServiceBaseUrl}/{_apiPath}/{advertisementId}/expire");
            WebResult<BaseResponse> webResult = await ExecuteAsyncWebRequest<BaseResponse>(parameters, null, "POST", 180000).ConfigureAwait(false);
            LogResponse<BaseResponse>("KioskClientServiceAds.ExpireAd for advertisement id: " + advertisementId, webResult);
            return (webResult?.Response?.Success).GetValueOrDefault();
        }

        /// <summary>
        /// Needs an impression with a start time; otherwise it logs which check failed and returns
        /// false without sending anything.
        /// </summary>
        public bool SendProofOfPlay(IAdImpression adImpression)
        {
            bool result = false;

            if (adImpression != null)
            {
                if (adImpression.StartDisplayTime.HasValue)
                {
                    // DisplayMilliseconds is read at this point, so an impression that has not
                    // ended is measured up to now; the log line reads it again and can show a
                    // slightly larger value.
                    ProofOfPlayRequest proofOfPlayRequest = new ProofOfPlayRequest { DisplayedTime = adImpression.StartDisplayTime.Value, DisplayedMilliseconds = adImpression.DisplayMilliseconds };

                    // The id is taken only when the ad implements the interface carrying
                    // AdvertisementId; otherwise the path gets an empty id segment.
                    IVistarAd vistarAd = adImpression?.Ad as IVistarAd;

                    Uri parameters = new Uri($"{KioskClientServiceBaseUrl}/{_apiPath}/{vistarAd?.AdvertisementId}/proofofplay");
                    WebResult<BaseResponse> webResult = ExecuteWebRequest<BaseResponse>(parameters, proofOfPlayRequest, "POST", _longTimeout);
                    LogResponse<BaseResponse>($"KioskClientServiceAds.ProofOfPlay for advertisement id: {vistarAd?.AdvertisementId}, Display Duration: {adImpression?.DisplayMilliseconds}, ", webResult);
                    result = (webResult?.Response?.Success).GetValueOrDefault();
                }
                else
                {
                    LogHelper.Instance.Log("Error in KioskClientServiceAds.SendProofOfPlay. StartDisplayTime is null.");
                }
            }
            else
            {
                LogHelper.Instance.Log("Error in KioskClientServiceAds.SendProofOfPlay. AdImpression is null.");
            }

            return result;
        }

        /// <summary>
        /// Same checks, body and result as SendProofOfPlay, but the post is awaited; log messages
        /// keep the synchronous method's name.
        /// </summary>
        public async Task<bool> SendProofOfPlayAsync(IAdImpression adImpression)
        {
            bool result = false;

            if (adImpression != null)
            {
                if (adImpression.StartDisplayTime.HasValue)
                {
                    ProofOfPlayRequest proofOfPlayRequest = new ProofOfPlayRequest { DisplayedTime = adImpression.StartDisplayTime.Value, DisplayedMilliseconds = adImpression.DisplayMilliseconds };
                    IVistarAd vistarAd = adImpression?.Ad as IVistarAd;

                    WebResult<BaseResponse> webResult = await ExecuteAsyncWebRequest<BaseResponse>(new Uri($"{KioskClientServiceBaseUrl}/{_apiPath}/{vistarAd?.AdvertisementId}/proofofplay"), proofOfPlayRequest, "POST", _longTimeout).ConfigureAwait(false);

                    LogResponse<BaseResponse>($"KioskClientServiceAds.ProofOfPlay for advertisement id: {vistarAd?.AdvertisementId}, Display Duration: {adImpression?.DisplayMilliseconds}, ", webResult);
                    result = (webResult?.Response?.Success).GetValueOrDefault();
                }
                else
                {
                    LogHelper.Instance.Log("Error in KioskClientServiceAds.SendProofOfPlay. StartDisplayTime is null.");
                }
            }
            else
            {
                LogHelper.Instance.Log("Error in KioskClientServiceAds.SendProofOfPlay. AdImpression is null.");
            }

            return result;
        }

        /// <summary>
        /// Sends the ad location and the exceeded timeout to the analytics endpoint; GetAd never
        /// looks at the returned flag.
        /// </summary>
        private bool PostGetAdTimeoutEvent(AdLocation adLocation, int timeoutSetting)
        {
            GetAdTimeoutEvent getAdTimeoutEvent = new GetAdTimeoutEvent(adLocation, timeoutSetting);

            WebResult<BaseResponse> webResult = ExecuteWebRequest<BaseResponse>(new Uri($"{KioskClientServiceBaseUrl}/{_analyticsPath}/getadtimeoutevent"), getAdTimeoutEvent, "POST", 3000);

            return ((webResult?.Response?.Success).GetValueOrDefault());
        }
    }
}
