/*
 * Sends merchant-service requests for a kiosk rental session: payment pre-authorization,
 * authorization (card or gift card), reservation and pickup authorization, pickup validation, and
 * after-sale reconciliation. Every operation runs on a thread-pool worker. The authorize-style
 * calls either send a live request through KioskServicesProxy, answer locally in stand-alone mode,
 * or simulate an answer from machine settings. They fill a RemoteServiceResult and hand it to the
 * caller's callback. The reconcile-style calls build their request on the caller's thread and
 * place it on the queue service instead of sending it live. All workers share one in-flight
 * counter that CanSwitch reads, and most flags and simulated values are read fresh from the
 * machine settings store on each access.
 */
using Newtonsoft.Json;
using Brarito.BrokerServices.Proxy.ComponentModel;
using Brarito.Core;
using Brarito.KioskEngine.ComponentModel;
using Brarito.KioskEngine.ComponentModel.KioskServices;
using Brarito.KioskEngine.ComponentModel.TrackData;
using Brarito.KioskEngine.Environment;
using Brarito.KioskServices.Proxy.ComponentModel;
using Brarito.KioskServices.Proxy.ComponentModel.Loyalty;
using Brarito.KioskServices.Proxy.Request;
using Brarito.Rental.Model;
using Brarito.Rental.Model.Promotion;
using Brarito.Rental.Model.Session;
using Brarito.Rental.Model.ShoppingCart;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;

namespace Brarito.KioskServices.Proxy
{
    /// <summary>
    /// Single shared proxy: the constructor is private, and callers reach the instance through the
    /// static Instance property. Each public operation returns as soon as its work is queued, and
    /// reports back only through the callback it was given.
    /// </summary>
    public class MerchantServicesProxy : IMerchantServices
    {
        /// <summary>
        /// Number of background operations currently between their Interlocked.Increment and
        /// Interlocked.Decrement. It is updated only through Interlocked so that concurrent workers
        /// do not lose counts. The count goes up when a worker starts running, not when its work
        /// item is queued.
        /// </summary>
        private int m_working;

        /// <summary>
        /// Returns the instance held by Singleton&lt;MerchantServicesProxy&gt;, so every caller
        /// shares the same counter and the same settings-backed properties.
        /// </summary>
        public static MerchantServicesProxy Instance
        {
            get
            {
                return Singleton<MerchantServicesProxy>.Instance;
            }
        }

        /// <summary>
        /// True only when no worker is inside its counted section. With two operations running the
        /// counter is 2 and this returns false until both finally blocks have decremented it.
        /// </summary>
        public bool CanSwitch()
        {
            return m_working == 0;
        }

        /// <summary>
        /// Posts the completed sale to the queue service rather than calling the server live. The
        /// request snapshot, including cart, promotion and accepted offer, is built here on the
        /// caller's thread. Only the enqueue and the callback happen on the worker.
        /// </summary>
        public void Reconcile(string sessionId, string customerProfileNumber, RemoteServiceCallback callback)
        {
            IMacroService service = ServiceLocator.Instance.GetService<IMacroService>();
            var sessionService = ServiceLocator.Instance.GetService<IShoppingSessionService>();
            IShoppingSession session = sessionService.GetSession(sessionId);
            // An unknown session id is logged and the method returns without queuing anything, so
            // the callback is never invoked in that case.
            if (session == null)
            {
                LogHelper.Instance.Log("The specified shopping session does not exist: {0}", sessionId);
                return;
            }

            // new Guid(sessionId) throws FormatException for a non-GUID string. Because this runs
            // before the worker is queued, the exception reaches the caller.
            IRentalShoppingCart shoppingCart = ServiceLocator.Instance.GetService<IRentalShoppingCartService>().GetRentalShoppingCart(new Guid(sessionId));
            ISession currentSession = ServiceLocator.Instance.GetService<IRentalSessionService>()?.GetCurrentSession();
            CustomerOffer acceptedOffer = currentSession?.PromoOfferState?.SelectedOffer;
            // Compares with true so that a null promo state, or a null WasOfferAccepted, counts as
            // not accepted rather than throwing.
            var wasOfferAccepted = currentSession?.PromoOfferState?.WasOfferAccepted == true;
            // A stored offer is reported only when a promo state exists, the selected offer is
            // session-scoped and the customer accepted it. For example, a session-scoped offer
            // that was shown but declined leaves offer_id and applied_offer null.
            var storedOfferApplied = currentSession?.PromoOfferState != null && acceptedOffer?.OfferScopeType == OfferScopeType.Session && wasOfferAccepted;
            IPromotion promotion = shoppingCart?.Promotion;
            // The subscription flag goes both into the request and into GetCreditCardData. The
            // other calls in this class pass true there unconditionally.
            bool isSubscription = session.ShoppingCart.Type == ShoppingCartType.Subscription;
            // Anonymous request object whose member names form the message keys. Every value,
            // including both DateTime.Now reads, is captured now, so a later change to the session
            // does not alter what gets queued.
            var reconcileRequest = new
            {
                method_name = "Reconcile",
                correlation_token = Guid.NewGuid(),
                is_subscription = isSubscription,
                blocklisted = session.ShoppingCart.Blocklisted,
                email = session.ShoppingCart.Email,
                engine_version = service["EngineVersion"],
                product_version = service["ProductVersion"],
                store_number = int.Parse(session.StoreNumber),
                reference_number = session.ShoppingCart.ReferenceNumber,
                credit_card_data = ProxyMessageHelper.GetCreditCardData(session, isSubscription),
                timestamp = DateTime.Now,
                play_pass_prompt_accepted = session.ShoppingCart.PlayPassPromptAccepted,
                play_pass_points_earned = session.ShoppingCart.PlayPassPointsEarned,
                property_bag = session.ShoppingCart.PropertyBag,
                shopping_cart = ProxyMessageHelper.CreateShoppingCart(shoppingCart, promotion),
                customer_profile_number = customerProfileNumber,
                offer_id = storedOfferApplied ? acceptedOffer.StoredOfferId : null,
                extra_data = ProxyMessageHelper.CalcUtcOffset(DateTime.Now),
                applied_offer = storedOfferApplied ? BuildRedeemedOffer(acceptedOffer) : null,
                disc_offer_codes = currentSession?.PromoOfferState?.DiscOfferCodes
            };
            // Only the enqueue and the callback run on the worker. The lambda captures
            // reconcileRequest and callback by closure.
            ThreadPool.QueueUserWorkItem((_) =>
            {
                ErrorList errors = null;
                try
                {
                    // The increment sits inside the try, and the matching decrement is in the
                    // innermost finally. That pairs them even if logging or the enqueue throws.
                    Interlocked.Increment(ref m_working);
                    LogHelper.Instance.Log("Enqueue call to remote IMerchantServices.Reconcile, URL: {0}", KioskServicesProxy.Instance.Url);
                    // The queue service returns an ErrorList. If Enqueue throws instead, errors
                    // stays null and the callback below still reports Success = true.
                    errors = ServiceLocator.Instance.GetService<IQueueService>().Enqueue((byte)200, "Reconcile", reconcileRequest);
                }
                catch (Exception exception)
                {
                    LogHelper.Instance.Log("An unhandled exception was raised in MerchantServicesProxy.Reconcile.", exception);
                }
                finally
                {
                    try
                    {
                        ICallbackService service3 = ServiceLocator.Instance.GetService<ICallbackService>();
                        // No callback is queued when the caller passed none or no ICallbackService
                        // is registered. The counter is still decremented either way.
                        if ((callback != null) && (service3 != null))
                        {
                            RemoteServiceResult args = new RemoteServiceResult
                            {
                                Success = true
                            };
                            // Success starts true and becomes false only when the returned list
                            // holds an entry that ContainsError treats as an error. Entries that
                            // are not errors are still copied into the result.
                            if (errors != null)
                            {
                                args.Errors.AddRange(errors);
                                args.Success = !args.Errors.ContainsError();
                            }
                            service3.EnqueueCallback(new RemoteServiceCallbackEntry
                            {
                                Callback = callback,
                                Result = args,
                                Message = "Invoking callback from MerchantServicesProxy.Reconcile."
                            });
                        }
                    }
                    finally
                    {
                        // Runs even if building or queuing the callback throws, so CanSwitch
                        // cannot be left stuck at false by this worker.
                        Interlocked.Decrement(ref m_working);
                    }
                }
            });
        }

        /// <summary>
        /// Wraps the accepted offer's three identifiers in the small object sent as applied_offer.
        /// It is called only when storedOfferApplied is true, so acceptedOffer is non-null here.
        /// </summary>
        private object BuildRedeemedOffer(CustomerOffer acceptedOffer)
        {
            return new
            {
                critrr_id = acceptedOffer.OfferId,
                stored_id = acceptedOffer.StoredOfferId,
                campaign_id = acceptedOffer.CampaignId
            };
        }

