/*
 * Wraps a transaction API client for kiosk authorize, gift-card authorize, pickup, reservation,
 * return, reconcile, pickup-validation, customer-offer and return-promotion calls, and logs each
 * unsuccessful result. The authorize and customer-offer paths first ask GetUseTestData whether
 * test data is switched on in the kiosk configuration and the matching LiveCall value is false. If
 * so, they build a canned response from values read through GetTestDataValue instead of calling
 * the client. The other calls always go to the client and hand back its APIResponse wrapper.
 * ReturnPromoCheck caches one promo-check result under every disc barcode of a return, so that
 * only the last disc returned receives the promotion.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using KioskClientService.API.App;
using KioskClientService.API.Services.Transaction.API;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.Logging;
using KioskClientService.API.Services.Configuration;

using KioskClientService.API.Services.TestData;

namespace KioskClientService.API.Services.Transaction
{
    /// <summary>
    /// Keeps no per-call state of its own; the memory cache is the only thing carried between
    /// calls, and only ReturnPromoCheck uses it.
    /// </summary>
    public class TransactionService : ITransactionService
    {
        private const int _cacheExpiry = 30;
        private readonly ITransactionApiClient _transactionClient;
        private readonly IMemoryCache _cache;
        private readonly ILogger<ITransactionService> _logger;
        private readonly IKioskConfiguration _kioskConfiguration;
        private readonly ITestDataService _testDataService;

        /// <summary>
        /// Promo-check keys take the form "[RPC] &lt;barcode&gt;" (see ToRpcKey), which keeps them
        /// apart from other entries that may share the same IMemoryCache.
        /// </summary>
        private readonly string _promoCheckCachePrefix = "[RPC]";
        /// <summary>
        /// Passed to each cache Set as an expiration relative to the moment of writing, so every
        /// write restarts the 30-minute window for that key.
        /// </summary>
        private readonly TimeSpan _promoCheckCacheMinutes = TimeSpan.FromMinutes(30);

        /// <summary>
        /// The configuration snapshot is stored as IKioskConfiguration; GetUseTestData reads only
        /// its TestData.TestDataEnabled flag.
        /// </summary>
        public TransactionService(IOptionsSnapshotKioskConfiguration optionsSnapshotKioskConfiguration,
            ITestDataService testDataService, IMemoryCache cache, ITransactionApiClient client, ILogger<ITransactionService> logger)
        {
            _kioskConfiguration = optionsSnapshotKioskConfiguration;
            _testDataService = testDataService;
            _transactionClient = client;
            _cache = cache;
            _logger = logger;
        }

        /// <summary>
        /// Returns the inner AuthorizeResponse, not the APIResponse wrapper. Callers therefore get
        /// null both for a simulated communication failure in test mode and for a live call that
        /// came back without a body.
        /// </summary>
        public async Task<AuthorizeResponse> Authorize(AuthorizeRequest request)
        {
            AuthorizeResponse response;
            // Authorize, PickupAuthorize and ReservationAuthorize all share the Authorize.LiveCall
            // switch and the same test-data builder.
            var useTestData = await GetUseTestData(Constants.TestData.Authorize.LiveCall);
            if (useTestData)
            {
                response = await GetTestDataAuthorizeResponse(request);
            }
            else
            {
                var apiResponse = await _transactionClient.Authorize(request);
                // Runs before Success is read, so a 500 that carries a body becomes a failed
                // response with the processing error code and is logged below.
                CheckForAuthOfflineError(apiResponse);

                response = apiResponse.Response;
                // A null response and Success false are treated alike as failure; either way the
                // response is returned to the caller unchanged.
                if (response?.Success != true)
                {
                    var methodName = nameof(Authorize);

                    _logger.LogErrorWithSource(apiResponse.Exception, $"{methodName} was unsuccessful.", methodName);
                    LogResponseErrors(apiResponse);
                }
            }

            return response;
        }

        /// <summary>
        /// Generic over AuthorizeResponse so the same check also serves the gift-card path, whose
        /// response type satisfies this constraint. It acts only on HTTP 500 with a body present:
        /// it appends the AuthorizeProcessingError code to the body's own Errors list and forces
        /// Success to false, editing the response in place. A 500 without a body is left alone, and
        /// the caller then sees a null response. Other statuses are not touched.
        /// </summary>
        private void CheckForAuthOfflineError<T>(APIResponse<T> response) where T : AuthorizeResponse
        {
            if (response.StatusCode == HttpStatusCode.InternalServerError
                && response.Response != null)
            {
                // Only API is reponsible for adding this message so, we do not need to localize this.
                response.Response.Errors.Add(new Error()
                {
                    Code = "(A100)", //KCS error code for AuthorizeProcessingError
                    Message = "Server Error"
                });
                // Set regardless of what the body reported, so the callers' Success test always
                // routes this case to the error log.
                response.Response.Success = false;
            }
        }
        
        /// <summary>
        /// Builds a canned authorize result in a fixed order: the communication-failure switch
        /// first, then an optional error code, then the success flags and customer fields. Pickup
        /// and reservation requests also come here, accepted as AuthorizeRequest.
        /// </summary>
        private async Task<AuthorizeResponse> GetTestDataAuthorizeResponse(AuthorizeRequest authorizeRequest)
        {
            _logger?.LogInformation($"{nameof(TransactionService)}.{nameof(Authorize)} returning test data result");

            var simCommFailureString = await GetTestDataValue(Constants.TestData.Authorize.SimulateCommunicationFailure);
            // Only a value that parses as a boolean and is true simulates the failure. A missing
            // or unparseable value carries on to build a normal response. Returning null matches
            // the live path where the call yields no body.
            if (Boolean.TryParse(simCommFailureString, out var simCommFailure))
            {
                if (simCommFailure)
                {
                    return null;
                }
            }
            // MessageId is copied from the request so the canned response pairs with the request
            // that produced it.
            var response = new AuthorizeResponse
            {
                MessageId = authorizeRequest.MessageId
            };
            response.Errors = new List<Error>();
            var errorCode = await GetTestDataValue(Constants.TestData.Authorize.ErrorCode);
            // At most one error is injected, and its code is used verbatim. Setting it to one of
            // the subscription codes therefore exercises the partial-success rules in
            // FillTestDataAuthorizeResponse.
            if (!String.IsNullOrEmpty(errorCode))
            {
                response.Errors.Add(new Error()
                {
                    Code = errorCode,
                    Message = $"error code {errorCode}"
                });
            }

            // Must run after the error is added, because the success flags are worked out from the
            // Errors list.
            await FillTestDataAuthorizeResponse(authorizeRequest, response);
            return response;
        }

        /// <summary>
        /// Derives the three success flags from the cart and the injected errors, then copies
        /// optional customer fields from test data. Only the first Subscription group and the first
        /// Rental-or-Purchase group are counted. A missing cart, group or item list counts as zero
        /// items.
        /// </summary>
        private async Task FillTestDataAuthorizeResponse(AuthorizeRequest authorizeRequest, AuthorizeResponse response)
        {
            var subscriptionLineItemCount = authorizeRequest.ShoppingCart?.Groups?.FirstOrDefault(x => x.GroupType == LineItemGroupType.Subscription)?.Items?.Count ?? 0;
            var nonSubscriptionLineItemCount = authorizeRequest.ShoppingCart?.Groups?.FirstOrDefault(x => x.GroupType == LineItemGroupType.Rental || x.GroupType == LineItemGroupType.Purchase)?.Items?.Count ?? 0;
            // An error counts as a subscription error when its code is in _subscriptionErrorCodes.
            var subscriptionErrors = response.Errors.Any(x => _subscriptionErrorCodes.Contains(x.Code));
            // The kiosk part succeeds when there are rental or purchase items and every error, if
            // any, is a subscription error. Example: 2 rental items with only a
            // MissingOrExtraSubscriptionLineItem error gives KioskTransactionSuccess true.
            response.KioskTransactionSuccess = (nonSubscriptionLineItemCount > 0 && (response.Errors.Count() == 0 || response.Errors.All(x => _subscriptionErrorCodes.Contains(x.Code))));
            // The subscription part needs subscription items and no subscription error. When the
            // cart also has rental or purchase items, the kiosk part must succeed as well.
            // Continuing the example with 1 subscription item, the subscription error makes this
            // false, while Success below is still true from the kiosk part. With an empty cart all
            // three flags are false.
            response.SubscriptionTransactionSuccess = (subscriptionLineItemCount > 0 && !subscriptionErrors) &&
                ((nonSubscriptionLineItemCount > 0 && response.KioskTransactionSuccess) || nonSubscriptionLineItemCount == 0);
            response.Success = response.KioskTransactionSuccess || response.SubscriptionTransactionSuccess;

            // Each string field takes whatever GetTestDataValue returns, which is null when no
            // test-data response came back. The parsed fields (HasProfile, ReferenceNumber,
            // ConfirmationStatus) keep their existing value when the test value does not parse.
            response.AccountNumber = await GetTestDataValue(Constants.TestData.Authorize.AccountNumber);
            response.HasProfile = Boolean.TryParse(await GetTestDataValue(Constants.TestData.Authorize.HasCustomerProfile), out var hasProfile) ? hasProfile : response.HasProfile;
            response.CustomerProfileNumber = await GetTestDataValue(Constants.TestData.Authorize.CustomerProfileNumber);
            response.CustomerProfileFirstName = await GetTestDataValue(Constants.TestData.Authorize.CustomerProfileFirstName);
            response.CustomerProfileLastName = await GetTestDataValue(Constants.TestData.Authorize.CustomerProfileLastName);
            response.Email = await GetTestDataValue(Constants.TestData.Authorize.Email);
            response.ReferenceNumber = Int64.TryParse(await GetTestDataValue(Constants.TestData.Authorize.ReferenceNumber), out var refNumber) ? refNumber : response.ReferenceNumber;
            // Enum.TryParse accepts either a ConfirmationStatus name or a numeric string here.
            response.ConfirmationStatus = Enum.TryParse<ConfirmationStatus>(await GetTestDataValue(Constants.TestData.Authorize.ConfirmationStatus), out var confirmationStatus) ? confirmationStatus : response.ConfirmationStatus;
        }

        /// <summary>
        /// Gift-card counterpart of GetTestDataAuthorizeResponse. It reads its failure switch and
        /// error code from the GCAuth keys, while the success flags and customer fields come from
        /// the Authorize test-data keys through FillTestDataAuthorizeResponse.
        /// </summary>
        private async Task<GCAuthResponse> GetTestDataGCAuthorizeResponse(GCAuthRequest request)
        {
            _logger?.LogInformation($"{nameof(TransactionService)}.{nameof(GiftCardAuthorize)} returning test data result");

            var simCommFailureString = await GetTestDataValue(Constants.TestData.GCAuth.SimulateCommunicationFailure);
            if (Boolean.TryParse(simCommFailureString, out var simCommFailure))
            {
                if (simCommFailure)
                {
                    return null;
                }
            }
            var response = new GCAuthResponse
            {
                MessageId = request.MessageId
            };
            response.Errors = new List<Error>();
            var errorCode = await GetTestDataValue(Constants.TestData.GCAuth.ErrorCode);
            if (!String.IsNullOrEmpty(errorCode))
            {
                response.Errors.Add(new Error()
                {
                    Code = errorCode,
                    Message = $"error code {errorCode}"
                });
            }

            // The gift-card request and response are accepted as AuthorizeRequest and
            // AuthorizeResponse, so the cart-based success rules apply unchanged.
            await FillTestDataAuthorizeResponse(request, response);

            var gcSummary = new GiftCardSummary();
            // Each gift-card value is applied only when it parses; otherwise the summary keeps its
            // default.
            if (Decimal.TryParse(await GetTestDataValue(Constants.TestData.GCAuth.Balance), out var balance))
            {
                gcSummary.Balance = balance;
            }
            if (Boolean.TryParse(await GetTestDataValue(Constants.TestData.GCAuth.Exists), out var exists))
            {
                gcSummary.Exists = exists;
            }
            if (Int32.TryParse(await GetTestDataValue(Constants.TestData.GCAuth.MaxDiscs), out var maxDiscs))
            {
                gcSummary.MaxDiscs = maxDiscs;
            }
            if (Enum.TryParse<GiftCardStatus>(await GetTestDataValue(Constants.TestData.GCAuth.GCStatusType), out var status))
            {
                gcSummary.Status = status;
            }

            return response;
        }

        /// <summary>
        /// Same flow as Authorize, but switched by GCAuth.LiveCall and sent to the client's
        /// gift-card endpoint. The 500 check applies because the gift-card response type satisfies
        /// the AuthorizeResponse constraint.
        /// </summary>
        public async Task<GCAuthResponse> GiftCardAuthorize(GCAuthRequest request)
        {
            GCAuthResponse response;
            var useTestData = await GetUseTestData(Constants.TestData.GCAuth.LiveCall);
            if (useTestData)
            {
                response = await GetTestDataGCAuthorizeResponse(request);
            }
            else
            {
                var apiResponse = await _transactionClient.GiftCardAuthorize(request);
                CheckForAuthOfflineError(apiResponse);

                response = apiResponse.Response;
                if (response?.Success != true)
                {
                    var methodName = nameof(GiftCardAuthorize);

                    _logger.LogErrorWithSource(apiResponse.Exception, "GCAuthorize was unsuccessful.", methodName);
                    LogResponseErrors(apiResponse);
                    
                }
            }

            return response;
        }

        /// <summary>
        /// Shares the Authorize.LiveCall switch and test-data builder with Authorize, so turning
        /// test data on for Authorize also affects pickups; only the live endpoint differs.
        /// </summary>
        public async Task<AuthorizeResponse> PickupAuthorize(PickupAuthorizeRequest request)
        {
            AuthorizeResponse response;
            var useTestData = await GetUseTestData(Constants.TestData.Authorize.LiveCall);
            if (useTestData)
            {
                response = await GetTestDataAuthorizeResponse(request);
            }
            else
            {
                var apiResponse = await _transactionClient.PickupAuthorize(request);
                CheckForAuthOfflineError(apiResponse);

                response = apiResponse.Response;
                if (response?.Success != true)
                {
                    var methodName = nameof(PickupAuthorize);

                    _logger.LogErrorWithSource(apiResponse.Exception, $"{methodName} was unsuccessful.", methodName);
                    LogResponseErrors(apiResponse);

                }
            }

            return response;
        }

        /// <summary>
        /// Also uses the Authorize test-data keys, so the canned success flags depend on the
        /// reservation request's cart as read through AuthorizeRequest.
        /// </summary>
        public async Task<AuthorizeResponse> ReservationAuthorize(ResvAuthRequest request)
        {
            AuthorizeResponse response;
            var useTestData = await GetUseTestData(Constants.TestData.Authorize.LiveCall);
            if (useTestData)
            {
                response = await GetTestDataAuthorizeResponse(request);
            }
            else
            {
                var apiResponse = await _transactionClient.ReservationAuthorize(request);
                CheckForAuthOfflineError(apiResponse);
                response = apiResponse.Response;
                if (response?.Success != true)
                {
                    var methodName = nameof(ReservationAuthorize);

                    _logger.LogErrorWithSource(apiResponse.Exception, $"{methodName} was unsuccessful.", methodName);
                    LogResponseErrors(apiResponse);

                }                 
            }


            return response;
        }

        /// <summary>
        /// Unlike the authorize methods, this call and those that follow have no test-data path.
        /// They return the whole APIResponse wrapper, so callers can read the status code and
        /// exception as well as the body.
        /// </summary>
        public async Task<APIResponse<CancelReservationResponse>> CancelReservation(CancelReservationRequest request)
        {
            var response = await _transactionClient.CancelReservation(request);

            // A missing body counts as failure through the ?? false default.
            if (!(response.Response?.Success ?? false))
            {
                var methodName = nameof(CancelReservation);

                _logger.LogErrorWithSource(response.Exception, $"{methodName} was unsuccessful.", methodName);
                LogResponseErrors(response);
            }
            return response;
        }

        /// <summary>
        /// Same pattern: a live call, a log entry on a missing body or Success false, and the
        /// wrapper returned untouched.
        /// </summary>
        public async Task<APIResponse<ExpireReservationResponse>> ExpireReservation(ExpireReservationRequest request)
        {
            var response = await _transactionClient.ExpireReservation(request);

            if (!(response.Response?.Success ?? false))
            {
                var methodName = nameof(ExpireReservation);

                _logger.LogErrorWithSource(response.Exception, $"{methodName} was unsuccessful.", methodName);
                LogResponseErrors(response);
            }
            return response;
        }

        /// <summary>
        /// Follows the same log-and-return pattern as the reservation calls for returned items.
        /// </summary>
        public async Task<APIResponse<ReturnResponse>> Return(ReturnRequest request)
        {
            APIResponse<ReturnResponse> response = null;
            response = await _transactionClient.Return(request);

            if (!(response?.Response?.Success ?? false))
            {
                var methodName = nameof(Return);

                _logger.LogErrorWithSource(response.Exception, $"{methodName} was unsuccessful.", methodName);
                LogResponseErrors(response);
            }
            return response;
        }

        /// <summary>
        /// Logs on a missing body or Success false and returns the wrapper, as the other live-only
        /// calls do.
        /// </summary>
        public async Task<APIResponse<ReconcileResponse>> Reconcile(ReconcileRequest request)
        {
            var response = await _transactionClient.Reconcile(request);

            if (!(response.Response?.Success ?? false))
            {
                var methodName = nameof(Reconcile);

                _logger.LogErrorWithSource(response.Exception, $"{methodName} was unsuccessful.", methodName);
                LogResponseErrors(response);
            }
            return response;
        }

        /// <summary>
        /// Returns an APIResponse typed on ReconcileResponse, the same body type that Reconcile
        /// uses.
        /// </summary>
        public async Task<APIResponse<ReconcileResponse>> ReservationPickup(ReservationPickupRequest request)
        {
            var response = await _transactionClient.ReservationPickup(request);

            if (!(response.Response?.Success ?? false))
            {
                var methodName = nameof(ReservationPickup);

                _logger.LogErrorWithSource(response.Exception, $"{methodName} was unsuccessful.", methodName);
                LogResponseErrors(response);
            }
            return response;
        }        

        /// <summary>
        /// Live-only like the calls above; the failure test and logging are identical.
        /// </summary>
        public async Task<APIResponse<PickupValidationResponse>> PickupValidation(PickupValidationRequest request)
        {
            var response = await _transactionClient.PickupValidation(request);
            if (!(response.Response?.Success ?? false))
            {
                var methodName = nameof(PickupValidation);

                _logger.LogErrorWithSource(response.Exception, $"{methodName} was unsuccessful.", methodName);
                LogResponseErrors(response);
            }
            return response;
        }

        /// <summary>
        /// Logs one line per error held on the APIResponse wrapper itself, not on the Errors list
        /// inside the response body. The AuthorizeProcessingError added by CheckForAuthOfflineError
        /// therefore does not appear here. A null wrapper or an empty list logs nothing.
        /// </summary>
        private void LogResponseErrors<T>(APIResponse<T> response)
        {
            var methodName = nameof(LogResponseErrors);

            if (response?.Errors != null && response.Errors.Count > 0)
            {
                foreach (var error in response.Errors)
                {

                    _logger.LogErrorWithSource($"Error code {error.Code} message {error.Message}", methodName);
                }
            }
        }

        /// <summary>
        /// Switched by AfterSwipeCustomerOffers.LiveCall. In test mode the canned result arrives
        /// already wrapped in an APIResponse, so callers handle both paths the same way.
        /// </summary>
        public async Task<APIResponse<GetCustomerOffersResponse>> GetCustomerOffers(GetCustomerOffersRequest request)
        {
            APIResponse<GetCustomerOffersResponse> response;
            var useTestData = await GetUseTestData(Constants.TestData.AfterSwipeCustomerOffers.LiveCall);
            if (useTestData)
            {
                response = await GetTestDataGetCustomerOfferResponse(request);
            }
            else
            {
                response = await _transactionClient.GetCustomerOffers(request);

                if (!(response.Response?.Success ?? false))
                {
                    var methodName = nameof(GetCustomerOffers);

                    _logger.LogErrorWithSource(response.Exception, $"{methodName} was unsuccessful.", methodName);
                    LogResponseErrors(response);
                }
            }

            return response;
        }

        /// <summary>
        /// Starts from an empty, successful response and adds offers according to the SelectedOffer
        /// test value. Success is replaced only when the Success value parses as a boolean.
        /// </summary>
        private async Task<APIResponse<GetCustomerOffersResponse>> GetTestDataGetCustomerOfferResponse(GetCustomerOffersRequest request)
        {
            _logger?.LogInformation($"{nameof(TransactionService)}.{nameof(GetCustomerOffers)} returning test data result");

            var getCustomerOffersResponse = new GetCustomerOffersResponse
            {
                NewOffers = new List<CustomerOffer>(),
                StoredOffers = new List<CustomerOffer>(),
                Success = true,
            };

            var successString = await GetTestDataValue(Constants.TestData.AfterSwipeCustomerOffers.Success);
            if(Boolean.TryParse(successString, out var success))
            {
                getCustomerOffersResponse.Success = success;
            }
			
			    // The email is read under the literal key Login.LoginEmail within this service's
			    // test-data category, not under one of the Constants keys.
			    getCustomerOffersResponse.EmailAddress = await GetTestDataValue("Login.LoginEmail"); 
          
			// ToOffer maps a missing or unknown value to NoOffer. A numeric string also parses:
			// "3" selects FracFreeMovieSecondVisit, while an undefined number such as "42" parses
			// but matches no case, so no offer is added.
			var testDataOffer = ToOffer(await GetTestDataValue(Constants.TestData.AfterSwipeCustomerOffers.SelectedOffer));
            switch (testDataOffer)
            {
                // InCartOffers can add up to four offers in this order, each gated by its own
                // Include flag.
                case TransactionService.Constants.TestData.AfterSwipeCustomerOffers.Offers.InCartOffers:
                    await AddMultiNightPriceInCartOffer(getCustomerOffersResponse);
                    await AddMovieInCartOffer(getCustomerOffersResponse);
                    await AddPurchaseInCartOffer(getCustomerOffersResponse);
                    await AddFreeGameInCartOffer(getCustomerOffersResponse);
                    break;
                case TransactionService.Constants.TestData.AfterSwipeCustomerOffers.Offers.FracFreeMovieFirstVisit:
                    // The first-visit cases carry a StoredOfferId and use scope StoredRedeemable.
                    // Their second-visit counterparts use scope Storeable and have no
                    // StoredOfferId.
                    getCustomerOffersResponse.NewOffers.Add(new CustomerOffer()
                    {
                        OfferId = 1,
                        StoredOfferId = 3,
                        DiscountType = "Free",
                        ProductType = "Movies",
                        OfferScopeType = "StoredRedeemable",
                        IncludeFormatIds = new List<int>() { 1,2,19},
                        ExcludeIfWithinBraritoReleaseDate = TimeSpan.FromDays(35), // 5 weeks
                        ExpirationDate = new DateTime(2019, 7, 25),
                        OfferDiscountCode = "FracRedeemFree",
                        CustomerSegmentType = "Frac",
                        CampaignId = 123
                    });
                    break;
                case TransactionService.Constants.TestData.AfterSwipeCustomerOffers.Offers.FracFreeMovieSecondVisit:
                    getCustomerOffersResponse.NewOffers.Add(new CustomerOffer()
                    {
                        OfferId = 5,
                        DiscountType = "Free",
                        ProductType = "Movies",
                        OfferScopeType = "Storeable",
                        ExcludeIfWithinBraritoReleaseDate = TimeSpan.FromDays(35), // 5 weeks
                        ExpirationDate = new DateTime(2019, 7, 25),
                        OfferDiscountCode = "FracStorableFree",
                        CustomerSegmentType = "Frac",
                        CampaignId = 123
                    });
                    break;
                case TransactionService.Constants.TestData.AfterSwipeCustomerOffers.Offers.FracDiscountedDiscFirstVisit:
                    getCustomerOffersResponse.NewOffers.Add(new CustomerOffer()
                    {
                        OfferId = 2,
                        StoredOfferId = 4,
                        DiscountType = "AmountOff",
                        DiscountAmount = 1.25M,
                        ProductType = "All",
                        OfferScopeType = "StoredRedeemable",
                        ExcludeIfWithinBraritoReleaseDate = TimeSpan.FromDays(35), // 5 weeks
                        ExpirationDate = new DateTime(2019, 7, 05),
                        CustomerSegmentType = "Frac",
                        OfferDiscountCode = "FracRedeemDisc",
                        CampaignId = 123
                    });
                    break;
                case TransactionService.Constants.TestData.AfterSwipeCustomerOffers.Offers.FracDiscountedDiscSecondVisit:
                    getCustomerOffersResponse.NewOffers.Add(new CustomerOffer()
                    {
                        OfferId = 6,
                        DiscountType = "AmountOff",
                        DiscountAmount = 1.25M,
                        ProductType = "All",
                        OfferScopeType = "Storeable",
                        ExcludeIfWithinBraritoReleaseDate = TimeSpan.FromDays(35), // 5 weeks
                        ExpirationDate = new DateTime(2019, 7, 05),
                        PromotionCode = null,
                        OfferDiscountCode = "FracStorableDicount",
                        CustomerSegmentType = "Frac",
                        CampaignId = 123
                    });
                    break;
                // The three Perks cases share OfferId 7, session scope and the same segment; they
                // differ only in DiscountType, DiscountAmount and discount code.
                case TransactionService.Constants.TestData.AfterSwipeCustomerOffers.Offers.FreeItemPerksEquivalent:
                    getCustomerOffersResponse.NewOffers.Add(new CustomerOffer()
                    {
                        OfferId = 7,
                        DiscountType = "Free",
                        ProductType = "All",
                        OfferScopeType = "Session",
                        ExcludeIfWithinBraritoReleaseDate = TimeSpan.FromDays(35), // 5 weeks
                        ExpirationDate = new DateTime(2019, 7, 05),
                        CustomerSegmentType = "NewMemberPerksSignup",
                        OfferDiscountCode = "PerksFreeRental",
                        CampaignId = 123
                    });
                    break;
                case TransactionService.Constants.TestData.AfterSwipeCustomerOffers.Offers.AmountOffPerksEquivalent:
                    getCustomerOffersResponse.NewOffers.Add(new CustomerOffer()
                    {
                        OfferId = 7,
                        DiscountType = "AmountOff",
                        DiscountAmount = 1.00M,
                        ProductType = "All",
                        OfferScopeType = "Session",
                        ExcludeIfWithinBraritoReleaseDate = TimeSpan.FromDays(35), // 5 weeks
                        ExpirationDate = new DateTime(2019, 11, 05),
                        CustomerSegmentType = "NewMemberPerksSignup",
                        CampaignId = 123,
                        OfferDiscountCode = "PerksAmountOff"
                    });
                    break;
                case TransactionService.Constants.TestData.AfterSwipeCustomerOffers.Offers.ExtraPointsPerksEquivalent:
                    getCustomerOffersResponse.NewOffers.Add(new CustomerOffer()
                    {
                        OfferId = 7,
                        DiscountType = "Loyalty",
                        DiscountAmount = 1500,
                        ProductType = "All",
                        OfferScopeType = "Session",
                        ExcludeIfWithinBraritoReleaseDate = TimeSpan.FromDays(35), // 5 weeks
                        ExpirationDate = new DateTime(2019, 11, 05),
                        CustomerSegmentType = "NewMemberPerksSignup",
                        CampaignId = 123,
                        OfferDiscountCode = "PerksExtraDVDPoints",
                    });
                    break;
                // PerksMessage adds a Treatment offer with OfferId 0 and no discount amount.
                case Constants.TestData.AfterSwipeCustomerOffers.Offers.PerksMessage:
                    getCustomerOffersResponse.NewOffers.Add(new CustomerOffer()
                    {
                        OfferId = 0,
                        DiscountType = "Treatment",
                        ProductType = "All",
                        OfferScopeType = "Session",
                        ExcludeIfWithinBraritoReleaseDate = TimeSpan.FromDays(35), // 5 weeks
                        ExpirationDate = new DateTime(2019, 11, 05),
                        CustomerSegmentType = "NewMemberPerksSignup",
                        CampaignId = 123,
                        OfferDiscountCode = "NoOffer"
                    });
                    break;
                // NoOffer leaves both offer lists empty.
                case TransactionService.Constants.TestData.AfterSwipeCustomerOffers.Offers.NoOffer:
                    break;
            }

            // The first constructor argument is passed as null. Every test-data result gets
            // StatusCode OK here, including one whose Success is false.
            var response = new APIResponse<GetCustomerOffersResponse>(null, _logger)
            {
                Response = getCustomerOffersResponse,
                StatusCode = HttpStatusCode.OK
            };

            return response;
        }

        /// <summary>
        /// Adds the multi-night offer only when its include flag parses as true. It attaches one
        /// OfferProduct for each product ID listed in MultiNightPriceProductIds.
        /// </summary>
        private async Task AddMultiNightPriceInCartOffer(GetCustomerOffersResponse getCustomerOffersResponse)
        {
            var includeOfferString = await GetTestDataValue(Constants.TestData.AfterSwipeCustomerOffers.IncludeMultiNightPriceInCartOffer);
            if (Boolean.TryParse(includeOfferString, out var includeMultiNightPriceInCartOffer))
            {
                if (includeMultiNightPriceInCartOffer)
                {
                    var offer = new CustomerOffer()
                    {
                        OfferId = 1234,
                        DiscountType = "MultiNightPrice",
                        DiscountAmount = .5M,
                        ProductType = "Movies",
                        OfferScopeType = "Session",
                        ExcludeIfWithinBraritoReleaseDate = TimeSpan.FromDays(35), // 5 weeks
                        ExpirationDate = new DateTime(2019, 7, 25),
                        CustomerSegmentType = "PersonalizedMultiNightPrice",
                        OfferProducts = new List<OfferProduct>(),
                        OfferDiscountCode = "ExtraNight50c",
                        CampaignId = 123
                    };
                    var multiNightProductIds = await GetTestDataValue(Constants.TestData.AfterSwipeCustomerOffers.MultiNightPriceProductIds);
                    // Spaces are stripped before splitting on commas. Example: "101, 102,abc"
                    // yields products 101 and 102, and "abc" fails Int64.TryParse and is skipped.
                    // A missing value gives an empty array, so the offer is still added, with no
                    // products.
                    var multiNightProductIdArray = multiNightProductIds?.Replace(" ", null)?.Split(',') ?? Array.Empty<string>();
                    foreach (var multiNightProductId in multiNightProductIdArray)
                    {
                        if (Int64.TryParse(multiNightProductId, out var productId))
                        {
                            // Each product gets a discounted price equal to the offer's
                            // DiscountAmount and a fixed night count of 2.
                            offer.OfferProducts.Add(new OfferProduct()
                            {
                                ProductId = productId,
                                DiscountedPrice = .5M,
                                NumberOfNights = 2
                            });
                        }
                    }
                    getCustomerOffersResponse.NewOffers.Add(offer);
                }
            }
        }

        /// <summary>
        /// Adds a movie amount-off session offer when IncludeMovieInCartOffer parses as true;
        /// unlike the other in-cart offers it sets no ExpirationDate.
        /// </summary>
        private async Task AddMovieInCartOffer(GetCustomerOffersResponse getCustomerOffersResponse)
        {
            var includeOfferString = await GetTestDataValue(Constants.TestData.AfterSwipeCustomerOffers.IncludeMovieInCartOffer);
            if (Boolean.TryParse(includeOfferString, out var includeMovieInCartOffer))
            {
                if (includeMovieInCartOffer)
                {
                    getCustomerOffersResponse.NewOffers.Add(new CustomerOffer()
                    {
                        OfferId = 2,
                        DiscountType = "AmountOff",
                        DiscountAmount = 1.00M,
                        ProductType = "Movies",
                        OfferScopeType = "Session",
                        ExcludeIfWithinBraritoReleaseDate = TimeSpan.FromDays(35), // 5 weeks
                       
                        CustomerSegmentType = "BasketStretch",
                        CampaignId = 123,
                        OfferDiscountCode = "MovieDollarOff",
                    });
                }
            }
        }

        /// <summary>
        /// Adds an amount-off offer when its flag parses as true. Its ProductType is Movies, as in
        /// the movie offer, and ActionCode Purchase is what sets it apart.
        /// </summary>
        private async Task AddPurchaseInCartOffer(GetCustomerOffersResponse getCustomerOffersResponse)
        {
            var includeOfferString = await GetTestDataValue(Constants.TestData.AfterSwipeCustomerOffers.IncludeAmountOffPurchaseInCartOffer);
            if (Boolean.TryParse(includeOfferString, out var includeAmountOffPurchaseInCartOffer))
            {
                if (includeAmountOffPurchaseInCartOffer)
                {
                    getCustomerOffersResponse.NewOffers.Add(new CustomerOffer()
                    {
                        OfferId = 9,
                        DiscountType = "AmountOff",
                        DiscountAmount = 1.00M,
                        ProductType = "Movies",
                        OfferScopeType = "Session",
                        ExcludeIfWithinBraritoReleaseDate = TimeSpan.FromDays(35), // 5 weeks                       
                        CustomerSegmentType = "BasketStretch",
                        CampaignId = 1234,
                        OfferDiscountCode = "PrmDollarOff",
                        ActionCode = "Purchase"
                    });
                }
            }
        }

        /// <summary>
        /// Adds a free-games offer that carries a PromotionCode and leaves OfferId and
        /// OfferDiscountCode unset.
        /// </summary>
        private async Task AddFreeGameInCartOffer(GetCustomerOffersResponse getCustomerOffersResponse)
        {
            var includeOfferString = await GetTestDataValue(Constants.TestData.AfterSwipeCustomerOffers.IncludeFreeGameInCartOffer);
            if (Boolean.TryParse(includeOfferString, out var includeFreeGameInCartOffer))
            {
                if (includeFreeGameInCartOffer)
                {
                    getCustomerOffersResponse.NewOffers.Add(new CustomerOffer()
                    {
                        DiscountType = "Free",
                        ProductType = "Games",
                        OfferScopeType = "Session",
                        ExcludeIfWithinBraritoReleaseDate = TimeSpan.FromDays(35), // 5 weeks
                        ExpirationDate = new DateTime(2019, 7, 25),
                        PromotionCode = "DVDONME",
                        CustomerSegmentType = "BasketStretch",
                        CampaignId = 123
                    });
                }
            }
        }

        /// <summary>
        /// Falls back to NoOffer when the string is null or is neither a name nor a number that
        /// Enum.TryParse accepts. Name matching is case-sensitive with this overload.
        /// </summary>
        private static Constants.TestData.AfterSwipeCustomerOffers.Offers ToOffer(string offer)
        {
            var returnOffer = Constants.TestData.AfterSwipeCustomerOffers.Offers.NoOffer;

            if (Enum.TryParse<Constants.TestData.AfterSwipeCustomerOffers.Offers> (offer, out var parsedOffer))
            {
                returnOffer = parsedOffer;
            }

            return returnOffer;
        }

        /// <summary>
        /// Decides whether a returned disc is the last outstanding disc of its group, and only then
        /// hands back the promotion. The API result lists every disc with an IsReturned flag and is
        /// cached under each disc's barcode, so returns of the other discs are answered from cache.
        /// Example with discs A and B: returning A misses the cache, calls the API, sees B
        /// outstanding, marks A returned and stores the result under A and B. Returning B then hits
        /// the cache, finds no other outstanding disc and gets the promotion with IsLastDisc true.
        /// </summary>
        public async Task<ReturnPromoCheckResponse> ReturnPromoCheck(string barcode)
        {
            // These defaults describe the not-last-disc outcome; only the else branch below
            // changes them.
            var result = new ReturnPromoCheckResponse
            {
                StatusCode = HttpStatusCode.OK,
                IsLastDisc = false
            };

            // A cached null counts as a miss.
            var foundInCache = _cache.TryGetValue(ToRpcKey(barcode), out ReturnPromoCheckApiResponse cachedResponse);

            if (!foundInCache || cachedResponse == null)
            {
                cachedResponse = await CallReturnPromoCheck(barcode);
                // A null result becomes InternalServerError. Any non-OK status is passed through
                // with no promotion, and nothing is cached.
                if (cachedResponse == null || cachedResponse.StatusCode != HttpStatusCode.OK)
                {
                    result.StatusCode = cachedResponse?.StatusCode ?? HttpStatusCode.InternalServerError;
                    result.Promotion = null;
                    return result;
                }
            }
            else
            {
                _logger.LogDebugWithSource($"Promo check response for barcode {barcode} retrieved from cache", nameof(ReturnPromoCheck));
            }            
            
            // The current barcode is excluded, so the disc being returned now never counts as
            // outstanding, even before it is marked.
            var discsStilToReturn = cachedResponse.Discs.Any(d => !d.IsReturned && d.Barcode != barcode);
            
            if (discsStilToReturn)
            {
                _logger.LogDebugWithSource("Not all discs are returned, returning null promotion.", nameof(ReturnPromoCheck));
                
                // Marking has to happen before the writes below so that every key stores the
                // updated flags.
                foreach (var discReturnStatus in cachedResponse.Discs)
                {
                    if (discReturnStatus.Barcode == barcode)
                    {
                        discReturnStatus.IsReturned = true;
                    }
                }
                
                // Writes under every disc's barcode, including discs already returned, and each
                // write restarts the 30-minute expiry for that key. A disc returned after its
                // entry expired triggers a fresh API call.
                foreach (var discReturnStatus in cachedResponse.Discs)
                {
                    _cache.Set(ToRpcKey(discReturnStatus.Barcode), cachedResponse, _promoCheckCacheMinutes);
                }

                result.Promotion = null;
            }
            else
            {
                // The last-disc branch neither marks nor rewrites the cache, so the entries remain
                // until they expire.
                result.Promotion = cachedResponse.Promotion;
                result.IsLastDisc = true;
            }
            
            return result;
        }

        /// <summary>
        /// Example: barcode 123 gives the key "[RPC] 123", with a space after the prefix.
        /// </summary>
        private string ToRpcKey(string key)
        {
            return $"{_promoCheckCachePrefix} {key}";
        }

        /// <summary>
        /// On a failure status it always returns a non-null result carrying that status. The error
        /// text comes from the body's Error, or, when there is no body, from the wrapper's first
        /// error message, so ReturnPromoCheck can report the status. On success it returns the body
        /// as it is, possibly null, and ReturnPromoCheck then relies on the body's own StatusCode
        /// being OK.
        /// </summary>
        private async Task<ReturnPromoCheckApiResponse> CallReturnPromoCheck(string barcode)
        {
            var response = await _transactionClient.ReturnPromoCheck(barcode);

            var apiResponse = response.Response;
            
            if (!response.IsSuccessStatusCode)
            {
                var methodName = nameof(CallReturnPromoCheck);

                var message = $"ReturnPromoCheck was unsuccessful. Status Code: {response.StatusCode}";
                if (apiResponse != null)
                {
                    // The wrapper's status is copied onto the body because ReturnPromoCheck reads
                    // StatusCode from the body only.
                    apiResponse.StatusCode = response.StatusCode;
                    message += $" Message: {apiResponse.Error}";
                }
                else
                {
                    apiResponse = new ReturnPromoCheckApiResponse
                    {
                        StatusCode = response.StatusCode
                    };
                    if ((response.Errors?.Count ?? 0) > 0)
                    {
                        apiResponse.Error = response.Errors.First().Message;
                    }
                }
                _logger.LogErrorWithSource(message, methodName);
                LogResponseErrors(response);
            }

            return apiResponse;
        }

        /// <summary>
        /// Every read uses the TransactionService category. The result is null when the test-data
        /// service returns no response.
        /// </summary>
        private async Task<string> GetTestDataValue(string propertyName)
        {
            var testDataResponse = await _testDataService?.ReadTestDataValueAsync(Constants.TestData.CategoryName, propertyName);
            return testDataResponse?.PropertyValue;
        }

        /// <summary>
        /// Returns true only when test data is enabled in configuration, the LiveCall value was
        /// read successfully and it converts to false through GetPropertyValue&lt;bool?&gt;.
        /// Example: LiveCall "false" gives true, so test data is used. A value of "true", a value
        /// that yields null, a failed read or disabled test data all give false, and the live call
        /// is made.
        /// </summary>
        private async Task<bool> GetUseTestData(string liveCallPropertyName)
        {
            var useTestData = false;
            if (_kioskConfiguration?.TestData?.TestDataEnabled == true)
            {
                var testDataResponse = await _testDataService?.ReadTestDataValueAsync(Constants.TestData.CategoryName, liveCallPropertyName);
                if (testDataResponse?.Success == true)
                {
                    var liveCall = testDataResponse.GetPropertyValue<bool?>();
                    if (liveCall == false)
                    {
                        useTestData = true;
                    }
                }
            }
            return useTestData;
        }

        #region Constants
        /// <summary>
        /// Nested as a private class, so these keys and codes can be used only inside
        /// TransactionService.
        /// </summary>
        private class Constants
        {
            /// <summary>
            /// Codes take the form "(Annn)". CheckForAuthOfflineError writes the
            /// AuthorizeProcessingError value as a literal rather than through this constant.
            /// </summary>
            public class AuthorizeErrorCodes
            {
                // Checkout Api codes indicate an error with the transaction
                public const string CheckoutApiError                         = "(A030)"; //KCS error code for CheckoutErrorResponse
                public const string MissingOrExtraSubscriptionLineItem       = "(A031)"; //KCS error code for MissingOrExtraSubscriptionLineItem
                public const string CardCPDifferentFromSubCP                 = "(A032)"; //KCS error code for CardCPDifferentFromSubCP
                public const string SubscriptionNotProcessedDueToAuthFailure = "(A033)"; //KCS error code for SubscriptionNotProcessedDueToAuthFailure
                public const string InvalidCPServiceResponse                 = "(A035)"; //KCS error code for InvalidCPServiceResponse
                public const string CPServiceApiError                        = "(A036)"; //KCS error code for CPServiceApiError
                public const string InventoryServiceApiError                 = "(A037)"; //KCS error code for InventoryServiceApiError
                public const string CustomerBlockListed                      = "(A038)"; //KCS error code for CustomerBlockListed

                // Codes typically returned to the user
                public const string AuthorizeProcessingError                 = "(A100)"; //KCS error code for AuthorizeProcessingError
                public const string MerchantServiceConnectionError           = "(A101)"; //KCS error code for MerchantServiceConnectionError
                public const string KioskDatConnectionError                  = "(A102)"; //KCS error code for KioskDatConnectionError
                public const string CPServiceConnectionError                 = "(A203)"; //KCS error code for CPServiceConnectionError
                public const string PromoServiceConnectionError              = "(A104)"; //KCS error code for PromoServiceConnectionError
                public const string CheckoutApiConnectionError               = "(A105)"; //KCS error code for CheckoutApiConnectionError
                public const string InventoryServiceConnectionError          = "(A106)"; //KCS error code for InventoryServiceConnectionError
                public const string InvalidCheckoutApiResponse               = "(A034)"; //KCS error code for InvalidCheckoutApiResponse
            }
            public class TestData
            {
                /// <summary>
                /// Category passed with every test-data read; all the keys below are looked up
                /// within it.
                /// </summary>
                public const string CategoryName = "TransactionService";

                /// <summary>
                /// Keys read by GetTestDataAuthorizeResponse and FillTestDataAuthorizeResponse; the
                /// latter also serves the gift-card, pickup and reservation test paths.
                /// </summary>
                public class Authorize
                {
                    public const string LiveCall = "Authorize.LiveCall";
                    public const string SimulateCommunicationFailure = "Authorize.SimulateCommunicationFailure";
                    public const string SimulateServerBusy = "Authorize.SimulateServerBusy";
                    public const string ErrorCode = "Authorize.ErrorCode";
                    public const string AccountNumber = "Authorize.AccountNumber";
                    public const string HasCustomerProfile = "Authorize.HasCustomerProfile";
                    public const string CustomerProfileNumber = "Authorize.CustomerProfileNumber";
                    public const string CustomerProfileFirstName = "Authorize.CustomerProfileFirstName";
                    public const string CustomerProfileLastName = "Authorize.CustomerProfileLastName";
                    public const string Email = "Authorize.Email";
                    public const string ReferenceNumber = "Authorize.ReferenceNumber";
                    public const string ConfirmationStatus = "Authorize.ConfirmationStatus";
                }

                /// <summary>
                /// Keys for GiftCardAuthorize's switch, failure simulation, error code and
                /// gift-card summary values.
                /// </summary>
                public class GCAuth
                {
                    public const string LiveCall = "GCAuth.LiveCall";
                    public const string SimulateCommunicationFailure = "GCAuth.SimulateCommunicationFailure";
                    public const string SimulateServerBusy = "GCAuth.SimulateServerBusy";
                    public const string ErrorCode = "GCAuth.ErrorCode";
                    public const string GCResponseType = "GCAuth.GCResponseType"; 
                    public const string Exists = "GCAuth.Exists";
                    public const string GCStatusType = "GCAuth.GCStatusType"; 
                    public const string Balance = "GCAuth.Balance"; 
                    public const string MaxDiscs = "GCAuth.MaxDiscs"; 

                }

                /// <summary>
                /// Keys for the test path of GetCustomerOffers. The Include flags take effect only
                /// when SelectedOffer is InCartOffers.
                /// </summary>
                public class AfterSwipeCustomerOffers
                {
                    public const string LiveCall = "AfterSwipeCustomerOffers.LiveCall";
                    public const string Success = "AfterSwipeCustomerOffers.Success";
                    public const string SelectedOffer = "AfterSwipeCustomerOffers.SelectedOffer";
                    public const string IncludeMovieInCartOffer = "AfterSwipeCustomerOffers.IncludeMovieInCartOffer";
                    public const string IncludeFreeGameInCartOffer = "AfterSwipeCustomerOffers.IncludeFreeGameInCartOffer";
                    public const string IncludeAmountOffPurchaseInCartOffer = "AfterSwipeCustomerOffers.IncludeAmountOffPurchaseInCartOffer";
                    public const string IncludeMultiNightPriceInCartOffer = "AfterSwipeCustomerOffers.IncludeMultiNightPriceInCartOffer";
                    public const string MultiNightPriceProductIds = "AfterSwipeCustomerOffers.MultiNightPriceProductIds";

                    /// <summary>
                    /// SelectedOffer is parsed into this enum by name or by number, so the explicit
                    /// values are part of the test-data format. Renumbering them changes which
                    /// offer a numeric setting selects.
                    /// </summary>
                    public enum Offers
                    {
                        NoOffer = 0,
                        InCartOffers = 1,
                        FracFreeMovieFirstVisit = 2,
                        FracFreeMovieSecondVisit = 3,
                        FracDiscountedDiscFirstVisit = 4,
                        FracDiscountedDiscSecondVisit = 5,
                        FreeItemPerksEquivalent = 6,
                        AmountOffPerksEquivalent = 7,
                        ExtraPointsPerksEquivalent = 8,
                        PerksMessage = 9
                    }
                }
            }
        }
        /// <summary>
        /// Codes that FillTestDataAuthorizeResponse treats as subscription errors; they equal
        /// CheckoutApiError, MissingOrExtraSubscriptionLineItem,
        /// SubscriptionNotProcessedDueToAuthFailure and InvalidCheckoutApiResponse. An error with
        /// one of these codes still lets the kiosk part succeed but fails the subscription part.
        /// </summary>
        private static readonly List<string> _subscriptionErrorCodes = new List<string> {"(A030)","(A031)","(A033)", "(A034)" };
        #endregion
    }
    
}
