/*
 * Fetches a Vistar screen ad for a location from the kiosk client service's Ads API, and sends
 * proof of play for ads that were shown, with a sync and an async form of each. Every method first
 * checks the MarketingAd.EnableVistarAds setting on the Configuration singleton; when it is off,
 * no ad is requested and no impression is sent. The ad methods return VistarAd objects.
 * RecordAdImpression only forwards impressions whose Ad is an IVistarAd, so ads from any other
 * service yield false. Each call logs its location, advertisement id and outcome.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Brarito.Core;
using Brarito.Rental.Model.Ads;
using Brarito.Rental.Model.KioskClientService;
using Brarito.Rental.Model.KioskClientService.Ads;
using Brarito.Rental.Services.Configuration;

namespace Brarito.Rental.Services.Ads
{
	public class VistarAdService : IVistarAdService
	{
        /// <summary>
        /// Get the screenads.
        /// </summary>
        /// <returns></returns>
        public IAd GetScreenAd(AdLocation adLocation)
        {
            // Stays null unless the service returns a usable ad; null is the method's "no ad"
            // result.
            IVistarAd vistarAd = null;
            Brarito.Rental.Model.IConfiguration config = Configuration.Configuration.Instance;

            var screenSupported = true;

            if (config.Current.MarketingAd.EnableVistarAds)
            {
                if (screenSupported)
                {
                    // The null-conditional chain gives a null response when the locator has no
                    // IKioskClientService or the service has no Ads, and that case ends in
                    // returning null.
                    var response = ServiceLocator.Instance.GetService<IKioskClientService>()?.Ads?.GetAd(adLocation);

                    // An ad is built only when the call succeeded and both the id and the asset
                    // path are present.
                    if (response is { Success: true } && response.AdvertisementId != null && response.AssetPath != null)
                    {
                        // A missing height or width becomes 0, and MinimumDisplay is fixed at 1000
                        // ms whatever the response holds.
                        vistarAd = new VistarAd
                        {
                            AdvertisementId = response?.AdvertisementId,
                            ImageName = response?.AssetPath,
                            Height = response?.Height ?? 0,
                            Width = response?.Width ?? 0,
                            MinimumDisplay = 1000      // In milliseconds.
						};
                    }
                }
            }

            if (screenSupported)
            {
                // Logged even when no ad was found, with the id and image name then null; only the
                // file-name part of the asset path is written.
                LogHelper.Instance.Log("VistarAdService.GetScreenAd: Location: {0}, Advertisement Id: {1}, Image Name: {2}",
                    adLocation, vistarAd?.AdvertisementId, Path.GetFileName(vistarAd?.ImageName));
            }
            else
            {
                LogHelper.Instance.Log("VistarAdService.GetScreenAd location {0} not supported.", adLocation);
            }

            return vistarAd;
        }

        /// <summary>
        /// (Async version) Gets the screen ads.
        /// </summary>
        /// <returns></returns>
        public async Task<IAd> GetScreenAdAsync(AdLocation adLocation)
        {
            IVistarAd vistarAd = null;
            Brarito.Rental.Model.IConfiguration config = Configuration.Configuration.Instance;

            // The wait page never requests a Vistar ad; it is logged as not supported and null is
            // returned.
            var screenSupported = adLocation != AdLocation.WaitPage;

            if (config.Current.MarketingAd.EnableVistarAds)
            {
                if (screenSupported)
                {
                    var response = await (ServiceLocator.Instance.GetService<IKioskClientService>()?.Ads?.GetAdAsync(adLocation)).ConfigureAwait(false);

                    if (response is { Success: true } && response.AdvertisementId != null && response.AssetPath != null)
                    {
                        vistarAd = new VistarAd
                        {
                            AdvertisementId = response?.AdvertisementId,
                            ImageName = response?.AssetPath,
                            Height = response?.Height ?? 0,
                            Width = response?.Width ?? 0,
                            MinimumDisplay = 1000      // In milliseconds.
                        };
                    }
                }
            }

            if (screenSupported)
            {
                LogHelper.Instance.Log("VistarAdService.GetScreenAd: Location: {0}, Advertisement Id: {1}, Image Name: {2}",
                    adLocation, vistarAd?.AdvertisementId, Path.GetFileName(vistarAd?.ImageName));
            }
            else
            {
                LogHelper.Instance.Log("VistarAdService.GetScreenAd location {0} not supported.", adLocation);
            }

            return vistarAd;
        }

        /// <summary>
        /// Create an impression for the advertisement.
        /// </summary>
        /// <param name="adImpression"></param>
        public bool RecordAdImpression(IAdImpression adImpression)
        {
            var result = false;
            // A null impression, or one whose ad is not an IVistarAd, is not sent and yields
            // false.
            var vistarAd = adImpression?.Ad as IVistarAd;

            if (vistarAd != null && Configuration.Configuration.Instance.Current.MarketingAd.EnableVistarAds)
            {
                // Comparing with true turns the null from a missing service or Ads into false.
                result =  ServiceLocator.Instance.GetService<IKioskClientService>()?.Ads?.SendProofOfPlay(adImpression) == true;
            }

            // Logged for every call, including skipped ones, with the result that is returned.
            LogHelper.Instance.Log("VistarAdService.CreateImpression: Advertisement Id: {0}, Location: {1}, Result: {2}",
                vistarAd?.AdvertisementId, adImpression?.AdLocation, result);

            return result;
        }

        /// <summary>
        /// (Async version) Create an impression for the advertisement.
        /// </summary>
        /// <param name="adImpression"></param>
        public async Task<bool> RecordAdImpressionAsync(IAdImpression adImpression)
        {
            var result = false;
            var vistarAd = adImpression?.Ad as IVistarAd;

            if (vistarAd != null && Configuration.Configuration.Instance.Current.MarketingAd.EnableVistarAds)
            {
                result = await (ServiceLocator.Instance.GetService<IKioskClientService>()?.Ads?.SendProofOfPlayAsync(adImpression)).ConfigureAwait(false);
            }

            LogHelper.Instance.Log("VistarAdService.CreateImpression: Advertisement Id: {0}, Location: {1}, Result: {2}",
                vistarAd?.AdvertisementId, adImpression?.AdLocation, result);

            return result;
        }
    }
}