        /// <summary>
        /// Asks the server whether a pre-authorization prompt and auth rule apply before payment.
        /// The answer travels as an IPreauthorizeResult stored under the "PreauthorizeResult" key
        /// of the RemoteServiceResult handed to completeCallback.
        /// </summary>
        public void PreAuth(Guid sessionId, string customerProfileNumber, RemoteServiceCallback completeCallback)
        {
            ThreadPool.QueueUserWorkItem(delegate (object o)
            {
                // The timer spans the whole worker body. Its elapsed time is copied into
                // result.ExecutionTime in the finally block, so it includes the simulated and
                // stand-alone delays.
                using (ExecutionTimer timer = new ExecutionTimer())
                {
                    RemoteServiceResult result = new RemoteServiceResult();
                    IPreauthorizeResult preauthResult = new Brarito.KioskEngine.Environment.KioskServices.PreauthorizeResult()
                    {
                        SessionId = sessionId
                    };
                    // The result object is stored before it is filled. Later assignments to
                    // preauthResult are visible to the callback through this same reference.
                    result.Properties["PreauthorizeResult"] = preauthResult;
                    // Starts optimistic: a missing session leaves IsOnline true, and only the
                    // live, stand-alone, simulated and exception paths change it.
                    preauthResult.IsOnline = true;
                    // This lookup runs before the try block, so an exception from GetSession is
                    // not caught here. In that case the counter is never incremented and the
                    // callback is never invoked.
                    IShoppingSession shoppingSession = ServiceLocator.Instance.GetService<IShoppingSessionService>().GetSession(sessionId.ToString());
                    try
                    {
                        Interlocked.Increment(ref this.m_working);
                        // With no session, none of the auth fields are set. The callback still
                        // runs from the finally block with whatever defaults the result objects
                        // carry.
                        if (shoppingSession != null)
                        {
                            // Three modes apply. With LiveCall off, the response is simulated.
                            // With LiveCall on but the store stand-alone, a fixed local answer is
                            // used. Only otherwise is the real server contacted.
                            if (this.LiveCall)
                            {
                                if (!ServiceLocator.Instance.GetService<IStoreServices>().IsStandAlone)
                                {
                                    LogHelper.Instance.Log("Live call to remote IMerchantServices.PreAuth, URL: {0}", new object[] { KioskServicesProxy.Instance.Url });
                                    IMacroService service = ServiceLocator.Instance.GetService<IMacroService>();
                                    var preauthRequest = new
                                    {
                                        method_name = "PreAuth",
                                        correlation_token = Guid.NewGuid(),
                                        engine_version = service["EngineVersion"],
                                        product_version = service["ProductVersion"],
                                        store_number = int.Parse(shoppingSession.StoreNumber),
                                        credit_card_data = ProxyMessageHelper.GetCreditCardData(shoppingSession, true),
                                        timestamp = DateTime.Now,
                                        use_credits = shoppingSession.ShoppingCart.UseCredits.ToString(),
                                        shopping_cart = ProxyMessageHelper.CreateShoppingCart(sessionId),
                                        customer_profile_number = customerProfileNumber
                                    };
                                    // Sends the request and blocks this worker until a response
                                    // dictionary comes back. The presence of "ExceptionRaised" in
                                    // that dictionary is read below as the server being offline.
                                    IDictionary<string, object> preauthResponse = KioskServicesProxy.Instance.ExecuteMessage(preauthRequest);
                                    // A missing "Success" key counts as failure. A present key is
                                    // unboxed as bool, so a non-bool value throws and ends in the
                                    // catch block.
                                    result.Success = preauthResponse.ContainsKey("Success") && (bool)preauthResponse["Success"];
                                    if (preauthResponse.ContainsKey("server_name"))
                                    {
                                        preauthResult.ServerName = preauthResponse["server_name"]?.ToString();
                                    }
                                    // IsOnline depends only on whether "ExceptionRaised" is
                                    // absent, not on Success, so a declined but reachable request
                                    // still reports online.
                                    preauthResult.IsOnline = !preauthResponse.ContainsKey("ExceptionRaised");
                                    preauthResult.PromptRequired = preauthResponse.ContainsKey("PromptRequired") && (bool)preauthResponse["PromptRequired"];
                                    // A missing key, a null value or unparsable text all leave the
                                    // value 0. For example, "12" gives 12 and "abc" gives 0.
                                    // AuthAmount and AuthDays below follow the same pattern.
                                    int authRuleId = 0;
                                    if (preauthResponse.ContainsKey("AuthRuleId"))
                                    {
                                        int.TryParse(preauthResponse["AuthRuleId"]?.ToString(), out authRuleId);
                                    }
                                    preauthResult.AuthRuleId = authRuleId;
                                    decimal authAmount = 0;
                                    if (preauthResponse.ContainsKey("AuthAmount"))
                                    {
                                        decimal.TryParse(preauthResponse["AuthAmount"]?.ToString(), out authAmount);
                                    }
                                    preauthResult.AuthAmount = authAmount;
                                    int authDays = 0;
                                    if (preauthResponse.ContainsKey("AuthDays"))
                                    {
                                        int.TryParse(preauthResponse["AuthDays"]?.ToString(), out authDays);
                                    }
                                    preauthResult.AuthDays = authDays;
                                    // Defaults to skipping the auth rule: an absent "SkipAuthRule"
                                    // gives true, and only a present false gives false.
                                    preauthResult.SkipAuthRule = !preauthResponse.ContainsKey("SkipAuthRule") || (bool)preauthResponse["SkipAuthRule"];
                                }
                                else
                                {
                                    // Stand-alone mode reports success with no prompt and no rule,
                                    // marked offline. It then sleeps one second on the worker.
                                    LogHelper.Instance.Log("In stand alone mode, skipping realtime call to PreAuth.", LogEntryType.Debug);
                                    result.Success = true;
                                    preauthResult.IsOnline = false;
                                    preauthResult.PromptRequired = false;
                                    preauthResult.AuthRuleId = 0;
                                    preauthResult.AuthAmount = decimal.Zero;
                                    preauthResult.AuthDays = 0;
                                    preauthResult.SkipAuthRule = true;
                                    // A never-signaled AutoResetEvent, so WaitOne always times out
                                    // after 1000 ms. The result is a fixed one-second delay.
                                    new AutoResetEvent(false).WaitOne(1000);
                                }
                            }
                            else
                            {
                                LogHelper.Instance.Log("Simulating call to IMerchantServices.PreAuth.", new object[0]);
                                // Random.Next(1, 3) excludes its upper bound, so responseTime is 1
                                // or 2, and the simulated delay is 1000 or 2000 ms.
                                Random random = new Random();
                                int responseTime = random.Next(1, 3);
                                new AutoResetEvent(false).WaitOne(responseTime * 1000);
                                // The busy check comes before the communications check, so with
                                // both settings on only the busy failure is simulated.
                                if (this.SimulateServerBusyError)
                                {
                                    result.Success = false;
                                    RemoteServiceProviderInstruction instruction = new RemoteServiceProviderInstruction()
                                    {
                                        Type = InstructionType.WaitThenTryAgain
                                    };
                                    // Attaches a fifteen-minute wait under "wait_time" to the
                                    // WaitThenTryAgain instruction, for whoever reads
                                    // result.InnerInstructions.
                                    instruction.Parameters["wait_time"] = TimeSpan.FromMinutes(15.0);
                                    result.InnerInstructions.Add(instruction);
                                    preauthResult.IsOnline = false;
                                }
                                else if (this.SimulateCommunicationsFailure)
                                {
                                    result.Success = false;
                                    RemoteServiceProviderInstruction instruction = new RemoteServiceProviderInstruction()
                                    {
                                        Type = InstructionType.RetryNowAndResumeOnSuccess
                                    };
                                    result.InnerInstructions.Add(instruction);
                                    preauthResult.IsOnline = false;
                                }
                                else
                                {
                                    result.Success = true;
                                    preauthResult.IsOnline = false;
                                }
                                // Every simulated outcome, success or failure, ends with the same
                                // neutral auth fields: no prompt, rule 0, amount 0, days 0, skip
                                // true.
                                preauthResult.PromptRequired = false;
                                preauthResult.AuthRuleId = 0;
                                preauthResult.AuthAmount = decimal.Zero;
                                preauthResult.AuthDays = 0;
                                preauthResult.SkipAuthRule = true;
                            }
                        }
                    }
                    catch (Exception exception)
                    {
                        LogHelper.Instance.Log("An unhandled exception was raised in MerchantServicesProxy.PreAuth.", exception);
                        result.Success = false;
                        preauthResult.IsOnline = false;
                        preauthResult.PromptRequired = false;
                        preauthResult.AuthRuleId = 0;
                        preauthResult.AuthAmount = decimal.Zero;
                        preauthResult.AuthDays = 0;
                        preauthResult.SkipAuthRule = true;
                    }
                    finally
                    {
                        try
                        {
                            // IsStandAlone is read again here rather than reused from the branch
                            // above, so the reported StandAlone reflects the setting at completion
                            // time.
                            result.ExecutionTime = timer.Elapsed;
                            preauthResult.StandAlone = ServiceLocator.Instance.GetService<IStoreServices>().IsStandAlone;
                            // PreAuth calls completeCallback directly on the worker thread instead
                            // of going through ICallbackService. A null completeCallback throws
                            // here, and the counter is still decremented by the finally below.
                            completeCallback(result);
                        }
                        finally
                        {
                            Interlocked.Decrement(ref this.m_working);
                        }
                    }
                }
            });
        }

