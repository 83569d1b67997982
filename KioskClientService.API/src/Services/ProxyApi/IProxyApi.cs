/*
 * Declares the client for the proxy service API. It covers customer login, subscription plans and
 * campaigns, installer lookups, kiosk authentication, email and opt-in, promotions, loyalty,
 * pricing, planograms, welcome screen assets, nearby kiosks, title counts and product lookups.
 * Every call resolves to an APIResponse wrapper, while several service interfaces return the inner
 * response types directly.
 */
using KioskClientService.API.App;
using KioskClientService.API.Models;
using KioskClientService.API.Models.InstallerModels;
using KioskClientService.API.Models.KioskModels;
using KioskClientService.API.Services.Inventory.Models;
using KioskClientService.API.Services.Promotion;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace KioskClientService.API.Services.ProxyApi
{
    public interface IProxyApi
    {
        Task<APIResponse<GetProxySubscriptionPlanResponse>> GetSubscriptionPlans();
        Task<APIResponse<CustomerProfileKioskLoginResponse>> Login(CustomerProfileLoginRequest request);
        Task<APIResponse<PendingStatesResponse>> GetPendingStates();
        Task<APIResponse<PendingBannersResponse>> GetPendingBanners(int stateid);
        Task<APIResponse<PendingKiosksResponse>> GetPendingKiosks(short stateid, int bannerId);
        /// <summary>
        /// Takes a long kiosk id, while IInstallerService.GetOpsMarket takes an int.
        /// </summary>
        Task<APIResponse<OpsMarketResponse>> GetOpsMarket(long kioskid);
        Task<APIResponse<KioskAuthenticateResponse>> Authenticate(KioskAuthenticateRequest request);
        Task<APIResponse<EmailConfirmationResponse>> EmailConfirmation(EmailConfirmationPayload payload);
        Task<APIResponse<KioskOptInResponse>> KioskOptIn(KioskOptInPayload payload);
        Task<APIResponse<GetProxyBraritoPlusPromoCampaignsResponse>> GetBraritoPlusPromoCampaigns();
        Task<APIResponse<PromotionCodeValidationResponse>> PromoCodeValidationAsync(PromotionCodeValidationPayload payload);
        Task<APIResponse<ServerLoyaltyResponse>> EstimateAccrualAsync(CartPayload payload);
        Task<APIResponse<ServerLoyaltyResponse>> EstimateRedemptionAsync(CartPayload payload);
        /// <summary>
        /// These three pricing calls are keyed by kiosk id and match the three pricing sets that
        /// IPricingService gets and deletes.
        /// </summary>
        Task<APIResponse<KioskRentalDefaultPricingResponse>> GetRentalDefaultPricing(long kioskId);
        Task<APIResponse<KioskRentalPricingByPriceResponse>> GetRentalPricingByPrice(long kioskId);
        Task<APIResponse<KioskPurchasePricingByPriceResponse>> GetPurchasePricingByPrice(long kioskId);
        Task<APIResponse<UpdateAccountResponse>> UpdateAccountAsync(UpdateAccountPayload payload);
        Task<APIResponse<GetPlanogramsResponse>> GetPlanograms(long kioskId, DateTime? lastChange = null);
        Task<APIResponse<PostKioskCampaignsResponse>> PostKioskCampaigns(long kioskId, PostKioskCampaignsRequest request);
        /// <summary>
        /// latestChange is nullable but has no default, unlike lastChange in GetPlanograms, so
        /// every caller must pass it, even if only as null.
        /// </summary>
        Task<APIResponse<GetWelcomeScreenAssetsResponse>> GetWelcomeScreenAssets(long kioskId, DateTime? latestChange);
        Task<APIResponse<NearbyKiosksResponse>> GetNearbyKiosks(NearbyKiosksRequest request);
        Task<APIResponse<KioskTitlesCountResponse>> KioskTitlesCount(KiosksAndTitlesPayload payload);
        /// <summary>
        /// There are two overloads: one takes a prepared ProductByTitleIdsRequest and the other a
        /// bare list of title ids. Both also take a kiosk id and a message Guid.
        /// </summary>
        Task<APIResponse<ProductByTitleIdsResponse>> PostProductsByTitleIds(long kioskId, Guid messageId, ProductByTitleIdsRequest request);
        Task<APIResponse<ProductByTitleIdsResponse>> PostProductsByTitleIds(long kioskId, Guid messageId, List<long> titleIds);
    }
}
