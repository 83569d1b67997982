/*
 * Loads marketing ad campaigns from the "json-marketingads" JSON bundle and serves ads for screen
 * locations. Callers are expected to run LoadCampaigns first, then ActivateCampaigns.
 * LoadCampaigns filters campaigns by this store's kiosk, banner and market. ActivateCampaigns
 * snapshots the currently active ones and reads the enable flag. GetScreenAd and GetScreenAdAsync
 * answer only from that snapshot. CheckForNewActiveCampaign re-evaluates activity against the
 * current time and reports whether it differs from the snapshot.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Brarito.KioskEngine.ComponentModel;
using Brarito.Rental.Model;
using Brarito.Rental.Model.Ads;
using Brarito.Rental.Model.Analytics;
using Brarito.Rental.Model.Marketing;
using Brarito.Core;

namespace Brarito.Rental.Services.Marketing
{
    public class MarketingAdService : IMarketingAdService
    {
        private IMarketingConfigurationManager _marketingConfigurationManager;
        private IStoreManager _storeManager;

        private IResourceBundleService _resourceBundleService;

        /// <summary>
        /// Starts as an empty group, so LoadCampaigns yields no campaigns if the JSON is never
        /// loaded.
        /// </summary>
        private MarketingAdCampaignGroup _marketingAdCampaignGroup = new MarketingAdCampaignGroup();
        private List<MarketingAdCampaign> _marketingAdCampaigns = new List<MarketingAdCampaign>();
        /// <summary>
        /// Snapshot taken by ActivateCampaigns; ad lookups and change detection compare against it.
        /// </summary>
        private List<MarketingAdCampaign> _activeCampaigns = new List<MarketingAdCampaign>();
        /// <summary>
        /// Stays false until ActivateCampaigns runs, so ads are never returned before then.
        /// </summary>
        private bool _enableMarketingAds;

        public MarketingAdService(IMarketingConfigurationManager marketingConfigurationManager, IStoreManager storeManager, IResourceBundleService resourceBundleService)
        {
            _marketingConfigurationManager = marketingConfigurationManager;
            _storeManager = storeManager;
            _resourceBundleService = resourceBundleService;
        }

        public void LoadCampaigns()
        {
            LoadMarketingAdCampaignGroup();

            // The list is cleared and refilled in place, so repeated loads replace rather than
            // append.
            _marketingAdCampaigns.Clear();
            List<MarketingAdCampaign> campaigns = _marketingAdCampaignGroup.GetCampaigns(_storeManager.KioskId, _storeManager.Banner, _storeManager.Market);
            _marketingAdCampaigns.AddRange(campaigns);

            if (_marketingAdCampaigns.Count == 0)
            {
                LogHelper.Instance.Log($"MarketingAdService.StartApplication - no campaigns found");
            }

            _marketingAdCampaigns.ForEach(item =>
            {
                LogHelper.Instance.Log($"MarketingAdService.StartApplication - Found Campaign Id: {item.Id} Name: {item.Name} - Start Date: {item.StartDate} End Date: {item.EndDate}, StartTime: {item.StartTime} EndTime: {item.EndTime} DaysofWeek: {item.DaysOfWeek}");
            });
        }

        public void ActivateCampaigns()
        {
            // A missing configuration manager disables ads instead of failing.
            _enableMarketingAds = _marketingConfigurationManager?.EnableMarketingAds ?? false;
            _activeCampaigns = GetActiveCampaigns();

            if (_activeCampaigns == null || _activeCampaigns.Count == 0)
            {
                LogHelper.Instance.Log($"MarketingAdService.StartSession - no active campaign");
                return;
            }

            _activeCampaigns.ForEach(c =>
            {
                LogHelper.Instance.Log($"MarketingAdService.StartSession - Active Campaign Id: {c?.Id} Name: {c?.Name}");
            });
        }

        public bool CheckForNewActiveCampaign()
        {
            var activeCampaigns = GetActiveCampaigns();

            // Both lists being empty counts as no change.
            if (activeCampaigns.Count == 0 && _activeCampaigns.Count == 0)
            {
                return false;
            }

            if (activeCampaigns.Count != _activeCampaigns.Count)
            {
                return true;
            }

            // Same count but different members is detected through the union. Current [A, B] and
            // new [A, C]: counts are both 2, but the union {A, B, C} has 3, which is not 2, so
            // true. Union uses the campaigns' own equality.
            return !(activeCampaigns.Union(_activeCampaigns).Count() == _activeCampaigns.Count);
        }

        public List<MarketingAdCampaign> GetActiveCampaigns()
        {
            // One timestamp is taken so every campaign is judged against the same instant.
            var dt = DateTime.Now;
            // Newest start date comes first, so ad lookups prefer the most recently started
            // campaign that has an ad for the requested location.
            return _marketingAdCampaigns?.Where(camp => camp != null && camp.IsActive(dt))
                .OrderByDescending(camp => camp.StartDate)
                .ToList();
        }

        public bool RecordAdImpression(IAdImpression adImpression)
        {
            return false;
        }

        public async Task<bool> RecordAdImpressionAsync(IAdImpression adImpression)
        {
            return await Task.Run(() =>
            {
                return false;
            });
        }

        public async Task<IAd> GetScreenAdAsync(AdLocation marketingAdLocation)
        {
            IAd ad = null;
            // The same lookup as GetScreenAd, run on a thread-pool task; ConfigureAwait(false)
            // means the continuation does not return to the caller's context.
            await Task.Run(() =>
            {
                if (_enableMarketingAds && _activeCampaigns.Count > 0)
                {
                    var campaign = _activeCampaigns.Where(c => c.Ads.ContainsKey(marketingAdLocation)).FirstOrDefault();
                    if (campaign != null)
                    {
                        ad = campaign.Ads[marketingAdLocation];
                    }
                }
            }).ConfigureAwait(false);

            return ad;
        }

        public IAd GetScreenAd(AdLocation marketingAdLocation)
        {
            IAd ad = null;

            // Returns null when ads are disabled, when no campaign is active, or when no active
            // campaign has an ad for this location.
            if (_enableMarketingAds && _activeCampaigns.Count > 0)
            {
                var campaign = _activeCampaigns.Where(c => c.Ads.ContainsKey(marketingAdLocation)).FirstOrDefault();
                if (campaign != null)
                {
                    ad = campaign.Ads[marketingAdLocation];
                }
            }

            return ad;
        }

        private void LoadMarketingAdCampaignGroup()
        {
            string jsonContent = _resourceBundleService.GetJsonFile("json-marketingads");
            // An empty or missing file leaves the previously loaded group in place.
            if (string.IsNullOrEmpty(jsonContent))
            {
                return;
            }

            MarketingAdData adData = jsonContent.ToObject<MarketingAdData>();
            _marketingAdCampaignGroup = ToCampaignGroup(adData);
        }

        private MarketingAdCampaignGroup ToCampaignGroup(MarketingAdData adData)
        {
            MarketingAdCampaignGroup campaignGroup = new MarketingAdCampaignGroup();
            // Campaign copies are added to the group before their lists are filled; null lists in
            // the data leave the campaign's collections unchanged.
            adData.MarketingAdCampaigns.ForEach(item =>
            {
                MarketingAdCampaign campaign = new MarketingAdCampaign
                {
                    Id = item.Id,
                    Name = item.Name,
                    StartDate = item.StartDate,
                    EndDate = item.EndDate,
                    StartTime = item.StartTime,
                    EndTime = item.EndTime,
                    DaysOfWeek = item.DaysOfWeek
                };

                campaignGroup.MarketingAdCampaigns.Add(campaign);
                if (item.Kiosks != null)
                {
                    item.Kiosks.ForEach(k =>
                    {
                        campaign.Kiosks.Add(k);
                    });
                }

                if (item.Banners != null)
                {
                    item.Banners.ForEach(b =>
                    {
                        campaign.Banners.Add(b);
                    });
                }

                if (item.Markets != null)
                {
                    item.Markets.ForEach(m =>
                    {
                        campaign.Markets.Add(m);
                    });
                }

                if (item.ExcludeKiosks != null)
                {
                    item.ExcludeKiosks.ForEach(k =>
                    {
                        campaign.ExcludeKiosks.Add(k);
                    });
                }

                if (item.ExcludeBanners != null)
                {
                    item.ExcludeBanners.ForEach(b =>
                    {
                        campaign.ExcludeBanners.Add(b);
                    });
                }

                if (item.ExcludeMarkets != null)
                {
                    item.ExcludeMarkets.ForEach(m =>
                    {
                        campaign.ExcludeMarkets.Add(m);
                    });
                }

                if (item.Ads != null)
                {
                    item.Ads.ForEach(a =>
                    {
                        // Ads are keyed by location, so a later entry with the same location
                        // overwrites an earlier one. Each ad keeps a reference back to its
                        // campaign.
                        campaign.Ads[a.Location] = new MarketingAd { ImageName = a.ImageName, MinimumDisplay = a.MinimumDisplay, Campaign = campaign };
                    });
                }
            });

            return campaignGroup;
        }
    }
}