        /// <summary>
        /// Authorizes a card payment or a gift card for a session, depending on authorizeType. The
        /// outcome is published as an IAuthorizeResult under the "AuthorizeResult" key, and the
        /// callback is invoked directly on the worker thread.
        /// </summary>
        public void Authorize(Guid sessionId, AuthorizeType authorizeType, string customerProfileNumber, RemoteServiceCallback completeCallback)
        {
            ThreadPool.QueueUserWorkItem(delegate (object o)
            {
                using (ExecutionTimer timer = new ExecutionTimer())
                {
                    RemoteServiceResult result = new RemoteServiceResult();
                    IAuthorizeResult authorizeResult = new Brarito.KioskEngine.Environment.KioskServices.AuthorizeResult()
                    {
                        SessionId = sessionId,
                        AuthorizeType = authorizeType
                    };
                    result.Properties["AuthorizeResult"] = authorizeResult;
                    authorizeResult.IsOnline = true;
                    // Track data from the current rental session supplies the first and last
                    // names. It is captured before the try so the catch path can still use it.
                    ITrackData trackData = ServiceLocator.Instance.GetService<IRentalSessionService>()?.GetCurrentSession()?.TrackData;
                    IShoppingSession shoppingSession = ServiceLocator.Instance.GetService<IShoppingSessionService>().GetSession(sessionId.ToString());
                    bool isAuthorize = authorizeType == AuthorizeType.Authorize;
                    bool isGCAuthorize = authorizeType == AuthorizeType.GiftCardAuthorize;
                    // Any authorizeType other than Authorize is named "GCAuthorize" in requests
                    // and logs, and uses the gift-card response strings.
                    string methodName = isAuthorize ? "Authorize" : "GCAuthorize";
                    // The approval string for the chosen type. The live path assigns it first and
                    // overwrites it only on a mapped failure. The stand-alone and catch paths
                    // report it as is.
                    string forcedApproval = isAuthorize ? AuthorizeResponse.Approved.ToString() : GCAuthorizeResponse.Approved.ToString();
                    try
                    {
                        Interlocked.Increment(ref this.m_working);
                        // Failure string for this type: SystemError for card authorization, Failed
                        // for gift card. It is used for a missing session, simulated busy errors
                        // and unmapped server errors.
                        string errorResponse = isAuthorize ? AuthorizeResponse.SystemError.ToString() : GCAuthorizeResponse.Failed.ToString();
                        // A missing session sets only the failure response. result.Success is
                        // never assigned, and its default is then mirrored into Success and
                        // KioskTransactionSuccess in the finally block.
                        if (shoppingSession == null)
                        {
                            authorizeResult.Response = errorResponse;
                        }
                        else if ((isAuthorize && this.LiveCall) || (isGCAuthorize && this.GCLiveCall))
                        {
                            if (!ServiceLocator.Instance.GetService<IStoreServices>().IsStandAlone)
                            {
                                LogHelper.Instance.Log(string.Format("Live call to remote IMerchantServices.{0}, URL: {1}", methodName, KioskServicesProxy.Instance.Url), new object[0]);
                                IMacroService service = ServiceLocator.Instance.GetService<IMacroService>();
                                // Card authorization also sends the cart's auth rule fields and
                                // property bag, which were set earlier in the flow. The gift-card
                                // request carries only the common fields.
                                object authorizeRequest = null;
                                if (isAuthorize)
                                {
                                    authorizeRequest = new
                                    {
                                        method_name = methodName,
                                        correlation_token = Guid.NewGuid(),
                                        engine_version = service["EngineVersion"],
                                        product_version = service["ProductVersion"],
                                        store_number = int.Parse(shoppingSession.StoreNumber),
                                        credit_card_data = ProxyMessageHelper.GetCreditCardData(shoppingSession, true),
                                        timestamp = DateTime.Now,
                                        use_credits = shoppingSession.ShoppingCart.UseCredits.ToString(),
                                        auth_accept_flag = shoppingSession.ShoppingCart.AuthAcceptFlag,
                                        auth_rule_id = shoppingSession.ShoppingCart.AuthRuleId,
                                        auth_amount = shoppingSession.ShoppingCart.AuthAmount,
                                        skip_auth_rule = shoppingSession.ShoppingCart.SkipAuthRule,
                                        property_bag = shoppingSession.ShoppingCart.PropertyBag,
                                        shopping_cart = ProxyMessageHelper.CreateShoppingCart(sessionId),
                                        customer_profile_number = customerProfileNumber
                                    };
                                }
                                else if (isGCAuthorize)
                                {
                                    authorizeRequest = new
                                    {
                                        method_name = methodName,
                                        correlation_token = Guid.NewGuid(),
                                        engine_version = service["EngineVersion"],
                                        product_version = service["ProductVersion"],
                                        store_number = int.Parse(shoppingSession.StoreNumber),
                                        credit_card_data = ProxyMessageHelper.GetCreditCardData(shoppingSession, true),
                                        timestamp = DateTime.Now,
                                        use_credits = shoppingSession.ShoppingCart.UseCredits.ToString(),
                                        shopping_cart = ProxyMessageHelper.CreateShoppingCart(sessionId),
                                        customer_profile_number = customerProfileNumber
                                    };
                                }
                                IDictionary<string, object> authorizeResponse = KioskServicesProxy.Instance.ExecuteMessage(authorizeRequest);
                                // The raw response is passed to the health service so that its
                                // online status tracks live authorization traffic.
                                ServiceLocator.Instance.GetService<IHealthServices>().UpdateOnlineStatus(authorizeResponse);
                                result.Success = authorizeResponse.ContainsKey("Success") && (bool)authorizeResponse["Success"];
                                if (authorizeResponse.ContainsKey("server_name"))
                                {
                                    authorizeResult.ServerName = authorizeResponse["server_name"]?.ToString();
                                }
                                // The cart's reference number is updated only on success.
                                // Convert.ToInt64 throws for non-numeric text, which ends in the
                                // catch block and reports approval.
                                if (result.Success && authorizeResponse.ContainsKey("ReferenceNumber"))
                                {
                                    shoppingSession.ShoppingCart.SetReferenceNumber(Convert.ToInt64(authorizeResponse["ReferenceNumber"]));
                                }
                                // Response starts as approved even before errors are examined. If
                                // Success is false but "ExceptionRaised" is present, the error
                                // mapping below is skipped, and the result reads approved and
                                // offline.
                                authorizeResult.Response = forcedApproval;
                                authorizeResult.IsOnline = !authorizeResponse.ContainsKey("ExceptionRaised");
                                authorizeResult.Email = authorizeResponse.ContainsKey("Email") ? authorizeResponse["Email"]?.ToString() : string.Empty;
                                authorizeResult.ReferenceNumber = authorizeResponse.ContainsKey("ReferenceNumber") ? authorizeResponse["ReferenceNumber"]?.ToString() : null;
                                // Names come from track data first. A valid customer profile in
                                // the response then overwrites FirstName, while LastName keeps the
                                // track-data value.
                                this.PopulateFirstNameAndLastNameFromTrackData(authorizeResult, trackData);
                                Dictionary<string, object> customerProfile = authorizeResponse.ContainsKey("CustomerProfile") ? authorizeResponse["CustomerProfile"] as Dictionary<string, object> : null;
                                if (customerProfile != null)
                                {
                                    // "Valid" is unboxed directly and must be present and boolean,
                                    // or the cast throws. "IsRBI" is optional and defaults to
                                    // false.
                                    authorizeResult.HasProfile = (bool)customerProfile["Valid"];
                                    authorizeResult.FirstName = customerProfile["FirstName"]?.ToString();
                                    authorizeResult.IsRBI = customerProfile.ContainsKey("IsRBI") && (bool)customerProfile["IsRBI"];
                                }
                                // When "ConfirmationStatus" is present, it is unboxed to the enum
                                // and stored as its name. When absent, NotVisited is used.
                                authorizeResult.ConfirmationStatus = authorizeResponse.ContainsKey("ConfirmationStatus") ? ((ConfirmationStatus)authorizeResponse["ConfirmationStatus"]).ToString() : Brarito.KioskServices.Proxy.ComponentModel.ConfirmationStatus.NotVisited.ToString();
                                // Gift-card details are read only for gift-card requests and only
                                // when a "GiftCardSummary" dictionary is present. "Exists" and
                                // "Status" are unboxed directly, while the numeric fields default
                                // to 0 when absent or unparsable.
                                if (isGCAuthorize)
                                {
                                    Dictionary<string, object> giftCardSummary = authorizeResponse.ContainsKey("GiftCardSummary") ? authorizeResponse["GiftCardSummary"] as Dictionary<string, object> : null;
                                    if (giftCardSummary != null)
                                    {
                                        authorizeResult.GiftCardExists = (bool)giftCardSummary["Exists"];
                                        authorizeResult.GiftCardStatus = (GiftCardStatus)giftCardSummary["Status"];
                                        decimal balance = 0;
                                        if (giftCardSummary.ContainsKey("Balance"))
                                        {
                                            decimal.TryParse(giftCardSummary["Balance"]?.ToString(), out balance);
                                        }
                                        authorizeResult.GiftCardBalance = balance;
                                        int maxDiscs = 0;
                                        if (giftCardSummary.ContainsKey("MaxDiscs"))
                                        {
                                            int.TryParse(giftCardSummary["MaxDiscs"]?.ToString(), out maxDiscs);
                                        }
                                        authorizeResult.GiftCardMaxDiscs = maxDiscs;
                                        int maxGames = 0;
                                        if (giftCardSummary.ContainsKey("MaxGames"))
                                        {
                                            int.TryParse(giftCardSummary["MaxGames"]?.ToString(), out maxGames);
                                        }
                                        authorizeResult.GiftCardMaxGames = maxGames;
                                    }
                                }
                                authorizeResult.AccountNumber = authorizeResponse.ContainsKey("AccountNumber") ? authorizeResponse["AccountNumber"]?.ToString() : string.Empty;
                                authorizeResult.CustomerProfileNumber = authorizeResponse.ContainsKey("CustomerProfileNumber") ? authorizeResponse["CustomerProfileNumber"]?.ToString() : string.Empty;
                                // Server errors are mapped only when the call failed and the
                                // server did not raise an exception. Only the first entry of the
                                // "Errors" list is used, and a missing or empty list gives the
                                // generic failure string.
                                if (!result.Success && !authorizeResponse.ContainsKey("ExceptionRaised"))
                                {
                                    ArrayList errors = authorizeResponse.ContainsKey("Errors") ? (authorizeResponse["Errors"] as ArrayList) : null;
                                    if ((errors != null) && (errors.Count > 0))
                                    {
                                        Dictionary<string, object> error = errors[0] as Dictionary<string, object>;
                                        if (error != null)
                                        {
                                            // The first error's "Code" is looked up among the
                                            // response-code attributes of the nullable enum for
                                            // this type. A null lookup falls back to the generic
                                            // failure string.
                                            object errorResponseObject = ResponseCodeAttribute.GetFieldsForResponseCode(isAuthorize ? typeof(AuthorizeResponse?) : typeof(GCAuthorizeResponse?), (string)error["Code"]);
                                            authorizeResult.Response = ((errorResponseObject != null) ? errorResponseObject.ToString() : errorResponse);
                                        }
                                    }
                                    else
                                    {
                                        authorizeResult.Response = errorResponse;
                                    }
                                }
                            }
                            else
                            {
                                // Stand-alone mode approves locally and marks the result offline.
                                // It takes names from track data, sets NotVisited and waits one
                                // second.
                                LogHelper.Instance.Log(string.Format("In stand alone mode, skipping realtime call to {0}.", methodName), LogEntryType.Debug);
                                result.Success = true;
                                authorizeResult.Response = forcedApproval;
                                authorizeResult.IsOnline = false;
                                this.PopulateFirstNameAndLastNameFromTrackData(authorizeResult, trackData);
                                authorizeResult.ConfirmationStatus = Brarito.KioskServices.Proxy.ComponentModel.ConfirmationStatus.NotVisited.ToString();
                                new AutoResetEvent(false).WaitOne(1000);
                            }
                        }
                        else
                        {
                            // Simulation uses the settings-backed properties below. The card and
                            // gift-card types each have their own busy and communications flags.
                            LogHelper.Instance.Log(string.Format("Simulating call to IMerchantServices.{0}.", methodName), new object[0]);
                            Random random = new Random();
                            int responseTime = random.Next(1, 3);
                            new AutoResetEvent(false).WaitOne(responseTime * 1000);
                            authorizeResult.StoreNumber = shoppingSession.StoreNumber;
                            this.PopulateFirstNameAndLastNameFromTrackData(authorizeResult, trackData);
                            // The busy case wins over the communications case when both flags are
                            // set for the same type.
                            if ((isAuthorize && this.SimulateServerBusyError) || (isGCAuthorize && this.GCSimulateServerBusyError))
                            {
                                result.Success = false;
                                RemoteServiceProviderInstruction instruction = new RemoteServiceProviderInstruction()
                                {
                                    Type = InstructionType.WaitThenTryAgain
                                };
                                instruction.Parameters["wait_time"] = TimeSpan.FromMinutes(15.0);
                                result.InnerInstructions.Add(instruction);
                                authorizeResult.Response = errorResponse;
                                authorizeResult.IsOnline = false;
                            }
                            else if ((isAuthorize && this.SimulateCommunicationsFailure) || (isGCAuthorize && this.GCSimulateCommunicationsFailure))
                            {
                                result.Success = false;
                                RemoteServiceProviderInstruction instruction = new RemoteServiceProviderInstruction()
                                {
                                    Type = InstructionType.RetryNowAndResumeOnSuccess
                                };
                                result.InnerInstructions.Add(instruction);
                                // This literal string is reported instead of an enum name.
                                // ValidatePickup uses the spelling "Communication Failure".
                                authorizeResult.Response = "Communications Failure";
                                authorizeResult.IsOnline = false;
                            }
                            else
                            {
                                // Success follows the configured simulated response. For example,
                                // with AuthorizeResponse set to Approved, a card authorization
                                // succeeds, and any other value fails with that value's name as
                                // Response.
                                result.Success = isAuthorize ? AuthorizeResponse == AuthorizeResponse.Approved : GCAuthorizeResponse == GCAuthorizeResponse.Approved;
                                authorizeResult.Response = isAuthorize ? AuthorizeResponse.ToString() : GCAuthorizeResponse.ToString();
                                authorizeResult.IsOnline = true;
                                authorizeResult.HasProfile = HasCustomerProfile;
                                authorizeResult.Email = EmailAddress;
                                authorizeResult.FirstName = CPFirstName;
                                authorizeResult.LastName = CPLastName;
                                authorizeResult.IsRBI = IsRBI;
                                authorizeResult.ReferenceNumber = TransactionId;
                                authorizeResult.AccountNumber = AccountNumber;
                                authorizeResult.CustomerProfileNumber = CPAccountNumber;
                                authorizeResult.ConfirmationStatus = ConfirmationStatus.ToString();
                                if (isGCAuthorize)
                                {
                                    authorizeResult.GiftCardExists = Exists;
                                    authorizeResult.GiftCardStatus = GCStatusType;
                                    decimal balance = 0;
                                    // The Balance setting is text. For example, "12.50" gives
                                    // 12.50, and unparsable text gives 0.
                                    decimal.TryParse(Balance, out balance);
                                    authorizeResult.GiftCardBalance = balance;
                                    authorizeResult.GiftCardMaxDiscs = MaxDiscs;
                                    authorizeResult.GiftCardMaxGames = MaxGames;
                                }
                            }
                        }
                    }
                    catch (Exception exception)
                    {
                        LogHelper.Instance.Log(string.Format("An unhandled exception was raised in MerchantServicesProxy.{0}.", methodName), exception);
                        result.Success = true;
                        authorizeResult.Response = forcedApproval;
                        authorizeResult.IsOnline = false;
                        this.PopulateFirstNameAndLastNameFromTrackData(authorizeResult, trackData, true);
                    }
                    finally
                    {
                        try
                        {
                            // The result's Success is copied into both authorizeResult.Success and
                            // KioskTransactionSuccess, while SubscriptionTransactionSuccess is
                            // always false here.
                            result.ExecutionTime = timer.Elapsed;
                            authorizeResult.StandAlone = ServiceLocator.Instance.GetService<IStoreServices>().IsStandAlone;
                            authorizeResult.Success = result.Success;
                            authorizeResult.KioskTransactionSuccess = result.Success;
                            authorizeResult.SubscriptionTransactionSuccess = false;
                            completeCallback(result);
                        }
                        finally
                        {
                            Interlocked.Decrement(ref this.m_working);
                        }
                    }
                }
            });
        }

