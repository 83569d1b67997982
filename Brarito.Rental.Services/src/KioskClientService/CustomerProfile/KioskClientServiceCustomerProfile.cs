/*
 * Sends customer profile logins from the kiosk to the remote customer profile endpoint and turns
 * the reply into a LoginResult carrying a filled personalization session. The three LoginWith
 * methods funnel into a private Login that checks the Early ID setting, builds the request,
 * encrypts the password and PIN, and runs the call on a background task. A continuation then runs
 * ProcessLoginResult on the view service's UI scheduler. The public Login overload instead posts a
 * caller-built request on the thread pool and reports through a RemoteServiceResult. Both paths
 * share LoginAsync, which counts in-flight calls in m_working and logs the masked reply and the
 * elapsed time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security;
using System.Threading;
using System.Threading.Tasks;
using Brarito.Core;
using Brarito.KioskEngine.ComponentModel;
using Brarito.KioskEngine.ComponentModel.KioskServices;
using Brarito.KioskEngine.Environment;
using Brarito.Rental.Model;
using Brarito.Rental.Model.KioskClientService;
using Brarito.Rental.Model.KioskClientService.CustomerProfile;
using Brarito.Rental.Model.KioskClientService.Subscriptions;
using Brarito.Rental.Model.Personalization;
using Brarito.Rental.Services.Personalization;
using Brarito.Rental.UI.Properties;

namespace Brarito.Rental.Services.KioskClientService.CustomerProfile
{
    public class KioskClientServiceCustomerProfile : BaseKioskClientService, IKioskClientServiceCustomerProfile
    {
        private const string _apiPath = "api/customerprofile";

        /// <summary>
        /// Number of LoginAsync calls currently running. It is changed only through Interlocked, so
        /// thread pool work items and tasks can update it at the same time.
        /// </summary>
        private int m_working;

        /// <summary>
        /// Email and password login; the phone, PIN and profile number arguments are passed to the
        /// private Login as null.
        /// </summary>
        public void LoginWithEmail(string emailAddress, SecureString password, Action<ILoginResult> loginResultCallback)
        {
            Login(emailAddress, password, null, null, null, loginResultCallback);
        }

        /// <summary>
        /// Phone and PIN login; the email, password and profile number arguments stay null in the
        /// request.
        /// </summary>
        public void LoginWithPhoneNumber(string phoneNumber, SecureString pin, Action<ILoginResult> loginResultCallback)
        {
            Login(null, null, phoneNumber, pin, null, loginResultCallback);
        }

        /// <summary>
        /// Profile number login with no secret at all; password and PIN stay null, so the
        /// encryption step below leaves them untouched.
        /// </summary>
        public void LoginWithCustomerProfileNumber(string customerProfileNumber, Action<ILoginResult> loginResultCallback)
        {
            Login(null, null, null, null, customerProfileNumber, loginResultCallback);
        }

        /// <summary>
        /// Sends the caller's request as given, with no Early ID check and no password or PIN
        /// encryption done here. A thread pool thread blocks on LoginAsync, and completeCallback is
        /// then invoked on that same pool thread rather than on the UI scheduler.
        /// </summary>
        public void Login(ICustomerProfileLoginRequest customerProfileLoginRequest, RemoteServiceCallback completeCallback)
        {
            ThreadPool.QueueUserWorkItem(o =>
            {
                var result = new RemoteServiceResult();
                var response = LoginAsync(customerProfileLoginRequest).Result;
                // The raw response is stored under AuthorizeResult even when it is null. Success
                // is false for a null response or for one whose Success flag is false.
                result.Properties["AuthorizeResult"] = response;
                result.Success = response != null && response.Success;
                completeCallback(result);
            });
        }

        /// <summary>
        /// Shared path for the three LoginWith methods; each of them fills one credential group and
        /// passes the rest as null.
        /// </summary>
        private void Login(string emailAddress, SecureString password, string phoneNumber, SecureString pin, string customerProfileNumber, Action<ILoginResult> loginResultCallback)
        {
            // When the configuration instance is missing or EarlyIdEnabled is false, the callback
            // receives a failed result synchronously on the caller's thread and no request is
            // sent.
            if (!(Brarito.Rental.Services.Configuration.Configuration.Instance?.EarlyIdEnabled ?? false))
            {
                LogHelper.Instance.Log("PersonalizationService login rejected.  Early ID is not enabled.");
                var rejectedResult = new LoginResult { Success = false };
                loginResultCallback?.Invoke(rejectedResult);
                return;
            }

            // A missing store manager gives a kiosk id of 0.
            var kioskId = (int)(ServiceLocator.Instance.GetService<IStoreManager>()?.KioskId ?? 0L);
            // Keeps the first two characters of the culture name, for example "en-US" becomes
            // "en". A null culture leaves LanguageCode null.
            var languageCode = OrchestrationService.GetCulture()?.Substring(0, 2);
            // Fixed to true, so on this path the encryption block below always runs.
            var isEncrypted = true;
            // Assigned inside the background lambda and read by the continuation. The continuation
            // starts only after that task completes, so it sees the value the lambda stored.
            ICustomerProfileKioskLoginResponse customerProfileKioskLoginResponse = null;

            var customerProfileLoginRequest = new CustomerProfileLoginRequest
            {
                MessageId = Guid.NewGuid(),
                ActivityId = ServiceLocator.Instance.GetService<IShoppingSessionService>()?.GetCurrentSession()?.Id.ToString(),
                EmailAddress = emailAddress,
                Password = password != null ? SecureStringExtensions.SecureStringToString(password) : null,
                PhoneNumber = phoneNumber,
                Pin = pin != null ? SecureStringExtensions.SecureStringToString(pin) : null,
                KioskId = kioskId,
                IsEncrypted = isEncrypted,
                LanguageCode = languageCode,
                CustomerProfileNumber = customerProfileNumber
            };

            // Password and PIN are replaced by their encrypted Base64 forms before the request is
            // logged or sent; null values stay null.
            if (customerProfileLoginRequest.IsEncrypted)
            {
                customerProfileLoginRequest.Password = customerProfileLoginRequest.Password != null
                    ? Brarito.Core.StringExtensions.EncryptToBase64(customerProfileLoginRequest.Password)
                    : null;
                customerProfileLoginRequest.Pin = customerProfileLoginRequest.Pin != null
                    ? Brarito.Core.StringExtensions.EncryptToBase64(customerProfileLoginRequest.Pin)
                    : null;
            }

            // The HTTP call runs off the caller's thread. With TaskContinuationOptions.None,
            // ProcessLoginResult runs whether the task finished normally or faulted, and it runs
            // on the view service's UI task scheduler.
            Task.Run(() =>
            {
                // IsLoginLiveCall is used here only to label the log line.
                var callType = IsLoginLiveCall ? "Live ProxyService" : "Test data";
                LogHelper.Instance.Log("Performing " + callType + " Login Call");
                // Logs the masked copy produced by Scrub, so even the encrypted password and PIN
                // are masked in the log.
                LogHelper.Instance.Log(string.Format("Login Request: {0}", customerProfileLoginRequest?.Scrub()));
                // LoginAsync catches exceptions from the web call, so this normally yields a
                // response object or null rather than faulting the task.
                customerProfileKioskLoginResponse = LoginAsync(customerProfileLoginRequest).Result;
            }).ContinueWith(
                task => ProcessLoginResult(customerProfileLoginRequest, customerProfileKioskLoginResponse, loginResultCallback),
                CancellationToken.None,
                TaskContinuationOptions.None,
                ServiceLocator.Instance.GetService<IViewService>()?.UITaskScheduler);
        }

        /// <summary>
        /// Defaults to true. Test data can override it through the Login.LiveCall property of
        /// ProxyServiceCustomerProfile, but only when the read succeeds and the value parses as a
        /// bool. For example "false" turns it off, while "no" is ignored and the result stays true.
        /// </summary>
        private bool IsLoginLiveCall
        {
            get
            {
                var isLiveCall = true;
                var testData = ServiceLocator.Instance.GetService<IKioskClientService>()?.TestData;
                if (testData != null)
                {
                    var readResult = testData.ReadPropertyValue("ProxyServiceCustomerProfile", "Login.LiveCall");
                    if (readResult != null && readResult.Success && bool.TryParse(readResult.PropertyValue, out var value))
                        isLiveCall = value;
                }
                return isLiveCall;
            }
        }

        /// <summary>
        /// Starts from an empty response, so an exception in the call still returns a non-null
        /// object. If CallLogineAsync returns null because there was no web result, that null
        /// replaces the empty response and is returned.
        /// </summary>
        private async Task<ICustomerProfileKioskLoginResponse> LoginAsync(ICustomerProfileLoginRequest customerProfileLoginRequest)
        {
            var customerProfileKioskloginResponse = new CustomerProfileKioskLoginResponse();
            using (var executionTimer = new ExecutionTimer())
            {
                try
                {
                    // The increment happens before the call and the decrement sits in the inner
                    // finally, so m_working stays balanced even if the logging throws.
                    Interlocked.Increment(ref m_working);
                    customerProfileKioskloginResponse = await CallLogineAsync(customerProfileLoginRequest);
                }
                catch (Exception ex)
                {
                    LogHelper.Instance.Log("An unhandled exception was raised in KioskClientServiceCustomerProfile.LoginAsync.", ex);
                }
                finally
                {
                    try
                    {
                        // Logged in finally, so the reply (or the empty default after an
                        // exception) and the elapsed time are recorded on every path.
                        LogHelper.Instance.Log(string.Format("Login Result: {0}", customerProfileKioskloginResponse?.Scrub()));
                        LogHelper.Instance.Log(string.Format("Login completed in {0} ms", executionTimer.Elapsed));
                    }
                    finally
                    {
                        Interlocked.Decrement(ref m_working);
                    }
                }
            }
            return customerProfileKioskloginResponse;
        }

        /// <summary>
        /// POSTs the request to the login path under KioskClientServiceBaseUrl with a timeout
        /// argument of 100000.
        /// </summary>
        private async Task<CustomerProfileKioskLoginResponse> CallLogineAsync(ICustomerProfileLoginRequest loginRequest)
        {
            var webResult = await ExecuteAsyncWebRequest<CustomerProfileKioskLoginResponse>(
                new Uri(KioskClientServiceBaseUrl + "/api/customerprofile/login"),
                loginRequest,
                "POST",
                100000);
            // LogResponse receives the raw web result, which may be null. A null web result makes
            // this method return null.
            LogResponse("KioskClientServiceCustomerProfile.Login", webResult);
            return webResult?.Response;
        }

        /// <summary>
        /// Runs on the UI scheduler. On success it fills the personalization session and flags the
        /// shopping cart. On failure it maps the first error code to a KioskLoginResponseErrors
        /// value and a localized message. It then scans every error for RQC0006 and checks the
        /// loyalty sign-in state before invoking the callback once.
        /// </summary>
        private void ProcessLoginResult(ICustomerProfileLoginRequest customerProfileLoginRequest, ICustomerProfileKioskLoginResponse customerProfileKioskLoginResponse, Action<ILoginResult> loginResultCallback)
        {
            var loginResult = new LoginResult
            {
                Success = customerProfileKioskLoginResponse?.Success ?? false,
                KioskLoginResponseError = KioskLoginResponseErrors.None
            };
            // Any request without an email counts as Phone, profile number logins included. This
            // choice only selects the wording of the KLI0002 and KLI0003 messages.
            var loginType = string.IsNullOrEmpty(customerProfileLoginRequest?.EmailAddress) ? LoginType.Phone : LoginType.Email;
            // Called before any Resources message is read below.
            OrchestrationService.SetCurrentUICulture();

            if (customerProfileKioskLoginResponse != null && customerProfileKioskLoginResponse.Success)
            {
                PopulatePersonalizationSession(customerProfileKioskLoginResponse, loginResult);
                // Marks the current cart with EarlyIdIndicator set to "true". It does nothing if
                // there is no session service, session or cart.
                ServiceLocator.Instance.GetService<IShoppingSessionService>()?.GetCurrentSession()?.ShoppingCart?.SetPropertyBagEntry("EarlyIdIndicator", "true");
            }
            else
            {
                // Only the first error decides the message. A null or empty Errors list gives a
                // null code.
                var errorCode = customerProfileKioskLoginResponse?.Errors?.Count > 0
                    ? customerProfileKioskLoginResponse.Errors[0]?.Code
                    : null;
                // Finds the enum field whose response code attribute matches the code. No match
                // leaves the error as None, which is not listed below and so lands in the default
                // branch.
                var errorField = ResponseCodeAttribute.GetFieldsForResponseCode(typeof(KioskLoginResponseErrors?), errorCode);
                var loginResponseError = errorField != null ? (KioskLoginResponseErrors)errorField : KioskLoginResponseErrors.None;
                loginResult.KioskLoginResponseError = loginResponseError;

                switch (loginResponseError)
                {
                    // These three codes set no message here; RQC0006 is also checked again in the
                    // scan of all errors below.
                    case KioskLoginResponseErrors.KLI0005:
                    case KioskLoginResponseErrors.RQP0005:
                    case KioskLoginResponseErrors.RQC0006:
                        break;
                    case KioskLoginResponseErrors.KLI0001:
                        loginResult.ErrorMessage = Resources.personalization_service_error_KLI0001;
                        break;
                    case KioskLoginResponseErrors.KLI0002:
                        loginResult.ErrorMessage = loginType == LoginType.Email
                            ? Resources.personalization_service_error_KLI0002_email
                            : Resources.personalization_service_error_KLI0002_phone;
                        break;
                    case KioskLoginResponseErrors.KLI0003:
                        loginResult.ErrorMessage = loginType == LoginType.Email
                            ? Resources.personalization_service_error_KLI0003_email
                            : Resources.personalization_service_error_KLI0003_phone;
                        break;
                    case KioskLoginResponseErrors.KLI0004:
                        loginResult.ErrorMessage = Resources.personalization_service_error_KLI0004;
                        break;
                    // Unrecognized codes, including None from a missing or unmatched code, are
                    // logged and given the general KLI0004 message.
                    default:
                        LogHelper.Instance.Log("KioskClientServiceCustomerProfile.ProcessLoginResult - Warning: No specific error handler for error code: " + errorCode + " ");
                        loginResult.ErrorMessage = Resources.personalization_service_error_KLI0004;
                        break;
                }
            }

            // Runs after both success and failure. RQC0006 anywhere in the list sets
            // SubscriptionServiceIsDown, but only when a session exists. PersonalizationSession is
            // assigned only in PopulatePersonalizationSession, which runs on success.
            if (customerProfileKioskLoginResponse?.Errors != null)
            {
                foreach (var error in customerProfileKioskLoginResponse.Errors)
                {
                    var errorField = ResponseCodeAttribute.GetFieldsForResponseCode(typeof(KioskLoginResponseErrors?), error?.Code);
                    if (errorField != null
                        && (KioskLoginResponseErrors)errorField == KioskLoginResponseErrors.RQC0006
                        && loginResult.PersonalizationSession?.SubscriptionData != null)
                    {
                        loginResult.PersonalizationSession.SubscriptionData.SubscriptionServiceIsDown = true;
                    }
                }
            }

            // A loyalty sign-in error overrides any message set above with the KLI0005 text. It
            // can be true only after a successful login, because LoyaltySession is created only in
            // PopulatePersonalizationSession.
            if (loginResult.PersonalizationSession?.LoyaltySession?.SignInError == true)
                loginResult.ErrorMessage = Resources.personalization_service_error_KLI0005;

            loginResultCallback?.Invoke(loginResult);
        }

        /// <summary>
        /// Copies the response payload into a new PersonalizationSession on loginResult. Each
        /// section (customer, recommendations, promo codes, accepted offers, loyalty and
        /// subscriptions) is read only when present. IsLoggedIn is set, and the titles, promo code,
        /// offer and subscription collections are created even when the response is null.
        /// LoyaltySession and the plus session are created only when their data qualifies.
        /// </summary>
        private static void PopulatePersonalizationSession(ICustomerProfileKioskLoginResponse customerProfileKioskLoginResponse, LoginResult loginResult)
        {
            var response = customerProfileKioskLoginResponse.Response;
            loginResult.PersonalizationSession = new PersonalizationSession();

            if (response?.Customer != null)
            {
                loginResult.PersonalizationSession.CustomerProfileNumber = response.Customer.CPN;
                loginResult.PersonalizationSession.LoginEmailAddress = response.Customer.LoginEmail;
                loginResult.PersonalizationSession.MobilePhoneNumber = response.Customer.MobilePhoneNumber;
                loginResult.PersonalizationSession.FirstName = response.Customer.FirstName;
                // These nullable flags become true only when the server sends true; null and false
                // both give false.
                loginResult.PersonalizationSession.PromptForPerks = response.Customer.PromptForPerks == true;
                loginResult.PersonalizationSession.PromptForEarlyId = response.Customer.PromptForEarlyId == true;
                loginResult.PersonalizationSession.TextClubEnabled = response.Customer.TextClubEnabled == true;
            }

            loginResult.PersonalizationSession.IsLoggedIn = true;
            loginResult.PersonalizationSession.RecommendedTitles = new List<IRecommendedTitles>();

            // Every recommended product goes into a single RecommendedTitles entry, which also
            // carries the query id and offer code.
            if (response?.Recommendations?.Products != null)
            {
                loginResult.PersonalizationSession.RecommendedTitles = new List<IRecommendedTitles>();
                var recommendedTitles = new RecommendedTitles
                {
                    TivoQueryId = response.Recommendations.QueryId,
                    OfferCode = response.Recommendations.OfferCode
                };
                loginResult.PersonalizationSession.RecommendedTitles.Add(recommendedTitles);

                foreach (var product in response.Recommendations.Products)
                {
                    // Products whose Id does not parse as a long are skipped. An unrecognized Type
                    // falls back to ProductGroup, and matching ignores case, so "productgroup" is
                    // accepted.
                    if (long.TryParse(product.Id, out var id))
                    {
                        var idType = RecommendedTitlesIdType.ProductGroup;
                        if (Enum.TryParse(product.Type, true, out RecommendedTitlesIdType parsedIdType))
                            idType = parsedIdType;

                        recommendedTitles.Add(new RecommendedTitleId
                        {
                            Id = id,
                            IdType = idType,
                            PersonalizationTitleTags = product.Tags
                        });
                    }
                }
            }

            loginResult.PersonalizationSession.StoredPromoCodes = new StoredPromoCodeCollection();
            if (response?.PromoCodes != null)
            {
                foreach (var promoCode in response.PromoCodes)
                {
                    var storedPromoCode = new StoredPromoCode
                    {
                        PromoCode = promoCode.Code,
                        CampaignId = promoCode.CampaignId,
                        CampaignName = promoCode.CampaignName,
                        UsageDescription = promoCode.PromotionUsage,
                        RedemptionTypeDescription = promoCode.RedemptionType,
                        ExpirationDate = promoCode.ExpirationDate
                    };
                    // When the server sends no text, it is built from offer_expires_message with
                    // the date formatted as month/day/year without leading zeros.
                    storedPromoCode.ExpirationText = promoCode.ExpirationText
                        ?? string.Format(Resources.offer_expires_message, promoCode.ExpirationDate.ToString("M/d/yyyy"));
                    // Falls back to whole days from today to the expiry date. For example, an
                    // expiry three days from today gives 3, and a date already past gives a
                    // negative number.
                    storedPromoCode.DaysUntilExpiration = promoCode.DaysUntilExpiration
                        ?? (promoCode.ExpirationDate.Date - DateTime.Today).Days;
                    loginResult.PersonalizationSession.StoredPromoCodes.Add(storedPromoCode);
                }
            }

            loginResult.PersonalizationSession.AcceptedOffers = new List<IAcceptedOffer>();
            if (response?.AcceptedOffers != null)
            {
                foreach (var offer in response.AcceptedOffers)
                {
                    var acceptedOffer = new AcceptedOffer
                    {
                        Code = offer.Code,
                        StartDate = offer.StartDate,
                        EndDate = offer.EndDate,
                        Name = offer.Name,
                        Status = offer.Status,
                        Description = offer.Description,
                        Partner = offer.Partner,
                        OptedInDate = offer.OptedInDate,
                        TimeToComplete = offer.TimeToComplete,
                        CompleteDate = offer.CompleteDate,
                        ShowInBannerPriority = offer.ShowInBannerPriority,
                        LegalInformation = offer.LegalInformation,
                        ProgressTrackerCode = offer.ProgressTrackerCode,
                        CurrentValue = offer.CurrentValue,
                        MaxValue = offer.MaxValue,
                        RemainderValue = offer.RemainderValue,
                        EndValueText = offer.EndValueText
                    };
                    loginResult.PersonalizationSession.AcceptedOffers.Add(acceptedOffer);
                }
            }

            // Loyalty data is used only when the customer is enrolled. SignInError is the inverse
            // of LoyaltySystemOnline, and when it is true ProcessLoginResult later forces the
            // KLI0005 message.
            if (response?.Loyalty != null && response.Loyalty.IsEnrolled)
            {
                loginResult.PersonalizationSession.LoyaltySession = new LoyaltySession();
                loginResult.PersonalizationSession.LoyaltySession.SignInError = !response.Loyalty.LoyaltySystemOnline;
                loginResult.PersonalizationSession.LoyaltySession.PointsBalance = response.Loyalty.PointBalance;

                var loyaltyTier = LoyaltyTiers.None;
                // This parse is case-sensitive because there is no ignoreCase argument. An
                // unmatched tier gives None, while LoyaltyTierName keeps the raw text.
                if (Enum.TryParse(response.Loyalty.CurrentTier, out LoyaltyTiers parsedTier))
                    loyaltyTier = parsedTier;

                loginResult.PersonalizationSession.LoyaltySession.LoyaltyTier = loyaltyTier;
                loginResult.PersonalizationSession.LoyaltySession.LoyaltyTierName = response.Loyalty.CurrentTier;
                loginResult.PersonalizationSession.LoyaltySession.LoyaltyTierCounter = response.Loyalty.CurrentTierCounter;
                loginResult.PersonalizationSession.LoyaltySession.PointsExpiring = response.Loyalty.PointsExpiring;
                loginResult.PersonalizationSession.LoyaltySession.PointsExpirationDate = response.Loyalty.PointsExpirationDate;
            }

            loginResult.PersonalizationSession.SubscriptionData = new SubscriptionData();
            if (response?.Subscriptions?.ExistingSubscriptions != null)
            {
                foreach (var subscription in response.Subscriptions.ExistingSubscriptions)
                {
                    var status = SubscriptionPlanStatus.Unknown;
                    // The status is converted to a string and parsed ignoring case; any unmatched
                    // value becomes Unknown.
                    if (Enum.TryParse(subscription.status.ToString(), true, out SubscriptionPlanStatus parsedStatus))
                        status = parsedStatus;

                    IExistingSubscription existingSubscription = new ExistingSubscription
                    {
                        CustomerSubscriptionId = subscription.CustomerSubscriptionId,
                        SubscriptionId = subscription.SubscriptionId,
                        SubscriptionPlanId = subscription.SubscriptionPlanId,
                        CampaignId = subscription.CampaignId,
                        EndDate = subscription.EndDate,
                        SubscriptionTier = subscription.SubscriptionTier,
                        Status = status
                    };

                    if (subscription?.BenefitUsages != null)
                    {
                        // Creates the usage list only if the new ExistingSubscription does not
                        // already provide one.
                        if (existingSubscription.BenefitUsages == null)
                            existingSubscription.BenefitUsages = new BenefitUsageList();

                        foreach (var benefitUsage in subscription.BenefitUsages)
                        {
                            existingSubscription.BenefitUsages.Add(new BenefitUsage
                            {
                                BenefitId = benefitUsage.BenefitId,
                                Issued = benefitUsage.Issued,
                                Used = benefitUsage.Used
                            });
                        }
                    }

                    // Every subscription is added, whatever its status, and ended ones are
                    // filtered only in the plus lookup below.
                    loginResult.PersonalizationSession.SubscriptionData.ExistingSubscriptions.Add(existingSubscription);
                }
            }

            // The first subscription that has not ended and whose SubscriptionId equals the
            // literal plan id drives the plus session. If none matches, the plus session stays
            // unset.
            var plusSubscription = loginResult.PersonalizationSession.SubscriptionData.ExistingSubscriptions
                .FirstOrDefault(x => !x.HasSubscriptionEnded && x.SubscriptionId == "RBPLUS");
            if (plusSubscription != null)
            {
                var plusSession = new BraritoPlusSession();

                // Tier1 is the fallback when the tier string does not parse.
                var subscriptionTier = BraritoPlusSubscriptionTier.Tier1;
                if (Enum.TryParse(plusSubscription.SubscriptionTier, out BraritoPlusSubscriptionTier parsedSubscriptionTier))
                    subscriptionTier = parsedSubscriptionTier;

                // The extra-night flag is true only when this benefit id exists on the plan and
                // its Used count is 0; a missing benefit or usage list gives false.
                var extraNightBenefit = plusSubscription.BenefitUsages?.FirstOrDefault(x => x.BenefitId == "EXT_NGHT_1500");

                plusSession.BraritoPlusPlanInfo = new BraritoPlusPlanInfo
                {
                    SubscriptionStatus = plusSubscription.Status,
                    SubscriptionEndDate = plusSubscription.EndDate,
                    PlanId = plusSubscription.SubscriptionId,
                    SubscriptionTier = subscriptionTier,
                    IsEarnPointsFor1ExtraNightAvailable = extraNightBenefit != null && extraNightBenefit.Used == 0
                };
                loginResult.PersonalizationSession.BraritoPlusSession = plusSession;
            }

            // Eligible plan ids are appended only when the response lists them.
            if (response?.Subscriptions?.EligibleSubscriptionPlanIds != null)
                loginResult.PersonalizationSession.SubscriptionData.EligibleSubscriptionPlanIds.AddRange(response.Subscriptions.EligibleSubscriptionPlanIds);
        }
    }
}
