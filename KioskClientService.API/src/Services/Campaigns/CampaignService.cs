/*
 * Keeps a kiosk's campaign data, in-cart offers and start screens, in sync with the proxy API, and
 * serves whichever of each is active now. Refresh reads the stored CampaignData and sends its
 * LastSyncTime. It then replaces any list the response returns, and for start screens it builds
 * local asset paths, downloads assets and pre-validates promo codes concurrently. The result is
 * written back under the "Campaigns" name. The static _nextRefresh is shared by every instance and
 * throttles RefreshIfNeeded. Promo code validations are cached in IMemoryCache by code, so
 * start-screen reads reuse what the refresh validated.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using KioskClientService.API.App;
using KioskClientService.API.Services.Assets;
using KioskClientService.API.Services.Configuration;
using KioskClientService.API.Services.Promotion;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.Logging;
using KioskClientService.API.Services.ProxyApi;
using KioskClientService.API.Services.App;

namespace KioskClientService.API.Services.Campaigns
{
  internal class CampaignService : ICampaignService
  {
    /// <summary>
    /// Static, so one refresh schedule is shared by all instances in the process; it stays null
    /// until the first instance is constructed.
    /// </summary>
    private static DateTime? _nextRefresh = null;
    private readonly ILogger<CampaignService> _logger;
    private readonly IStoreService _storeService;
    private readonly IPromotionService _promoService;
    private readonly IOptionsSnapshotKioskConfiguration _kioskConfiguration;
    private readonly IProxyApi _proxyApi;
    private readonly IPersistentDataCacheService _persistentDataCacheService;
    private readonly IMemoryCache _memoryCache;
    private readonly IAssetsService _assets;
    private const string CampaignDataFileName = "Campaigns";

    public CampaignService(ILogger<CampaignService> logger, IStoreService storeService, IPromotionService promo,
      IOptionsSnapshotKioskConfiguration kioskConfiguration, IProxyApi proxyApi,
      IPersistentDataCacheService persistentDataCacheService, IMemoryCache memoryCache, IAssetsService assets)
    {
      _logger = logger;
      _storeService = storeService;
      _promoService = promo;
      _kioskConfiguration = kioskConfiguration;
      _proxyApi = proxyApi;
      _persistentDataCacheService = persistentDataCacheService;
      _memoryCache = memoryCache;
      _assets = assets;

      // Only the first construction seeds the schedule. Random.Next excludes its upper bound, so
      // with RefreshInterval 10 the delay is 60 to 599 seconds. Intervals of 0 or 1 are raised to
      // 2, giving 60 to 119 seconds.
      if (!_nextRefresh.HasValue)
      {
        // randomly select a refresh interval between 1 minute and the given value. this is to prevent multiple kiosks
        // from fetching campaign data at the same time
        int secondDelay = new Random().Next(60, Math.Max(2, _kioskConfiguration.Campaigns.RefreshInterval) * 60);
        _nextRefresh = DateTime.Now.AddSeconds(secondDelay);
        _logger.LogInfoWithSource($"Next Campaign refresh at: {_nextRefresh}");
      }
    }

    public async Task<ApiBaseResponse> RefreshIfNeeded()
    {
      // A null _nextRefresh compares false here, so no refresh runs until the constructor has set
      // it.
      if (_nextRefresh < DateTime.Now)
      {
        // The deadline is moved before Refresh is awaited, so a refresh that fails still waits a
        // full interval before the next attempt.
        _nextRefresh = DateTime.Now.AddMinutes(_kioskConfiguration.Campaigns.RefreshInterval);
        _logger.LogInfoWithSource($"Running campaign refresh if needed. Next refresh at: {_nextRefresh}");
        return await this.Refresh();
      }

      return new ApiBaseResponse
      {
        StatusCode = HttpStatusCode.OK
      };
    }

    public async Task<ApiBaseResponse> Refresh()
    {
      _logger?.LogInfoWithSource(string.Concat("Started"));

      try
      {
        // A KioskId of 0 is treated as not configured, because the proxy call needs a real kiosk
        // id.
        if (_storeService.KioskId == 0)
        {
          _logger?.LogErrorWithSource(string.Concat("KioskId must be > 0"));
          return new ApiBaseResponse
          {
            StatusCode = HttpStatusCode.InternalServerError,
            Error = "KioskId is 0"
          };
        }

        // When nothing is stored, ReadCampaign returns a new CampaignData, so the first request
        // carries that object's default LastSyncTime.
        var campaignData = await ReadCampaign();

        var campaignRequest = new PostKioskCampaignsRequest { LastSyncTime = campaignData.LastSyncTime };

        var apiResponse = await _proxyApi.PostKioskCampaigns(_storeService.KioskId, campaignRequest);

        if (!apiResponse.IsSuccessStatusCode)
        {
          return new ApiBaseResponse
          {
            StatusCode = HttpStatusCode.InternalServerError,
            Error = "Error retrieving kiosk campaigns"
          };
        }

        // 208 AlreadyReported passes IsSuccessStatusCode, so it must be checked separately. In
        // that case nothing is processed or written, and LastSyncTime stays unchanged.
        if (apiResponse.StatusCode == HttpStatusCode.AlreadyReported)
        {
          return new ApiBaseResponse
          {
            StatusCode = HttpStatusCode.AlreadyReported,
          };
        }

        await ProcessResponse(apiResponse.Response, campaignData);

        return new ApiBaseResponse
        {
          StatusCode = HttpStatusCode.OK
        };
      }
      catch (Exception ex)
      {
        var error = "Exception occured retrieving kiosk capaigns";
        _logger.LogErrorWithSource(ex, error);

        return new ApiBaseResponse
        {
          StatusCode = HttpStatusCode.InternalServerError,
          Error = error
        };
      }
    }

    /// <summary>
    /// A null list in the response leaves the stored list untouched. A non-null list, even an empty
    /// one, replaces the stored list entirely.
    /// </summary>
    private async Task ProcessResponse(PostKioskCampaignsResponse response, CampaignData data)
    {
      if(response.InCarts != null)
      {
        data.InCarts.Clear();
        data.InCarts.AddRange(response.InCarts);

        _logger.LogInfoWithSource("Processed updates to Incarts");
      }

      if (response.StartScreens != null)
      {
        // before we persist the start screens, we first need to update their asset local urls. this must happen before we wrtie the data to disk      
        IEnumerable<Asset> assets = response.StartScreens.GetAssets();
        // Local paths are set on the response's asset objects before they are added to data, so
        // the copy written to disk later already holds them.
        _assets.BuildLocalPaths(assets);

        // persist updated date to RAM
        data.StartScreens.Clear();
        // Asset downloads and promo validation run only after the new start screens are in data,
        // and WriteCampaign waits for both to finish.
        data.StartScreens.AddRange(response.StartScreens);

        // now the data is persisted refresh the assets if needed.
        await Task.WhenAll(_assets.Refresh(response.StartScreens), ValidatePromoCodes(response.StartScreens));

        _logger.LogInfoWithSource("Processed updates to StartScreens");
      }

      // LastSyncTime is taken from the response even when both lists are null, so the next request
      // asks only for changes after this sync.
      data.LastSyncTime = response.LastSyncTime;

      await WriteCampaign(data);
    }

    private async Task<CampaignData> ReadCampaign()
    {
      // useCache lets repeated reads from GetInCart and GetStartScreen avoid going back to disk.
      PersistentDataWrapper<CampaignData> data = await _persistentDataCacheService.Read<CampaignData>(CampaignDataFileName, useCache:true);

      if (data is null || data.Data is null)
      {
        _logger?.LogInfoWithSource($"Cache is not set");
        return new CampaignData();
      }

      return data.Data;
    }

    private async Task<bool> WriteCampaign(CampaignData campaignData)
    {
      // Refresh ignores the returned flag, so a failed write does not change its OK response.
      bool result = await _persistentDataCacheService.Write(campaignData, CampaignDataFileName);

      if (!result)
      {
        _logger?.LogInfoWithSource("Campaign data could not be written");
      }

      _logger?.LogInfoWithSource("Campaign data persisted");

      return result;
    }

    /// <summary>
    /// Removes only the persisted campaign file; promo validations in the memory cache stay until
    /// their TTL runs out.
    /// </summary>
    public bool DeleteCampaignData()
    {
      return _persistentDataCacheService.Delete(CampaignDataFileName);
    }

    public async Task<GetInCartResponse> GetInCart()
    {
      var response = new GetInCartResponse();

      try
      {
        // A disabled feature returns 204 with an explanation rather than an empty success.
        if (!_kioskConfiguration.Campaigns.InCartsActive)
        {
          response.StatusCode = HttpStatusCode.NoContent;
          response.Error = "InCartsActive is false";
          return response;
        }

        KioskInCartDetails inCart = await GetActiveInCart();

        response.InCart = inCart;
        // 404 means the feature is on but no in-cart offer is currently within its date range.
        response.StatusCode = inCart is null ? HttpStatusCode.NotFound : HttpStatusCode.OK;
      }
      catch (Exception ex)
      {
        _logger.LogErrorWithSource(ex, "Exception occurred");
        response.StatusCode = HttpStatusCode.InternalServerError;
        response.Error = "Exception occurred";
      }

      return response;
    }

    private async Task<KioskInCartDetails> GetActiveInCart()
    {
      List<InCartDetails> data = await GetAllInCarts();
      // An offer is active if it started at or before now and has no end date or ends after now.
      // The highest Rank wins, and ties go to the latest StartDate. For example, two Rank 5 offers
      // started yesterday and an hour ago pick the one from an hour ago.
      InCartDetails inCart = data.Where(c => c.StartDate <= DateTime.Now && ((!c.EndDate.HasValue) || c.EndDate > DateTime.Now))
                               .OrderByDescending(c => c.Rank)
                               .ThenByDescending(c => c.StartDate).FirstOrDefault();

      return inCart is null ? null : KioskInCartDetails.FromInCartDetails(inCart);
    }

    private async Task<List<InCartDetails>> GetAllInCarts()
    {
      CampaignData data = await ReadCampaign();

      if(data.InCarts != null)
      {
        return data.InCarts;
      }

      return new List<InCartDetails>();
    }

    public async Task<GetStartScreenResponse> GetStartScreen()
    {
      var response = new GetStartScreenResponse();

      try
      {
        if (!_kioskConfiguration.Campaigns.StartScreensActive)
        {
          response.StatusCode = HttpStatusCode.NoContent;
          response.Error = "StartScreensActive is false";
          return response;
        }

        KioskStartScreenDetails startScreen = await GetActiveStartScreen();

        response.StartScreen = startScreen;
        response.StatusCode = startScreen is null ? HttpStatusCode.NotFound : HttpStatusCode.OK;
      }
      catch (Exception ex)
      {
        _logger.LogErrorWithSource(ex, "Exception occurred");
        response.StatusCode = HttpStatusCode.InternalServerError;
        // Unlike GetInCart, the exception message itself is returned to the caller.
        response.Error = ex.Message;
      }

      return response;
    }

    private async Task<KioskStartScreenDetails> GetActiveStartScreen()
    {
      List<StartScreenDetails> data = await GetAllStartScreens();
      // The second OrderByDescending becomes the primary sort, so the effective order is Rank,
      // then StartDate, both descending, the same rule as in-carts.
      StartScreenDetails activeStartScreen = data.Where(c => c.StartDate <= DateTime.Now && ((!c.EndDate.HasValue) || c.EndDate > DateTime.Now))
                               .OrderByDescending(c => c.StartDate)
                               .OrderByDescending(c => c.Rank)
                               .ThenByDescending(c => c.StartDate).FirstOrDefault();

      if (activeStartScreen != null)
      {
        // ToList takes a snapshot, so controls can be removed from Controls inside the loop
        // without breaking the enumeration.
        foreach (var control in activeStartScreen.Controls.Where(c => c.ControlType == ControlType.StartAsset).ToList())
        {
          if (control is StartAssetControl startAssetControl)
          {
            // for security reasons, remove the api Url from the asset
            startAssetControl.Asset.Url = null;

            // A start asset is shown only if its file is already on the kiosk; otherwise the
            // control is dropped from this response.
            if(_assets.IsNotAValidAlreadyDownloadedAsset(startAssetControl.Asset.FullPath))
            {
              _logger.LogErrorWithSource($"Start asset control {control.ControlId} does not have a valid asset for: {startAssetControl.Asset.FullPath}, removing from start screen campaign");
              activeStartScreen.Controls.Remove(startAssetControl);
            }
            else if (startAssetControl.Target == AssetTarget.PromoCode)
            {
              // for promotion targeted assets we should remove the asset if the promo code is not valid

              PromotionCodeValidationResponse response = await ValidatePromoCode(startAssetControl.TargetValue);

              // ValidatePromoCode returns null for uncached non-OK, non-422 results, so those
              // controls are also removed.
              if (response != null && response.Error is null)
              {
                startAssetControl.Validation = new StartScreenPromotionCodeValidationResponse(startAssetControl.TargetValue, response);
              }
              else 
              {
                _logger.LogErrorWithSource($"Start asset control {control.ControlId} does not have a valid promo code: {startAssetControl.TargetValue}, removing from start screen campaign");
                activeStartScreen.Controls.Remove(startAssetControl);
              }
            }
          }
        }
      }

      return KioskStartScreenDetails.FromStartScreenDetails(activeStartScreen);
    }

    private async Task<List<StartScreenDetails>> GetAllStartScreens()
    {
      CampaignData data = await ReadCampaign();
      // Whatever reaches the caller comes from the stored CampaignData, so a kiosk that has never
      // synced gets an empty list and a 404.
      return data?.StartScreens ?? new List<StartScreenDetails>();
    }

    //**** Promotion Code Methods 
    private async Task ValidatePromoCodes(IEnumerable<KioskClientService.API.Services.ProxyApi.StartScreenDetails> startScreenDetails)
    {
      // get the promotion codes contained in these start screens:
      var promos = new HashSet<string>();

      foreach (var ssd in startScreenDetails)
      {
        // The ControlType test comes first in the && condition, so the casts run only on
        // StartAsset controls. The HashSet then removes duplicates, so each code is validated once
        // per refresh even if several screens share it.
        var promoCodes = ssd.Controls.Where(c => c.ControlType == ControlType.StartAsset && ((StartAssetControl)c).Target == AssetTarget.PromoCode).Select(c => ((StartAssetControl)c).TargetValue);

        _logger.LogInfoWithSource($"campaign id: {ssd.CampaignId}, promos: {String.Join(',', promoCodes)}");

        promos.UnionWith(promoCodes);
      }

      List<Task> tasks = new List<Task>();

      foreach (var promo in promos)
      {
        // The results are discarded. These calls only fill the memory cache ahead of
        // GetActiveStartScreen.
        tasks.Add(ValidatePromoCode(promo));
      }

      // we want to run the calls to the API concurrently but we must wait until they are all complete
      await Task.WhenAll(tasks);
    }

    private async Task<PromotionCodeValidationResponse> ValidatePromoCode(string code)
    {
      PromotionCodeValidationResponse response = null;

      // The raw code string is the cache key, in the same IMemoryCache the service receives.
      if (_memoryCache.TryGetValue(code, out PromotionCodeValidationResponse cachedResponse))
      {
        _logger.LogInfoWithSource("code: " + code + ", memory: " + cachedResponse.ToJson());
        response = cachedResponse;
      }
      else
      {
        APIResponse<PromotionCodeValidationResponse> apiResponse = await _promoService.ValidatePromotionCode(code);
        _logger.LogInfoWithSource($"code: {code}, live call: {apiResponse.StatusCode}, {apiResponse.Response.ToJson()}");

        // Both valid (200) and rejected (422) results are cached for PromoCodeCacheTTLMinutes. Any
        // other status is not cached, returns null, and is retried on the next call.
        if (apiResponse.StatusCode == HttpStatusCode.OK || apiResponse.StatusCode == HttpStatusCode.UnprocessableEntity)
        {
          // Cache the result
          _memoryCache.Set(code, apiResponse.Response, DateTimeOffset.Now.AddMinutes(_kioskConfiguration.Campaigns.PromoCodeCacheTTLMinutes));
          response = apiResponse.Response;
        }
      }

      return response;
    }
  }
}