        /// <summary>
        /// Authorizes pickup of a reservation identified by referenceNumber. Unlike Authorize, the
        /// outcome is written as loose keys in result.Properties, and the callback is delivered
        /// through ICallbackService.
        /// </summary>
        public void ReservationAuthorize(string sessionId, string customerProfileNumber, long referenceNumber, RemoteServiceCallback completeCallback)
        {
            ThreadPool.QueueUserWorkItem(delegate (object o)
            {
                using (ExecutionTimer timer = new ExecutionTimer())
                {
                    RemoteServiceResult result = new RemoteServiceResult();
                    // Every path starts with is_online set to true. A missing session returns with
                    // that value still in place.
                    result.Properties["is_online"] = true;
                    ITrackData trackData = ServiceLocator.Instance.GetService<IRentalSessionService>()?.GetCurrentSession()?.TrackData;
                    IShoppingSession shoppingSession = ServiceLocator.Instance.GetService<IShoppingSessionService>().GetSession(sessionId);
                    try
                    {
                        Interlocked.Increment(ref this.m_working);
                        // The return happens inside the try, so the finally block still queues the
                        // callback and decrements the counter. The callback sees response
                        // SystemError.
                        if (shoppingSession == null)
                        {
                            result.Properties["response"] = AuthorizeResponse.SystemError.ToString();
                            return;
                        }
                        // This method is gated by the Reservation Auth Services setting
                        // ResvAuthLiveCall, which defaults to true, rather than by LiveCall.
                        if (this.ResvAuthLiveCall)
                        {
                            if (!ServiceLocator.Instance.GetService<IStoreServices>().IsStandAlone)
                            {
                                LogHelper.Instance.Log("Live call to remote IMerchantServices.ReservationAuthorize, URL: {0}", KioskServicesProxy.Instance.Url);
                                IMacroService service = ServiceLocator.Instance.GetService<IMacroService>();
                                // The server method name is "ResvAuth". The reference number comes
                                // from the caller, not from the cart.
                                var authorizeRequest = new
                                {
                                    method_name = "ResvAuth",
                                    correlation_token = Guid.NewGuid(),
                                    engine_version = service["EngineVersion"],
                                    product_version = service["ProductVersion"],
                                    store_number = int.Parse(shoppingSession.StoreNumber),
                                    credit_card_data = ProxyMessageHelper.GetCreditCardData(shoppingSession, true),
                                    timestamp = DateTime.Now,
                                    use_credits = shoppingSession.ShoppingCart.UseCredits.ToString(),
                                    reference_number = referenceNumber,
                                    shopping_cart = ProxyMessageHelper.CreateShoppingCart(sessionId),
                                    customer_profile_number = customerProfileNumber
                                };
                                IDictionary<string, object> authorizeResponse = KioskServicesProxy.Instance.ExecuteMessage(authorizeRequest);
                                ServiceLocator.Instance.GetService<IHealthServices>().UpdateOnlineStatus(authorizeResponse);
                                result.Success = authorizeResponse.ContainsKey("Success") && (bool)authorizeResponse["Success"];
                                if (authorizeResponse.ContainsKey("server_name"))
                                {
                                    // server_name, email, account_number and
                                    // customer_profile_number are stored as the raw response
                                    // objects, not converted to strings. reference_number is
                                    // converted with ToString.
                                    result.Properties["server_name"] = authorizeResponse["server_name"];
                                }
                                if (result.Success && authorizeResponse.ContainsKey("ReferenceNumber"))
                                {
                                    shoppingSession.ShoppingCart.SetReferenceNumber(Convert.ToInt64(authorizeResponse["ReferenceNumber"]));
                                }
                                result.Properties["response"] = AuthorizeResponse.Approved.ToString();
                                result.Properties["is_online"] = !authorizeResponse.ContainsKey("ExceptionRaised");
                                result.Properties["email"] = authorizeResponse.ContainsKey("Email") ? authorizeResponse["Email"] : string.Empty;
                                result.Properties["reference_number"] = authorizeResponse.ContainsKey("ReferenceNumber") ? authorizeResponse["ReferenceNumber"]?.ToString() : null;
                                // Track-data names are set first. A valid customer profile then
                                // replaces first_name, and last_name stays from the track data.
                                this.PopulateFirstNameAndLastNameFromTrackData(result, trackData);
                                Dictionary<string, object> customerProfile = authorizeResponse.ContainsKey("CustomerProfile") ?
                                    authorizeResponse["CustomerProfile"] as Dictionary<string, object> : null;
                                if (customerProfile != null)
                                {
                                    result.Properties["has_profile"] = (bool)customerProfile["Valid"];
                                    result.Properties["first_name"] = customerProfile["FirstName"];
                                }
                                // A present "ConfirmationStatus" is unboxed to the enum and stored
                                // by name. When absent, NotVisited is used, as in the other
                                // authorize paths.
                                result.Properties["confirmation_status"] = (authorizeResponse.ContainsKey("ConfirmationStatus") ? ((ConfirmationStatus)authorizeResponse["ConfirmationStatus"]).ToString() : ConfirmationStatus.NotVisited.ToString());
                                result.Properties["account_number"] = authorizeResponse.ContainsKey("AccountNumber") ? authorizeResponse["AccountNumber"] : string.Empty;
                                result.Properties["customer_profile_number"] = authorizeResponse.ContainsKey("CustomerProfileNumber") ? authorizeResponse["CustomerProfileNumber"] : string.Empty;
                                // This is the same first-error mapping as in Authorize, always
                                // against AuthorizeResponse. The fallback is SystemError.
                                if (!result.Success && !authorizeResponse.ContainsKey("ExceptionRaised"))
                                {
                                    ArrayList errors = authorizeResponse.ContainsKey("Errors") ?
                                        authorizeResponse["Errors"] as ArrayList : null;
                                    if ((errors != null) && (errors.Count > 0))
                                    {
                                        Dictionary<string, object> error = errors[0] as Dictionary<string, object>;
                                        if (error != null)
                                        {
                                            object errorResponseObject = ResponseCodeAttribute.GetFieldsForResponseCode(typeof(AuthorizeResponse?), (string)error["Code"]);
                                            result.Properties["response"] = (errorResponseObject != null ? errorResponseObject.ToString() : AuthorizeResponse.SystemError.ToString());
                                        }
                                    }
                                    else
                                    {
                                        result.Properties["response"] = AuthorizeResponse.SystemError.ToString();
                                    }
                                }
                            }
                            else
                            {
                                LogHelper.Instance.Log("In stand alone mode, skipping realtime call to ReservationAuthorize.", LogEntryType.Debug);

                                result.Success = true;
                                result.Properties["response"] = AuthorizeResponse.Approved.ToString();
                                result.Properties["is_online"] = false;
                                this.PopulateFirstNameAndLastNameFromTrackData(result, trackData);
                                result.Properties["confirmation_status"] = ConfirmationStatus.NotVisited.ToString();
                                new AutoResetEvent(false).WaitOne(1000);
                            }
                        }
                        else
                        {
                            LogHelper.Instance.Log("Simulating call to IMerchantServices.ReservationAuthorize.", new object[0]);
                            Random random = new Random();
                            int responseTime = random.Next(1, 3);
                            new AutoResetEvent(false).WaitOne(responseTime * 1000);
                            result.Properties["store_number"] = shoppingSession.StoreNumber;
                            this.PopulateFirstNameAndLastNameFromTrackData(result, trackData);
                            // The simulation uses the Reservation Auth Services busy and
                            // communications flags, with busy taking precedence.
                            if (this.ResvAuthSimulateServerBusyError)
                            {
                                result.Success = false;
                                RemoteServiceProviderInstruction instruction = new RemoteServiceProviderInstruction()
                                {
                                    Type = InstructionType.WaitThenTryAgain
                                };
                                instruction.Parameters["wait_time"] = TimeSpan.FromMinutes(15.0);
                                result.InnerInstructions.Add(instruction);
                                result.Properties["response"] = AuthorizeResponse.SystemError.ToString();
                                result.Properties["is_online"] = false;
                            }
                            else if (this.ResvAuthSimulateCommunicationsFailure)
                            {
                                result.Success = false;
                                RemoteServiceProviderInstruction instruction = new RemoteServiceProviderInstruction()
                                {
                                    Type = InstructionType.RetryNowAndResumeOnSuccess
                                };
                                result.InnerInstructions.Add(instruction);
                                result.Properties["response"] = "Communications Failure";
                                result.Properties["is_online"] = false;
                            }
                            else
                            {
                                // Success follows ResvAuthAuthorizeResponse. The confirmation
                                // status is always NotVisited here, regardless of the
                                // ConfirmationStatus setting.
                                result.Success = this.ResvAuthAuthorizeResponse == AuthorizeResponse.Approved;
                                result.Properties["response"] = this.ResvAuthAuthorizeResponse.ToString();
                                result.Properties["is_online"] = true;
                                result.Properties["has_profile"] = HasCustomerProfile;
                                result.Properties["email"] = EmailAddress;
                                result.Properties["first_name"] = CPFirstName;
                                result.Properties["last_name"] = CPLastName;
                                result.Properties["reference_number"] = this.TransactionId;
                                result.Properties["account_number"] = AccountNumber;
                                result.Properties["customer_profile_number"] = CPAccountNumber;
                                result.Properties["confirmation_status"] = ConfirmationStatus.NotVisited.ToString();
                            }
                        }
                    }
                    catch (Exception exception)
                    {
                        LogHelper.Instance.Log("An unhandled exception was raised in MerchantServicesProxy.ReservationAuthorize.", exception);
                        result.Success = true;
                        result.Properties["response"] = AuthorizeResponse.Approved.ToString();
                        result.Properties["is_online"] = false;
                        this.PopulateFirstNameAndLastNameFromTrackData(result, trackData, true);
                    }
                    finally
                    {
                        try
                        {
                            result.ExecutionTime = timer.Elapsed;
                            // stand_alone is true when the store is stand-alone or when the
                            // Merchant Services LiveCall setting is off. For example, with
                            // LiveCall off and ResvAuthLiveCall on, a live reservation call still
                            // reports stand_alone true.
                            result.Properties["stand_alone"] = ServiceLocator.Instance.GetService<IStoreServices>().IsStandAlone || !LiveCall;
                            // The result is handed to ICallbackService rather than invoked here.
                            // The callback therefore runs wherever that service dispatches it,
                            // after this worker has decremented the counter.
                            ServiceLocator.Instance.GetService<ICallbackService>().EnqueueCallback(new RemoteServiceCallbackEntry
                            {
                                Callback = completeCallback,
                                Result = result,
                                Message = "Invoking completeCallback from MerchantServicesProxy.ReservationAuthorize."
                            });
                        }
                        finally
                        {
                            Interlocked.Decrement(ref this.m_working);
                        }
                    }
                }
            });
        }

