/*
 * Registers a marketing service in the service locator and runs two kiosk client service calls,
 * email confirmation and kiosk opt-in, off the caller's thread. Each call queues a thread-pool
 * work item that makes the remote call and builds a RemoteServiceResult. The work item then hands
 * that result to ICallbackService instead of calling the caller back directly. The public
 * SendEmailConfirm wraps the caller's callback, so the raw result's property bag is mapped into an
 * EmailConfirmResult by GetEmailConfirmResult first. Both paths share the m_working counter, which
 * is changed only through Interlocked, and both catch and log exceptions from the remote call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Brarito.Core;
using Brarito.KioskEngine.ComponentModel;
using Brarito.KioskEngine.ComponentModel.KioskServices;
using Brarito.KioskEngine.Environment;
using Brarito.Rental.Model;
using Brarito.Rental.Model.KioskClientService;
using Brarito.Rental.Model.Personalization;
using Brarito.Rental.Model.Session;
using Error = Brarito.KioskEngine.ComponentModel.Error;

namespace Brarito.Rental.Services.Marketing
{
    /// <summary>
    /// Plain data carrier filled only by GetEmailConfirmResult; each property mirrors one key read
    /// from the remote result's property bag.
    /// </summary>
    public class EmailConfirmResult : IEmailConfirmResult
    {
        public bool Success { get; set; }
        public ErrorList Errors { get; set; }
        public string CustomerProfileNumber { get; set; }
        public string MobilePhoneNumber { get; set; }
        public bool PromptForPerks { get; set; }
        public bool PromptForEarlyId { get; set; }
        public bool TextClubEnabled { get; set; }
        /// <summary>
        /// Nullable because it is read as bool?; the sign-up flow tests it with == true, so null
        /// counts as not verified.
        /// </summary>
        public bool? EmailVerified { get; set; }
        /// <summary>
        /// Set last by GetEmailConfirmResult from the confirmation_status string, after the other
        /// properties are copied.
        /// </summary>
        public ConfirmationStatus ConfirmationStatus { get; set; }
    }

    public static class MarketingServicesExtensions
    {
        /// <summary>
        /// Each call constructs a new instance. The constructor is internal, so code outside this
        /// assembly reaches the service only through the locator.
        /// </summary>
        public static void AddMarketingServices(this ServiceLocator locator)
        {
            locator.AddService(typeof(IMarketingServices), new MarketingServices());
        }
    }

    internal class MarketingServices : IMarketingServices
    {
        /// <summary>
        /// The simulation settings of 030's marketing preference page, kept for it; this service always calls the
        /// kiosk client service.
        /// </summary>
        public bool LiveCall { get; set; } = true;
        public bool SimulateCommunicationsFailure { get; set; }
        public ConfirmationStatus ConfirmationStatusCode { get; set; }
        public string CustomerProfileNumber { get; set; }
        public string MobilePhoneNumber { get; set; }
        public bool? EmailVerified { get; set; }
        public bool PromptForPerks { get; set; }
        public bool PromptForEarlyId { get; set; }
        public bool TextClubEnabled { get; set; }

        /// <summary>
        /// Wraps the raw remote result into an IEmailConfirmResult before the caller sees it; that
        /// wrapper may be null if mapping throws.
        /// </summary>
        public void SendEmailConfirm(long kioskId, string emailAddress, string accountNumber, SendEmailConfirmCallback completeCallback)
        {
            // The mapping runs inside the wrapped callback, so it happens after the remote call
            // has finished. completeCallback receives either the mapped result or null.
            SendEmailConfirm( kioskId,  emailAddress,  accountNumber,
                result => completeCallback(GetEmailConfirmResult(result)));
        }

        public void KioskOptIn(long kioskId, List<IOptInItem> optInItems, RemoteServiceCallback callback)
        {
            ServiceLocator.Instance.GetService<IRentalSessionService>()?.GetCurrentSession();
            // Runs on the thread pool; the callback is queued through ICallbackService, not called
            // on this thread.
            ThreadPool.QueueUserWorkItem(o =>
            {
                // Counted before the try, so every path through the finally below pairs this
                // increment with one decrement.
                Interlocked.Increment(ref m_working);
                ErrorList errorList = null;
                bool failed = false;
                try
                {
                    // Items without OptInMethodData are dropped; if none remain, no remote call is
                    // made and a U001 error is reported.
                    var sendItems = (optInItems ?? new List<IOptInItem>()).Where(x => !string.IsNullOrEmpty(x.OptInMethodData));
                    // sendItems is a lazy LINQ query. Any evaluates the filter here, and the
                    // remote call enumerates it again when it reads the items.
                    if (sendItems.Any())
                    {
                        // The returned list decides Success below; a null list leaves Success at
                        // true.
                        errorList = KCSPerformKioskOptInApiCall(kioskId, sendItems);
                    }
                    else
                    {
                        // A null list reports 0 items.
                        errorList = new ErrorList { Error.NewError("U001", "No Valid Optins To Send", (optInItems?.Count() ?? 0) + " items were missing OptInMethodData") };
                    }                 
                }
                catch (Exception ex)
                {
                    // After an exception errorList stays null and the callback reports failure.
                    failed = true;
                    LogHelper.Instance.Log("An unhandled exception was raised in PromotionServices.KioskOptIn.", ex);
                }
                finally
                {
                    try
                    {
                        // With no callback or no callback service, the result is dropped and
                        // nothing is reported, but the counter is still decremented.
                        if (callback != null)
                        {
                            var service = ServiceLocator.Instance.GetService<ICallbackService>();
                            if (service != null)
                            {
                                // Starts from the exception flag: false after a catch, true
                                // otherwise, until the error list overrides it.
                                RemoteServiceResult result = new RemoteServiceResult {Success = !failed};
                                if (errorList != null)
                                {
                                    result.Errors.AddRange(errorList);
                                    // Success follows the merged errors, so entries that
                                    // ContainsError does not count as errors leave it true.
                                    result.Success = !result.Errors.ContainsError();
                                }
                                // The entry carries the caller's callback and the result; the
                                // callback runs when the callback service processes its queue, not
                                // here.
                                service.EnqueueCallback(new RemoteServiceCallbackEntry()
                                {
                                    Callback = callback,
                                    Result = result,
                                    Message = "Invoking callback from PromotionServices.KioskOptIn."
                                });
                            }

                        }
                    }
                    finally
                    {
                        // m_working counts requests in progress; the decrement is in an inner
                        // finally so it happens even if queuing the callback throws.
                        Interlocked.Decrement(ref m_working);
                    }
                }
            });
        }

        /// <summary>
        /// Callers build opt-in items only through IOptInItem, because the concrete type is
        /// private. The fields are filled in by the caller afterwards.
        /// </summary>
        public IOptInItem NewOptInItem()
        {
            return new OptInItem();
        }

        private class OptInItem : IOptInItem
        {
            public long ItemId { get; set; }
            public KioskOptIntItemType Item_Type { get; set; }
            public OptInMethodType OptInMethodType { get; set; }
            public string OptInMethodData { get; set; }
            public string TemplateName { get; set; }
            public string CampaignName { get; set; }
        }

        /// <summary>
        /// Counts work items in progress across both SendEmailConfirm and KioskOptIn; it is changed
        /// from pool threads, hence Interlocked.
        /// </summary>
        private int m_working;

        internal MarketingServices()
        {
        }
        /// <summary>
        /// Returns null if any property read throws, so the callback passed to SendEmailConfirm can
        /// receive null.
        /// </summary>
        private IEmailConfirmResult GetEmailConfirmResult(IRemoteServiceResult result)
        {
            try
            {
                EmailConfirmResult emailConfirmResult = new EmailConfirmResult
                {
                    Success = result.Success,
                    Errors = result.Errors,
                    CustomerProfileNumber = result.GetProperty<string>("customer_profile_number"),
                    MobilePhoneNumber = result.GetProperty<string>("mobile_phone_number"),
                    PromptForPerks = result.GetProperty<bool>("prompt_for_perks"),
                    PromptForEarlyId = result.GetProperty<bool>("prompt_for_early_id"),
                    TextClubEnabled = result.GetProperty<bool>("text_club_enabled"),
                    EmailVerified = result.GetProperty<bool?>("email_verified")
                };

                ConfirmationStatus confirmationStatus = ConfirmationStatus.Unknown;
                // TryParse is case-sensitive here. For example, "Existing" parses but "existing"
                // does not, and a null or empty string fails; any failure leaves Unknown. A
                // numeric string parses even if no enum member has that value.
                if (Enum.TryParse(result.GetProperty<string>("confirmation_status"), out ConfirmationStatus status))
                {
                    confirmationStatus = status;
                }

                // None is treated the same as a missing or unparseable status, so consumers only
                // need to handle Unknown.
                if (confirmationStatus == ConfirmationStatus.None)
                {
                    confirmationStatus = ConfirmationStatus.Unknown;
                }
                emailConfirmResult.ConfirmationStatus = confirmationStatus;

                return emailConfirmResult;
            }
            catch (Exception ex)
            {
                // Any property read or conversion that throws ends here. The failure is logged and
                // null is returned instead of a partial result.
                LogHelper.Instance.LogException("Unhandled Exception processing Email result",ex);
                return null;
            }
        }

        private void SendEmailConfirm(long kioskId, string emailAddress, string accountNumber, RemoteServiceCallback completeCallback)
        {
            ServiceLocator.Instance.GetService<IRentalSessionService>()?.GetCurrentSession();
            // Queued to the thread pool, so the caller returns at once and the result arrives only
            // through the queued callback.
            ThreadPool.QueueUserWorkItem(o =>
            {
                RemoteServiceResult result = new RemoteServiceResult();
                // Set before the call, so even a failed request reports is_online as true.
                result.Properties["is_online"] = true;
                // The timer wraps the whole try/finally, so Elapsed is read before it is disposed
                // and covers the remote call.
                using (var timer = new ExecutionTimer())
                {
                    try
                    {
                        // The increment sits inside try while the decrement is in finally; if the
                        // increment could throw, the count would drop.
                        Interlocked.Increment(ref m_working);
                        // Exceptions from the remote call or the service lookup are caught below.
                        // The result then has only is_online and no errors.
                        IRemoteServiceResult kcsResult = KCSPerformEmailConfirmationApiCall(kioskId, emailAddress, accountNumber);
                        result.Success = kcsResult.Success;
                        // Copies every remote property next to is_online, so GetEmailConfirmResult
                        // can read them by key.
                        foreach (KeyValuePair<string, object> nextResult in kcsResult.Properties)
                        {
                            ((ICollection<KeyValuePair<string, object>>)result.Properties).Add(nextResult);
                        }

                        // The remote error list may be null; without this guard AddRange would
                        // receive null.
                        if (kcsResult.Errors != null)
                        {
                            result.Errors.AddRange(kcsResult.Errors);
                        }
                    }
                    catch (Exception ex)
                    {
                        // squelch everything
                        LogHelper.Instance.Log("An unhandled exception was raised in BaseMarketingServices.SendLiveCall.", ex);
                    }
                    finally
                    {
                        try
                        {
                            // After an exception, Success keeps its default and ExecutionTime
                            // still covers the failed attempt.
                            result.ExecutionTime = timer.Elapsed;
                            // Queued on both the success path and the exception path, so the
                            // caller's callback receives a result in either case once the callback
                            // service runs it.
                            ServiceLocator.Instance.GetService<ICallbackService>().EnqueueCallback(new RemoteServiceCallbackEntry()
                            {
                                Callback = completeCallback,
                                Result = result,
                                Message = "Invoking completeCallback from BaseMarketingServices.SendLiveCall."
                            });
                        }
                        finally
                        {
                            Interlocked.Decrement(ref m_working);
                        }
                    }
                }
            });
        }

        /// <summary>
        /// Logs the configured base URL and then calls the kiosk client's marketing API
        /// synchronously. Any exception propagates to the worker's catch in SendEmailConfirm.
        /// </summary>
        private IRemoteServiceResult KCSPerformEmailConfirmationApiCall(long kioskId, string emailAddress, string accountNumber)
        {
            LogHelper.Instance.Log("Live call to KioskClientService EmailConfirmation, URL: {0}",
                ServiceLocator.Instance.GetService<IConfiguration>().KioskClientServiceBaseUrl);
            var kcs = ServiceLocator.Instance.GetService<IKioskClientService>();
            return kcs.Marketing.EmailConfirmation(kioskId, emailAddress, accountNumber);
        }

        /// <summary>
        /// Same pattern as the email call: log the base URL, then call KioskOptIn with the lazy
        /// item query. The returned ErrorList becomes the callback's errors.
        /// </summary>
        private ErrorList KCSPerformKioskOptInApiCall(long kioskId, IEnumerable<IOptInItem> optInItems)
        {
            LogHelper.Instance.Log("Live call to KioskClientService KioskOptIn, URL: {0}",
                ServiceLocator.Instance.GetService<IConfiguration>().KioskClientServiceBaseUrl);
            var kcs = ServiceLocator.Instance.GetService<IKioskClientService>();
            return kcs.Marketing.KioskOptIn(kioskId, optInItems);
        }
        
    }
}