        /// <summary>
        /// Authorizes collection of a reservation at the kiosk, possibly with a changed cart. Its
        /// flow matches ReservationAuthorize, but it is gated by LiveCall and the Merchant Services
        /// simulation settings.
        /// </summary>
        public void PickupAuthorize(string sessionId, string customerProfileNumber, long referenceNumber, bool cartWasModified, RemoteServiceCallback completeCallback)
        {
            ThreadPool.QueueUserWorkItem(delegate (object o)
            {
                using (ExecutionTimer timer = new ExecutionTimer())
                {
                    RemoteServiceResult result = new RemoteServiceResult();
                    result.Properties["is_online"] = true;
                    ITrackData trackData = ServiceLocator.Instance.GetService<IRentalSessionService>()?.GetCurrentSession()?.TrackData;
                    IShoppingSession shoppingSession = ServiceLocator.Instance.GetService<IShoppingSessionService>().GetSession(sessionId);
                    try
                    {
                        Interlocked.Increment(ref this.m_working);
                        if (shoppingSession == null)
                        {
                            result.Properties["response"] = AuthorizeResponse.SystemError.ToString();
                            return;
                        }
                        // Uses the general LiveCall flag, so turning off live merchant calls also
                        // makes pickup authorization simulated.
                        if (this.LiveCall)
                        {
                            if (!ServiceLocator.Instance.GetService<IStoreServices>().IsStandAlone)
                            {
                                LogHelper.Instance.Log("Live call to remote IMerchantServices.PickupAuthorize, URL: {0}", KioskServicesProxy.Instance.Url);
                                IMacroService service = ServiceLocator.Instance.GetService<IMacroService>();
                                // The request carries cart_was_modified from the caller, plus the
                                // cart's auth rule fields and property bag, the same way card
                                // authorization does.
                                var authorizeRequest = new
                                {
                                    method_name = "PickupAuthorize",
                                    correlation_token = Guid.NewGuid(),
                                    engine_version = service["EngineVersion"],
                                    product_version = service["ProductVersion"],
                                    store_number = int.Parse(shoppingSession.StoreNumber),
                                    reference_number = referenceNumber,
                                    cart_was_modified = cartWasModified,
                                    credit_card_data = ProxyMessageHelper.GetCreditCardData(shoppingSession, true),
                                    timestamp = DateTime.Now,
                                    use_credits = shoppingSession.ShoppingCart.UseCredits.ToString(),
                                    auth_accept_flag = shoppingSession.ShoppingCart.AuthAcceptFlag,
                                    auth_rule_id = shoppingSession.ShoppingCart.AuthRuleId,
                                    auth_amount = shoppingSession.ShoppingCart.AuthAmount,
                                    skip_auth_rule = shoppingSession.ShoppingCart.SkipAuthRule,
                                    property_bag = shoppingSession.ShoppingCart.PropertyBag,
                                    shopping_cart = ProxyMessageHelper.CreateShoppingCart(sessionId),
                                    customer_profile_number = customerProfileNumber
                                };
                                IDictionary<string, object> authorizeResponse = KioskServicesProxy.Instance.ExecuteMessage(authorizeRequest);
                                ServiceLocator.Instance.GetService<IHealthServices>().UpdateOnlineStatus(authorizeResponse);
                                result.Success = authorizeResponse.ContainsKey("Success") && (bool)authorizeResponse["Success"];
                                if (authorizeResponse.ContainsKey("server_name"))
                                {
                                    result.Properties["server_name"] = authorizeResponse["server_name"];
                                }
                                if (result.Success && authorizeResponse.ContainsKey("ReferenceNumber"))
                                {
                                    shoppingSession.ShoppingCart.SetReferenceNumber(Convert.ToInt64(authorizeResponse["ReferenceNumber"]));
                                }
                                result.Properties["response"] = AuthorizeResponse.Approved.ToString();
                                result.Properties["is_online"] = !authorizeResponse.ContainsKey("ExceptionRaised");
                                result.Properties["email"] = authorizeResponse.ContainsKey("Email") ? authorizeResponse["Email"] : string.Empty;
                                result.Properties["reference_number"] = authorizeResponse.ContainsKey("ReferenceNumber") ? authorizeResponse["ReferenceNumber"]?.ToString() : null;
                                this.PopulateFirstNameAndLastNameFromTrackData(result, trackData);
                                Dictionary<string, object> customerProfile = authorizeResponse.ContainsKey("CustomerProfile") ?
                                    authorizeResponse["CustomerProfile"] as Dictionary<string, object> : null;
                                if (customerProfile != null)
                                {
                                    result.Properties["has_profile"] = (bool)customerProfile["Valid"];
                                    result.Properties["first_name"] = customerProfile["FirstName"];
                                    // Also copies the optional "IsRBI" profile flag, defaulting to
                                    // false, into is_rbi. ReservationAuthorize does not set that
                                    // key.
                                    result.Properties["is_rbi"] = customerProfile.ContainsKey("IsRBI") && (bool)customerProfile["IsRBI"];
                                }
                                result.Properties["confirmation_status"] = authorizeResponse.ContainsKey("ConfirmationStatus") ? ((ConfirmationStatus)authorizeResponse["ConfirmationStatus"]).ToString() : ConfirmationStatus.NotVisited.ToString();
                                result.Properties["account_number"] = authorizeResponse.ContainsKey("AccountNumber") ? authorizeResponse["AccountNumber"] : string.Empty;
                                result.Properties["customer_profile_number"] = authorizeResponse.ContainsKey("CustomerProfileNumber") ? authorizeResponse["CustomerProfileNumber"] : string.Empty;
                                if (!result.Success && !authorizeResponse.ContainsKey("ExceptionRaised"))
                                {
                                    ArrayList errors = authorizeResponse.ContainsKey("Errors") ? (authorizeResponse["Errors"] as ArrayList) : null;
                                    if ((errors != null) && (errors.Count > 0))
                                    {
                                        Dictionary<string, object> error = errors[0] as Dictionary<string, object>;
                                        if (error != null)
                                        {
                                            object errorResponseObject = ResponseCodeAttribute.GetFieldsForResponseCode(typeof(AuthorizeResponse?), (string)error["Code"]);
                                            result.Properties["response"] = (errorResponseObject != null ? errorResponseObject.ToString() : AuthorizeResponse.SystemError.ToString());
                                        }
                                    }
                                    else
                                    {
                                        result.Properties["response"] = AuthorizeResponse.SystemError.ToString();
                                    }
                                }
                            }
                            else
                            {
                                LogHelper.Instance.Log("In stand alone mode, skipping realtime call to PickupAuthorize.", LogEntryType.Debug);
                                result.Success = true;
                                result.Properties["response"] = AuthorizeResponse.Approved.ToString();
                                result.Properties["is_online"] = false;
                                this.PopulateFirstNameAndLastNameFromTrackData(result, trackData);
                                result.Properties["confirmation_status"] = ConfirmationStatus.NotVisited.ToString();
                                new AutoResetEvent(false).WaitOne(1000);
                            }
                        }
                        else
                        {
                            LogHelper.Instance.Log("Simulating call to IMerchantServices.PickupAuthorize.", new object[0]);
                            Random random = new Random();
                            int responseTime = random.Next(1, 3);
                            new AutoResetEvent(false).WaitOne(responseTime * 1000);
                            result.Properties["store_number"] = shoppingSession.StoreNumber;
                            this.PopulateFirstNameAndLastNameFromTrackData(result, trackData);
                            // Busy takes precedence over a communications failure. The success
                            // path also reports the configured IsRBI value.
                            if (this.SimulateServerBusyError)
                            {
                                result.Success = false;
                                RemoteServiceProviderInstruction instruction = new RemoteServiceProviderInstruction()
                                {
                                    Type = InstructionType.WaitThenTryAgain
                                };
                                instruction.Parameters["wait_time"] = TimeSpan.FromMinutes(15.0);
                                result.InnerInstructions.Add(instruction);
                                result.Properties["response"] = AuthorizeResponse.SystemError.ToString();
                                result.Properties["is_online"] = false;
                            }
                            else if (this.SimulateCommunicationsFailure)
                            {
                                result.Success = false;
                                RemoteServiceProviderInstruction instruction = new RemoteServiceProviderInstruction()
                                {
                                    Type = InstructionType.RetryNowAndResumeOnSuccess
                                };
                                result.InnerInstructions.Add(instruction);
                                result.Properties["response"] = "Communications Failure";
                                result.Properties["is_online"] = false;
                            }
                            else
                            {
                                result.Success = this.AuthorizeResponse == AuthorizeResponse.Approved;
                                result.Properties["response"] = this.AuthorizeResponse.ToString();
                                result.Properties["is_online"] = true;
                                result.Properties["has_profile"] = HasCustomerProfile;
                                result.Properties["email"] = EmailAddress;
                                result.Properties["first_name"] = CPFirstName;
                                result.Properties["last_name"] = CPLastName;
                                result.Properties["is_rbi"] = IsRBI;
                                result.Properties["reference_number"] = TransactionId;
                                result.Properties["account_number"] = AccountNumber;
                                result.Properties["customer_profile_number"] = CPAccountNumber;
                                result.Properties["confirmation_status"] = ConfirmationStatus.NotVisited.ToString();
                            }
                        }
                    }
                    catch (Exception exception)
                    {
                        LogHelper.Instance.Log("An unhandled exception was raised in MerchantServicesProxy.PickupAuthorize.", exception);
                        result.Success = true;
                        result.Properties["response"] = AuthorizeResponse.Approved.ToString();
                        result.Properties["is_online"] = false;
                        this.PopulateFirstNameAndLastNameFromTrackData(result, trackData, true);
                    }
                    finally
                    {
                        try
                        {
                            result.ExecutionTime = timer.Elapsed;
                            result.Properties["stand_alone"] = ServiceLocator.Instance.GetService<IStoreServices>().IsStandAlone;
                            ServiceLocator.Instance.GetService<ICallbackService>().EnqueueCallback(new RemoteServiceCallbackEntry
                            {
                                Callback = completeCallback,
                                Result = result,
                                Message = "Invoking completeCallback from MerchantServicesProxy.PickupAuthorize."
                            });
                        }
                        finally
                        {
                            Interlocked.Decrement(ref this.m_working);
                        }
                    }
                }
            });
        }

        /// <summary>
        /// Checks a list of reservation reference numbers with the server. It reports which are
        /// valid or cancelled, may set the cart's reference number, and may add transaction
        /// entities to the current rental session.
        /// </summary>
        public void ValidatePickup(string sessionId, List<long> referenceNumbers, RemoteServiceCallback completeCallback)
        {
            ThreadPool.QueueUserWorkItem(delegate (object o)
            {
                using (ExecutionTimer timer = new ExecutionTimer())
                {
                    RemoteServiceResult result = new RemoteServiceResult();
                    result.Properties["is_online"] = true;
                    IShoppingSession shoppingSession = ServiceLocator.Instance.GetService<IShoppingSessionService>().GetSession(sessionId);
                    try
                    {
                        Interlocked.Increment(ref this.m_working);
                        if (shoppingSession == null)
                        {
                            result.Properties["response"] = AuthorizeResponse.SystemError.ToString();
                            return;
                        }
                        if (this.LiveCall)
                        {
                            if (!ServiceLocator.Instance.GetService<IStoreServices>().IsStandAlone)
                            {
                                LogHelper.Instance.Log("Live call to remote IMerchantServices.ValidatePickup, URL: {0}", KioskServicesProxy.Instance.Url);
                                IMacroService service = ServiceLocator.Instance.GetService<IMacroService>();
                                // The store number comes from IStoreServices.StoreNumberInteger
                                // rather than from the session. No cart or customer profile is
                                // sent.
                                var authorizeRequest = new
                                {
                                    method_name = "PickupValidation",
                                    correlation_token = Guid.NewGuid(),
                                    engine_version = service["EngineVersion"],
                                    product_version = service["ProductVersion"],
                                    store_number = ServiceLocator.Instance.GetService<IStoreServices>().StoreNumberInteger,
                                    credit_card_data = ProxyMessageHelper.GetCreditCardData(shoppingSession, true),
                                    timestamp = DateTime.Now,
                                    reference_numbers = referenceNumbers
                                };
                                IDictionary<string, object> authorizeResponse = KioskServicesProxy.Instance.ExecuteMessage(authorizeRequest);
                                ServiceLocator.Instance.GetService<IHealthServices>().UpdateOnlineStatus(authorizeResponse);
                                result.Success = authorizeResponse.ContainsKey("Success") && (bool)authorizeResponse["Success"];
                                if (authorizeResponse.ContainsKey("server_name"))
                                {
                                    result.Properties["server_name"] = authorizeResponse["server_name"];
                                }
                                result.Properties["response"] = AuthorizeResponse.Approved.ToString();
                                result.Properties["is_online"] = !authorizeResponse.ContainsKey("ExceptionRaised");
                                // On success, only the first of the returned "ReferenceNumbers"
                                // becomes reference_number and the cart's reference number. For
                                // example, [5001, 5002] yields 5001.
                                if (result.Success && authorizeResponse.ContainsKey("ReferenceNumbers"))
                                {
                                    ArrayList reservedTransactions = (ArrayList)authorizeResponse["ReferenceNumbers"];
                                    if (reservedTransactions.Count > 0)
                                    {
                                        result.Properties["reference_number"] = reservedTransactions[0]?.ToString();
                                        shoppingSession.ShoppingCart.SetReferenceNumber(Convert.ToInt64(reservedTransactions[0]));
                                    }
                                }
                                // Guarantees the key exists even on failure or an empty list, so
                                // readers always find reference_number, possibly null.
                                if (!result.Properties.ContainsKey("reference_number"))
                                {
                                    result.Properties["reference_number"] = null;
                                }
                                // When present, the list of validated reservations is converted
                                // with ToLuaTable. When absent, the key is not set at all.
                                if (authorizeResponse.ContainsKey("ValidReservations"))
                                {
                                    ArrayList validReservations = (ArrayList)authorizeResponse["ValidReservations"];
                                    result.Properties["validated_reservations"] = validReservations?.ToLuaTable();
                                }
                                result.Properties["account_number"] = authorizeResponse.ContainsKey("AccountNumber") ? authorizeResponse["AccountNumber"] : string.Empty;
                                result.Properties["customer_profile_number"] = authorizeResponse.ContainsKey("CustomerProfileNumber") ? authorizeResponse["CustomerProfileNumber"] : string.Empty;

                                // Transaction entities from the response are added to the current
                                // rental session even if Success is false. Any failure there is
                                // logged inside the helper.
                                if (authorizeResponse.ContainsKey("TransactionEntities"))
                                {
                                    var transactionEntities = authorizeResponse["TransactionEntities"];
                                    this.AddTransactionEntitiesIntoTransactionDataSession(transactionEntities);
                                }
                                // Each element is cast to int, and a boxed value of another type
                                // throws InvalidCastException into the catch block. The values are
                                // then widened to long. An absent list still yields an empty
                                // cancelled_reservations table.
                                ArrayList reservationResults = authorizeResponse.ContainsKey("CancelledReservations") ? (authorizeResponse["CancelledReservations"] as ArrayList) : null;
                                List<long> cancelledReservations = new List<long>();
                                if (reservationResults != null)
                                {
                                    foreach (int cancelledReservation in reservationResults)
                                    {
                                        cancelledReservations.Add(cancelledReservation);
                                    }
                                }
                                result.Properties["cancelled_reservations"] = cancelledReservations?.ToLuaTable();
                                // allow_rop uses the server's value when present. Otherwise it
                                // mirrors the call's Success.
                                result.Properties["allow_rop"] = authorizeResponse.ContainsKey("AllowRop") ? authorizeResponse["AllowRop"] : result.Success;
                                if (!result.Success && !authorizeResponse.ContainsKey("ExceptionRaised"))
                                {
                                    ArrayList errors = authorizeResponse.ContainsKey("Errors") ? (authorizeResponse["Errors"] as ArrayList) : null;
                                    if ((errors != null) && (errors.Count > 0))
                                    {
                                        Dictionary<string, object> error = errors[0] as Dictionary<string, object>;
                                        if (error != null)
                                        {
                                            object errorResponseObject = ResponseCodeAttribute.GetFieldsForResponseCode(typeof(AuthorizeResponse?), (string)error["Code"]);
                                            result.Properties["response"] = (errorResponseObject != null ? errorResponseObject.ToString() : AuthorizeResponse.SystemError.ToString());
                                        }
                                    }
                                    else
                                    {
                                        result.Properties["response"] = AuthorizeResponse.SystemError.ToString();
                                    }
                                }
                            }
                            else
                            {
                                // Stand-alone validation approves with no reference numbers, no
                                // reservation lists and no names.
                                LogHelper.Instance.Log("In stand alone mode, skipping realtime call to ValidatePickup.", LogEntryType.Debug);
                                result.Success = true;
                                result.Properties["response"] = AuthorizeResponse.Approved.ToString();
                                result.Properties["is_online"] = false;
                                new AutoResetEvent(false).WaitOne(1000);
                            }
                        }
                        else
                        {
                            LogHelper.Instance.Log("Simulating call to IMerchantServices.ValidatePickup.", new object[0]);
                            Random random = new Random();
                            int responseTime = random.Next(1, 3);
                            new AutoResetEvent(false).WaitOne(responseTime * 1000);
                            result.Properties["store_number"] = shoppingSession.StoreNumber;
                            if (this.SimulateServerBusyError)
                            {
                                result.Success = false;
                                RemoteServiceProviderInstruction instruction = new RemoteServiceProviderInstruction()
                                {
                                    Type = InstructionType.WaitThenTryAgain
                                };
                                instruction.Parameters["wait_time"] = TimeSpan.FromMinutes(15.0);
                                result.InnerInstructions.Add(instruction);
                                result.Properties["response"] = AuthorizeResponse.SystemError.ToString();
                                result.Properties["is_online"] = false;
                            }
                            else if (this.SimulateCommunicationsFailure)
                            {
                                result.Success = false;
                                RemoteServiceProviderInstruction instruction = new RemoteServiceProviderInstruction()
                                {
                                    Type = InstructionType.RetryNowAndResumeOnSuccess
                                };
                                result.InnerInstructions.Add(instruction);
                                // The spelling here differs from the "Communications Failure" text
                                // used by the authorize methods.
                                result.Properties["response"] = "Communication Failure";
                                result.Properties["is_online"] = false;
                            }
                            else
                            {
                                result.Success = this.AuthorizeResponse == AuthorizeResponse.Approved;
                                result.Properties["response"] = this.AuthorizeResponse.ToString();
                                result.Properties["is_online"] = true;
                                // reference_number is the TransactionId setting as is. The cart is
                                // updated only for a non-empty value, and non-numeric text makes
                                // Convert.ToInt64 throw into the approving catch block.
                                result.Properties["reference_number"] = TransactionId;
                                if (!string.IsNullOrEmpty(this.TransactionId))
                                {
                                    shoppingSession.ShoppingCart.SetReferenceNumber(Convert.ToInt64(this.TransactionId));
                                }
                                result.Properties["account_number"] = AccountNumber;
                                result.Properties["customer_profile_number"] = CPAccountNumber;
                                // Comma-separated setting, with non-numeric pieces dropped by
                                // TryParse below. For example, "101,abc,103" gives [101, 103], and
                                // an empty setting gives an empty list.
                                string[] cancelledReservations = CancelledReservations.Split(new[] { ',' });
                                string[] invalidReservations = this.InvalidReservations.Split(new[] { ',' });
                                result.Properties["allow_rop"] = true;

                                List<long> canceledReservations = new List<long>();
                                foreach (string cancelled in cancelledReservations)
                                {
                                    if (long.TryParse(cancelled, out long rn))
                                    {
                                        canceledReservations.Add(rn);
                                    }
                                }
                                result.Properties["cancelled_reservations"] = canceledReservations?.ToLuaTable();

                                // A requested number is valid unless it is cancelled or its text
                                // appears exactly among the InvalidReservations pieces. For
                                // example, requests [101, 102, 104] with cancelled "101" and
                                // invalid "104" give [102]. " 104" with a space would not match.
                                List<long> validatedReservations = new List<long>();
                                foreach (long reservationNumber in referenceNumbers)
                                {
                                    if (!canceledReservations.Contains(reservationNumber) && !invalidReservations.Contains(reservationNumber.ToString()))
                                    {
                                        validatedReservations.Add(reservationNumber);
                                    }
                                }
                                result.Properties["validated_reservations"] = validatedReservations?.ToLuaTable();

                                // The simulated entities are taken from a JSON string setting, so
                                // the helper is told to parse the text directly.
                                if (!string.IsNullOrWhiteSpace(this.TransactionEntities))
                                {
                                    this.AddTransactionEntitiesIntoTransactionDataSession(this.TransactionEntities, transactionEntitiesInJsonFormat: true);
                                }
                            }
                        }
                    }
                    catch (Exception exception)
                    {
                        LogHelper.Instance.Log("An unhandled exception was raised in MerchantServicesProxy.ValidatePickup.", exception);
                        result.Success = true;
                        result.Properties["response"] = AuthorizeResponse.Approved.ToString();
                        result.Properties["is_online"] = false;
                    }
                    finally
                    {
                        try
                        {
                            result.ExecutionTime = timer.Elapsed;
                            result.Properties["stand_alone"] = ServiceLocator.Instance.GetService<IStoreServices>().IsStandAlone;
                            ServiceLocator.Instance.GetService<ICallbackService>().EnqueueCallback(new RemoteServiceCallbackEntry
                            {
                                Callback = completeCallback,
                                Result = result,
                                Message = "Invoking completeCallback from MerchantServicesProxy.ValidatePickup."
                            });
                        }
                        finally
                        {
                            Interlocked.Decrement(ref this.m_working);
                        }
                    }
                }
            });
        }

        /// <summary>
        /// Copies transaction entities into the current rental session's TransactionData. It takes
        /// either a JSON string or an already-parsed response object, and failures are logged and
        /// swallowed.
        /// </summary>
        private void AddTransactionEntitiesIntoTransactionDataSession(object transactionEntities, bool transactionEntitiesInJsonFormat = false)
        {
            try
            {
                var session = ServiceLocator.Instance.GetService<IRentalSessionService>()?.GetCurrentSession();
                // In JSON mode the text is parsed directly. Otherwise the object is serialized
                // back to JSON and parsed into typed entities, which turns loose response
                // dictionaries into TransactionEntity instances.
                var deserializedEntities = transactionEntitiesInJsonFormat
                        ? JsonConvert.DeserializeObject<List<Rental.Model.Transaction.TransactionEntity>>(transactionEntities.ToString())
                        : JsonConvert.DeserializeObject<List<Rental.Model.Transaction.TransactionEntity>>(JsonConvert.SerializeObject(transactionEntities));

                if (deserializedEntities != null)
                {
                    foreach (var entity in deserializedEntities)
                    {
                        // Only DiscId, Name, Value and TitleId are carried into a fresh entity.
                        // Any other deserialized members are not copied.
                        var newEntity = new Rental.Model.Transaction.TransactionEntity()
                        {
                            DiscId = entity.DiscId,
                            Name = entity.Name,
                            Value = entity.Value,
                            TitleId = entity.TitleId
                        };
                        // A null session throws here and the catch logs it. Entities already added
                        // before an exception stay in the session.
                        session.TransactionData.TransactionEntities.Add(newEntity);
                    }
                }
                else
                {
                    LogHelper.Instance.Log("No transaction entities found to add to the transaction data session");
                }
            }
            catch (Exception exception)
            {
                LogHelper.Instance.LogException($"Exception occured in MerchantServicesProxy.AddTransactionEntitiesIntoTransactionDataSession method. " +
                    $"TransactionEntitiesObject: {transactionEntities}, transactionEntitiesInJsonFormat: {transactionEntitiesInJsonFormat}", exception);
            }

        }

        /// <summary>
        /// Queues a modified-reservation pickup message using the same enqueue-then-callback
        /// pattern as Reconcile. The store number and email come from the caller, not the session.
        /// </summary>
        public void ModResvPickup(string storeNumber, string emailAddress, long referenceNumber, string sessionId, bool modifiedCart, RemoteServiceCallback callback)
        {
            IMacroService macroService = ServiceLocator.Instance.GetService<IMacroService>();
            var sessionService = ServiceLocator.Instance.GetService<IShoppingSessionService>();
            IShoppingSession session = sessionService.GetSession(sessionId);
            if (session == null)
            {
                LogHelper.Instance.Log("The specified shopping session does not exist: {0}", sessionId);
                return;
            }

            // Built on the caller's thread, so int.Parse on a bad storeNumber throws to the
            // caller. The object has both an empty shopping_cart dictionary and a separate
            // ShoppingCart member holding the real cart, as distinct keys.
            var pickupRequest = new
            {
                method_name = "ModResvPickup",
                correlation_token = Guid.NewGuid(),
                engine_version = macroService["EngineVersion"],
                product_version = macroService["ProductVersion"],
                email = emailAddress,
                store_number = int.Parse(storeNumber),
                reference_number = referenceNumber,
                shopping_cart = new Dictionary<string, object>(),
                timestamp = DateTime.Now,
                cart_was_modified = modifiedCart,
                ShoppingCart = ProxyMessageHelper.CreateShoppingCart(sessionId),
                credit_card_data = ProxyMessageHelper.GetCreditCardData(session, true)
            };

            // The worker runs the same counted enqueue and callback sequence as Reconcile. A
            // thrown enqueue leaves errors null, and the callback then reports success.
            ThreadPool.QueueUserWorkItem((_) =>
            {
                ErrorList errors = null;
                try
                {
                    Interlocked.Increment(ref m_working);
                    LogHelper.Instance.Log("Enqueue call to remote IMerchantServices.ModResvPickup, URL: {0}", KioskServicesProxy.Instance.Url);
                    errors = ServiceLocator.Instance.GetService<IQueueService>().Enqueue((byte)200, "ModResvPickup", pickupRequest);
                }
                catch (Exception exception)
                {
                    LogHelper.Instance.Log("An unhandled exception was raised in MerchantServicesProxy.ModResvPickup.", exception);
                }
                finally
                {
                    try
                    {
                        ICallbackService service = ServiceLocator.Instance.GetService<ICallbackService>();
                        if ((callback != null) && (service != null))
                        {
                            RemoteServiceResult args = new RemoteServiceResult
                            {
                                Success = true
                            };
                            if (errors != null)
                            {
                                args.Errors.AddRange(errors);
                                args.Success = !args.Errors.ContainsError();
                            }
                            service.EnqueueCallback(new RemoteServiceCallbackEntry
                            {
                                Callback = callback,
                                Result = args,
                                Message = "Invoking callback from MerchantServicesProxy.ModResvPickup."
                            });
                        }
                    }
                    finally
                    {
                        Interlocked.Decrement(ref m_working);
                    }
                }
            });
        }

        /// <summary>
        /// Records the outcome of a reservation pickup. It first copies each picked-up item's
        /// status into the matching cart item, then queues a reconcile message built from the
        /// updated cart.
        /// </summary>
        public void PickupReconcile(string sessionId, string customerProfileNumber, long referenceNumber, IDictionary<string, ReadOnlyCollection<IProductItem>> pickupResults, RemoteServiceCallback callback)
        {
            IMacroService macroService = ServiceLocator.Instance.GetService<IMacroService>();
            var sessionService = ServiceLocator.Instance.GetService<IShoppingSessionService>();
            IShoppingSession session = sessionService.GetSession(sessionId);
            if (session == null)
            {
                LogHelper.Instance.Log("The specified shopping session does not exist: {0}", sessionId);
                return;
            }

            IRentalShoppingCart shoppingCart = ServiceLocator.Instance.GetService<IRentalShoppingCartService>().GetRentalShoppingCart(new Guid(sessionId));
            // Each title's item list is applied in turn. pickupResults must not be null, and the
            // cart must exist, because it is dereferenced without a check.
            foreach (string titleId in pickupResults.Keys)
            {
                foreach (IProductItem result in pickupResults[titleId])
                {
                    // Matching is by barcode only. SingleOrDefault throws if two cart items share
                    // a barcode, which reaches the caller before anything is queued.
                    IRentalShoppingCartTitleItem cartItem = shoppingCart.TitleItems.SingleOrDefault((IRentalShoppingCartTitleItem i) => i.Barcode == result.Barcode);
                    if (cartItem != null)
                    {
                        cartItem.Status = result.Status;
                        continue;
                    }
                    // Unmatched items are logged as errors but do not stop the loop or the
                    // reconcile.
                    LogHelper.Instance.LogError("Vend Reservation Mismatch", string.Format("The item with barcode {0} was not found in the shopping cart.", result.Barcode));
                }
            }

            var promotion = shoppingCart?.Promotion;
            bool isSubscription = session.ShoppingCart.Type == ShoppingCartType.Subscription;
            // cart_was_modified here comes from the cart's PickupRecommendationsSelected. The
            // message carries timestamp and local_timestamp as two separate DateTime.Now reads.
            var reconcileRequest = new
            {
                method_name = "PickupReconcile",
                correlation_token = Guid.NewGuid(),
                is_subscription = isSubscription,
                blocklisted = session.ShoppingCart.Blocklisted,
                email = session.ShoppingCart.Email,
                engine_version = macroService["EngineVersion"],
                product_version = macroService["ProductVersion"],
                store_number = int.Parse(session.StoreNumber),
                reference_number = referenceNumber,
                cart_was_modified = shoppingCart.PickupRecommendationsSelected,
                timestamp = DateTime.Now,
                credit_card_data = ProxyMessageHelper.GetCreditCardData(session, true),
                local_timestamp = DateTime.Now,
                play_pass_prompt_accepted = session.ShoppingCart.PlayPassPromptAccepted,
                play_pass_points_earned = session.ShoppingCart.PlayPassPointsEarned,
                property_bag = session.ShoppingCart.PropertyBag,
                shopping_cart = ProxyMessageHelper.CreateShoppingCart(shoppingCart, promotion),
                customer_profile_number = customerProfileNumber
            };
            // The queued work follows the same counted pattern as Reconcile.
            ThreadPool.QueueUserWorkItem((_) =>
            {
                ErrorList errors = null;
                try
                {
                    Interlocked.Increment(ref m_working);
                    LogHelper.Instance.Log("Enqueue call to remote IMerchantServices.PickupReconcile, URL: {0}", KioskServicesProxy.Instance.Url);
                    errors = ServiceLocator.Instance.GetService<IQueueService>().Enqueue((byte)200, "PickupReconcile", reconcileRequest);
                }
                catch (Exception exception)
                {
                    LogHelper.Instance.Log("An unhandled exception was raised in MerchantServicesProxy.PickupReconcile.", exception);
                }
                finally
                {
                    try
                    {
                        ICallbackService service = ServiceLocator.Instance.GetService<ICallbackService>();
                        if ((callback != null) && (service != null))
                        {
                            RemoteServiceResult args = new RemoteServiceResult
                            {
                                Success = true
                            };
                            if (errors != null)
                            {
                                args.Errors.AddRange(errors);
                                args.Success = !args.Errors.ContainsError();
                            }
                            service.EnqueueCallback(new RemoteServiceCallbackEntry
                            {
                                Callback = callback,
                                Result = args,
                                Message = "Invoking callback from MerchantServicesProxy.PickupReconcile."
                            });
                        }
                    }
                    finally
                    {
                        Interlocked.Decrement(ref m_working);
                    }
                }
            });
        }

        #region Properties

        /// <summary>
        /// Each access reads or writes the Merchant Services section of the machine settings store,
        /// so a change takes effect on the next call with no restart. No default is passed here,
        /// unlike ResvAuthLiveCall and GCLiveCall, which default to true.
        /// </summary>
        public bool LiveCall
        {
            get
            {
                return ServiceLocator.Instance.GetService<IMachineSettingsStore>().GetValue<bool>("Remote Services\\Merchant Services", "LiveCall");
            }
            set
            {
                ServiceLocator.Instance.GetService<IMachineSettingsStore>().SetValue<bool>("Remote Services\\Merchant Services", "LiveCall", value);
            }
        }

        /// <summary>
        /// Lives in the Reservation Auth Services section and defaults to true. It only affects
        /// ReservationAuthorize.
        /// </summary>
        public bool ResvAuthLiveCall
        {
            get
            {
                return ServiceLocator.Instance.GetService<IMachineSettingsStore>().GetValue<bool>("Remote Services\\Reservation Auth Services", "LiveCall", true);
            }
            set
            {
                ServiceLocator.Instance.GetService<IMachineSettingsStore>().SetValue<bool>("Remote Services\\Reservation Auth Services", "LiveCall", value);
            }
        }

        /// <summary>
        /// The stored key is "SimulateServerBusyFailure", not the property name. The simulation
        /// branches of PreAuth, Authorize, PickupAuthorize and ValidatePickup read it.
        /// </summary>
        public bool SimulateServerBusyError
        {
            get
            {
                return ServiceLocator.Instance.GetService<IMachineSettingsStore>().GetValue<bool>("Remote Services\\Merchant Services", "SimulateServerBusyFailure");
            }
            set
            {
                ServiceLocator.Instance.GetService<IMachineSettingsStore>().SetValue<bool>("Remote Services\\Merchant Services", "SimulateServerBusyFailure", value);
            }
        }

        /// <summary>
        /// Reservation Auth Services counterpart of the busy flag, read only by
        /// ReservationAuthorize's simulation.
        /// </summary>
        public bool ResvAuthSimulateServerBusyError
        {
            get
            {
                return ServiceLocator.Instance.GetService<IMachineSettingsStore>().GetValue<bool>("Remote Services\\Reservation Auth Services", "SimulateServerBusyFailure");
            }
            set
            {
                ServiceLocator.Instance.GetService<IMachineSettingsStore>().SetValue<bool>("Remote Services\\Reservation Auth Services", "SimulateServerBusyFailure", value);
            }
        }

        /// <summary>
        /// The stored key is "SimulateCommunicationFailure", in the singular. A maintainer editing
        /// settings directly must use that spelling.
        /// </summary>
        public bool SimulateCommunicationsFailure
        {
            get
            {
                return ServiceLocator.Instance.GetService<IMachineSettingsStore>().GetValue<bool>("Remote Services\\Merchant Services", "SimulateCommunicationFailure");
            }
            set
            {
                ServiceLocator.Instance.GetService<IMachineSettingsStore>().SetValue<bool>("Remote Services\\Merchant Services", "SimulateCommunicationFailure", value);
            }
        }

        /// <summary>
        /// Reservation Auth Services counterpart of the communications flag, read only by
        /// ReservationAuthorize's simulation.
        /// </summary>
        public bool ResvAuthSimulateCommunicationsFailure
        {
            get
            {
                return ServiceLocator.Instance.GetService<IMachineSettingsStore>().GetValue<bool>("Remote Services\\Reservation Auth Services", "SimulateCommunicationFailure");
            }
            set
            {
                ServiceLocator.Instance.GetService<IMachineSettingsStore>().SetValue<bool>("Remote Services\\Reservation Auth Services", "SimulateCommunicationFailure", value);
            }
        }

        /// <summary>
        /// Simulated outcome used by Authorize, PickupAuthorize and ValidatePickup. Approved makes
        /// those simulations succeed, and any other value fails with its name as the response.
        /// </summary>
        public AuthorizeResponse AuthorizeResponse
        {
            get
            {
                return ServiceLocator.Instance.GetService<IMachineSettingsStore>().GetValue<AuthorizeResponse>("Remote Services\\Merchant Services", "AuthorizeResponse");
            }
            set
            {
                ServiceLocator.Instance.GetService<IMachineSettingsStore>().SetValue<AuthorizeResponse>("Remote Services\\Merchant Services", "AuthorizeResponse", value);
            }
        }

        /// <summary>
        /// Simulated outcome for ReservationAuthorize only, kept separately under Reservation Auth
        /// Services.
        /// </summary>
        public AuthorizeResponse ResvAuthAuthorizeResponse
        {
            get
            {
                return ServiceLocator.Instance.GetService<IMachineSettingsStore>().GetValue<AuthorizeResponse>("Remote Services\\Reservation Auth Services", "AuthorizeResponse");
            }
            set
            {
                ServiceLocator.Instance.GetService<IMachineSettingsStore>().SetValue<AuthorizeResponse>("Remote Services\\Reservation Auth Services", "AuthorizeResponse", value);
            }
        }

        /// <summary>
        /// Settings-backed flag that defaults to true when not stored.
        /// </summary>
        public bool EnableOfflineBadCardList
        {
            get
            {
                return ServiceLocator.Instance.GetService<IMachineSettingsStore>().GetValue<bool>("Remote Services\\Merchant Services", "EnableOfflineBadCardList", true);
            }
            set
            {
                ServiceLocator.Instance.GetService<IMachineSettingsStore>().SetValue<bool>("Remote Services\\Merchant Services", "EnableOfflineBadCardList", value);
            }
        }

        /// <summary>
        /// This and the following string properties are the customer-profile values returned by
        /// successful simulations. The strings default to empty when not stored.
        /// </summary>
        public bool HasCustomerProfile
        {
            get
            {
                return ServiceLocator.Instance.GetService<IMachineSettingsStore>().GetValue<bool>("Remote Services\\Merchant Services", "HasCustomerProfile");
            }
            set
            {
                ServiceLocator.Instance.GetService<IMachineSettingsStore>().SetValue<bool>("Remote Services\\Merchant Services", "HasCustomerProfile", value);
            }
        }

        public bool IsRBI
        {
            get
            {
                return ServiceLocator.Instance.GetService<IMachineSettingsStore>().GetValue<bool>("Remote Services\\Merchant Services", "IsRBI");
            }
            set
            {
                ServiceLocator.Instance.GetService<IMachineSettingsStore>().SetValue<bool>("Remote Services\\Merchant Services", "IsRBI", value);
            }
        }

        public string AccountNumber
        {
            get
            {
                return ServiceLocator.Instance.GetService<IMachineSettingsStore>().GetValue<string>("Remote Services\\Merchant Services", "AccountNumber", string.Empty);
            }
            set
            {
                ServiceLocator.Instance.GetService<IMachineSettingsStore>().SetValue<string>("Remote Services\\Merchant Services", "AccountNumber", value);
            }
        }

        /// <summary>
        /// Stands in as reference_number in simulations. ValidatePickup also converts it with
        /// Convert.ToInt64 to set the cart's reference number, so it must be numeric or empty.
        /// </summary>
        public string TransactionId
        {
            get
            {
                return ServiceLocator.Instance.GetService<IMachineSettingsStore>().GetValue<string>("Remote Services\\Merchant Services", "TransactionId", string.Empty);
            }
            set
            {
                ServiceLocator.Instance.GetService<IMachineSettingsStore>().SetValue<string>("Remote Services\\Merchant Services", "TransactionId", value);
            }
        }

        public string CPAccountNumber
        {
            get
            {
                return ServiceLocator.Instance.GetService<IMachineSettingsStore>().GetValue<string>("Remote Services\\Merchant Services", "CPAccountNumber", string.Empty);
            }
            set
            {
                ServiceLocator.Instance.GetService<IMachineSettingsStore>().SetValue<string>("Remote Services\\Merchant Services", "CPAccountNumber", value);
            }
        }

        public string CPFirstName
        {
            get
            {
                return ServiceLocator.Instance.GetService<IMachineSettingsStore>().GetValue<string>("Remote Services\\Merchant Services", "CPFirstName", string.Empty);
            }
            set
            {
                ServiceLocator.Instance.GetService<IMachineSettingsStore>().SetValue<string>("Remote Services\\Merchant Services", "CPFirstName", value);
            }
        }

        public string CPLastName
        {
            get
            {
                return ServiceLocator.Instance.GetService<IMachineSettingsStore>().GetValue<string>("Remote Services\\Merchant Services", "CPLastName", string.Empty);
            }
            set
            {
                ServiceLocator.Instance.GetService<IMachineSettingsStore>().SetValue<string>("Remote Services\\Merchant Services", "CPLastName", value);
            }
        }

        public string EmailAddress
        {
            get
            {
                return ServiceLocator.Instance.GetService<IMachineSettingsStore>().GetValue<string>("Remote Services\\Merchant Services", "EmailAddress", string.Empty);
            }
            set
            {
                ServiceLocator.Instance.GetService<IMachineSettingsStore>().SetValue<string>("Remote Services\\Merchant Services", "EmailAddress", value);
            }
        }

        public ConfirmationStatus ConfirmationStatus
        {
            get
            {
                return ServiceLocator.Instance.GetService<IMachineSettingsStore>().GetValue<ConfirmationStatus>("Remote Services\\Merchant Services", "ConfirmationStatus");
            }
            set
            {
                ServiceLocator.Instance.GetService<IMachineSettingsStore>().SetValue<ConfirmationStatus>("Remote Services\\Merchant Services", "ConfirmationStatus", value);
            }
        }

        /// <summary>
        /// Gift-card live flag, defaulting to true, checked only when Authorize runs with the
        /// gift-card type.
        /// </summary>
        public bool GCLiveCall
        {
            get
            {
                return ServiceLocator.Instance.GetService<IMachineSettingsStore>().GetValue<bool>("Remote Services\\Merchant Services", "GCLiveCall", true);
            }
            set
            {
                ServiceLocator.Instance.GetService<IMachineSettingsStore>().SetValue<bool>("Remote Services\\Merchant Services", "GCLiveCall", value);
            }
        }

        /// <summary>
        /// Gift-card simulation flags keep their own keys, so card and gift-card failures can be
        /// simulated independently.
        /// </summary>
        public bool GCSimulateCommunicationsFailure
        {
            get
            {
                return ServiceLocator.Instance.GetService<IMachineSettingsStore>().GetValue<bool>("Remote Services\\Merchant Services", "GCSimulateCommunicationFailure");
            }
            set
            {
                ServiceLocator.Instance.GetService<IMachineSettingsStore>().SetValue<bool>("Remote Services\\Merchant Services", "GCSimulateCommunicationFailure", value);
            }
        }

        public bool GCSimulateServerBusyError
        {
            get
            {
                return ServiceLocator.Instance.GetService<IMachineSettingsStore>().GetValue<bool>("Remote Services\\Merchant Services", "GCSimulateServerBusyFailure");
            }
            set
            {
                ServiceLocator.Instance.GetService<IMachineSettingsStore>().SetValue<bool>("Remote Services\\Merchant Services", "GCSimulateServerBusyFailure", value);
            }
        }

        /// <summary>
        /// Simulated gift-card outcome. Only Approved makes a gift-card simulation succeed.
        /// </summary>
        public GCAuthorizeResponse GCAuthorizeResponse
        {
            get
            {
                return ServiceLocator.Instance.GetService<IMachineSettingsStore>().GetValue<GCAuthorizeResponse>("Remote Services\\Merchant Services", "GCAuthorizeResponse");
            }
            set
            {
                ServiceLocator.Instance.GetService<IMachineSettingsStore>().SetValue<GCAuthorizeResponse>("Remote Services\\Merchant Services", "GCAuthorizeResponse", value);
            }
        }

        /// <summary>
        /// This and the next properties describe the simulated gift card copied into the result
        /// when the gift-card simulation succeeds.
        /// </summary>
        public bool Exists
        {
            get
            {
                return ServiceLocator.Instance.GetService<IMachineSettingsStore>().GetValue<bool>("Remote Services\\Merchant Services", "Exists");
            }
            set
            {
                ServiceLocator.Instance.GetService<IMachineSettingsStore>().SetValue<bool>("Remote Services\\Merchant Services", "Exists", value);
            }
        }

        public GiftCardStatus GCStatusType
        {
            get
            {
                return ServiceLocator.Instance.GetService<IMachineSettingsStore>().GetValue<GiftCardStatus>("Remote Services\\Merchant Services", "GCStatusType");
            }
            set
            {
                ServiceLocator.Instance.GetService<IMachineSettingsStore>().SetValue<GiftCardStatus>("Remote Services\\Merchant Services", "GCStatusType", value);
            }
        }

        /// <summary>
        /// Kept as text and parsed with decimal.TryParse when used. The default is "0.00".
        /// </summary>
        public string Balance
        {
            get
            {
                return ServiceLocator.Instance.GetService<IMachineSettingsStore>().GetValue<string>("Remote Services\\Merchant Services", "Balance", "0.00");
            }
            set
            {
                ServiceLocator.Instance.GetService<IMachineSettingsStore>().SetValue<string>("Remote Services\\Merchant Services", "Balance", value);
            }
        }

        /// <summary>
        /// Defaults to 2 when no value is stored. MaxGames has no explicit default.
        /// </summary>
        public int MaxDiscs
        {
            get
            {
                return ServiceLocator.Instance.GetService<IMachineSettingsStore>().GetValue<int>("Remote Services\\Merchant Services", "MaxDiscs", 2);
            }
            set
            {
                ServiceLocator.Instance.GetService<IMachineSettingsStore>().SetValue<int>("Remote Services\\Merchant Services", "MaxDiscs", value);
            }
        }

        public int MaxGames
        {
            get
            {
                return ServiceLocator.Instance.GetService<IMachineSettingsStore>().GetValue<int>("Remote Services\\Merchant Services", "MaxGames");
            }
            set
            {
                ServiceLocator.Instance.GetService<IMachineSettingsStore>().SetValue<int>("Remote Services\\Merchant Services", "MaxGames", value);
            }
        }

        /// <summary>
        /// Comma-separated reference numbers that the ValidatePickup simulation reports as
        /// cancelled. Pieces that are not numbers are ignored.
        /// </summary>
        public string CancelledReservations
        {
            get
            {
                return ServiceLocator.Instance.GetService<IMachineSettingsStore>().GetValue<string>("Remote Services\\Merchant Services", "CancelledReservations", string.Empty);
            }
            set
            {
                ServiceLocator.Instance.GetService<IMachineSettingsStore>().SetValue<string>("Remote Services\\Merchant Services", "CancelledReservations", value);
            }
        }

        /// <summary>
        /// Comma-separated reference numbers that the ValidatePickup simulation excludes from
        /// validated_reservations. They are compared as exact strings.
        /// </summary>
        public string InvalidReservations
        {
            get
            {
                return ServiceLocator.Instance.GetService<IMachineSettingsStore>().GetValue<string>("Remote Services\\Merchant Services", "InvalidReservations", string.Empty);
            }
            set
            {
                ServiceLocator.Instance.GetService<IMachineSettingsStore>().SetValue<string>("Remote Services\\Merchant Services", "InvalidReservations", value);
            }
        }

        /// <summary>
        /// JSON text of transaction entities that the ValidatePickup simulation adds to the
        /// session. It is skipped when empty or whitespace.
        /// </summary>
        public string TransactionEntities
        {
            get
            {
                return ServiceLocator.Instance.GetService<IMachineSettingsStore>().GetValue<string>("Remote Services\\Merchant Services", "TransactionEntities", string.Empty);
            }
            set
            {
                ServiceLocator.Instance.GetService<IMachineSettingsStore>().SetValue<string>("Remote Services\\Merchant Services", "TransactionEntities", value);
            }
        }


        #endregion

        #region Constructors

        /// <summary>
        /// Private, so the class cannot be created with new from outside. Callers go through
        /// Instance.
        /// </summary>
        private MerchantServicesProxy()
        {
        }

        #endregion
        /// <summary>
        /// Overloads for the typed authorize result and for a property bag. Each short form passes
        /// defaultToNA false, so a missing track data leaves null names.
        /// </summary>
        private void PopulateFirstNameAndLastNameFromTrackData(IAuthorizeResult authorizeResult, ITrackData trackData)
        {
            PopulateFirstNameAndLastNameFromTrackData(authorizeResult, trackData, defaultToNA: false);
        }
        private void PopulateFirstNameAndLastNameFromTrackData(IAuthorizeResult authorizeResult, ITrackData trackData, bool defaultToNA)
        {
            // Both operands of & are always evaluated. "NA" appears only when trackData is null
            // and defaultToNA is true. Otherwise the null-conditional yields the track-data name,
            // or null when trackData is null.
            authorizeResult.FirstName = trackData == null & defaultToNA ? "NA" : trackData?.FirstName;
            authorizeResult.LastName = trackData == null & defaultToNA ? "NA" : trackData?.LastName;
        }
        private void PopulateFirstNameAndLastNameFromTrackData(RemoteServiceResult result, ITrackData trackData)
        {
            PopulateFirstNameAndLastNameFromTrackData(result, trackData, defaultToNA: false);
        }
        /// <summary>
        /// Same rule written into the first_name and last_name keys. Callers that later read a
        /// customer profile overwrite first_name afterwards.
        /// </summary>
        private void PopulateFirstNameAndLastNameFromTrackData(RemoteServiceResult result, ITrackData trackData, bool defaultToNA)
        {
            result.Properties["first_name"] = trackData == null & defaultToNA ? "NA" : trackData?.FirstName;
            result.Properties["last_name"] = trackData == null & defaultToNA ? "NA" : trackData?.LastName;
        }
    }
}
