/*
 * Sends customer account updates to the kiosk client service on thread-pool threads, either live
 * or queued, and also sets the selected promo on the personalization session and exposes
 * configuration flags. UpdateAccount stores the caller's callback in a field, then a worker builds
 * a RemoteServiceResult and hands it to the callback service together with
 * ProcessUpdateAccountResult. That method turns the result into an UpdateAccountResult with a
 * localized error message and passes it to the stored callback. Workers share only the stored
 * callback and a running-work counter.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Brarito.Core;
using Brarito.KioskEngine.ComponentModel;
using C = Brarito.Rental.Services.Configuration.Configuration;
using S = Brarito.Rental.Services.Session.Session;
using M = Brarito.Rental.Model;
using R = Brarito.Rental.Model.Personalization;
using Brarito.Rental.Model.KioskClientService;
using Brarito.Rental.Model.Personalization;
using System.Security;
using Brarito.KioskEngine.Environment;
using Brarito.KioskEngine.ComponentModel.KioskServices;
using System.Collections;
using Brarito.Rental.UI.Properties;
using System.Windows;
namespace Brarito.Rental.Services.Personalization
{
    public class PersonalizationService : IPersonalizationService
    {
        /// <summary>
        /// Holds the callback from the most recent UpdateAccount call; ProcessUpdateAccountResult
        /// invokes whichever callback is stored when a result arrives, so a second call made before
        /// the first completes replaces the first caller's callback.
        /// </summary>
        private System.Action<IUpdateAccountResult> _updateAccountResultCallback;
        #region MultiThreading

        /// <summary>
        /// Number of account-update workers running; each worker increments it on entry and
        /// decrements it in a nested finally, so the count drops even if building or enqueueing the
        /// callback throws. Changed only through Interlocked because workers run on thread-pool
        /// threads.
        /// </summary>
        private int m_working = 0;
        #endregion

        #region PersonalizationProxyImpl
        /// <summary>
        /// False when no configuration instance exists.
        /// </summary>
        public bool IsEarlyIdEnabled => Configuration.Configuration.Instance?.EarlyIdEnabled ?? false;
        public bool IsLoyaltyEnabled => Configuration.Configuration.Instance?.LoyaltyEnabled ?? false;

        public void SetSelectedPromo(string promoCode)
        {
            // Does nothing when there is no session or no personalization session, so the promo
            // code is not kept anywhere in that case.
            var currentPersonalizationSession = S.Instance?.PersonalizationSession;

            if (currentPersonalizationSession != null)
            {
                currentPersonalizationSession.SelectedPromo = promoCode;
            }
        }

        public void ClearSelectedPromo()
        {
            var currentPersonalizationSession = S.Instance?.PersonalizationSession;

            if (currentPersonalizationSession != null)
            {
                currentPersonalizationSession.SelectedPromo = null;
            }
        }

        public void UpdateAccount(string customerProfileNumber, string emailAddress, string phoneNumber, SecureString pin, bool punchcardOptIn, bool textClubOptIn, Action<IUpdateAccountResult> resultCallback, bool queued = false, AccountSourceType source = AccountSourceType.NonEarlyId)
        {
            _updateAccountResultCallback = resultCallback;

            // A missing store manager yields kiosk id 0 instead of an error.
            var kioskId = (int)(ServiceLocator.Instance.GetService<M.IStoreManager>()?.KioskId ?? 0);
            // Neither path calls this directly; each hands it, with its result, to the callback
            // service.
            RemoteServiceCallback callback = new RemoteServiceCallback(ProcessUpdateAccountResult);

            // Queued: the request is submitted with its queue flag set, and success means only
            // that submission did not throw. Live: the response is parsed for profile data and
            // error codes.
            if (queued)
            {
                QueueAccountUpdate(kioskId,
                                   customerProfileNumber,
                                   emailAddress,
                                   phoneNumber,
                                   pin,
                                   punchcardOptIn,
                                   textClubOptIn,
                                   callback,
                                   source);
            }
            else
            {
                PerformLiveAccountUpdate(kioskId, customerProfileNumber, emailAddress, phoneNumber, pin, punchcardOptIn, textClubOptIn, callback, source);
            }
        }

        private void PerformLiveAccountUpdate(int kioskId,
                                              string customerProfileNumber,
                                              string emailAddress,
                                              string phoneNumber,
                                              SecureString pin,
                                              bool punchcardOptIn,
                                              bool textClubOptIn,
                                              RemoteServiceCallback completeCallback,
                                              AccountSourceType source)
        {
            // The async lambda runs as a fire-and-forget work item, so this method returns at once
            // and the outcome reaches the caller only through the callback.
            ThreadPool.QueueUserWorkItem(async (o) =>
            {
                RemoteServiceResult result = new RemoteServiceResult();
                // Assumed online until the stand-alone branch clears it.
                result.Properties["is_online"] = true;
                using (ExecutionTimer executionTimer = new ExecutionTimer())
                {
                    try
                    {
                        Interlocked.Increment(ref m_working);
                        if (!ServiceLocator.Instance.GetService<Brarito.Core.IStoreServices>().IsStandAlone)
                        {
                            Guid id = Guid.NewGuid();
                            string sKCSURL = ServiceLocator.Instance.GetService<Model.IConfiguration>().KioskClientServiceBaseUrl;
                            LogHelper.Instance.Log("Live call to remote IPersonalization.UpdateAccount, URL: " + sKCSURL);
                            IMacroService macroService = ServiceLocator.Instance.GetService<IMacroService>();
                            // The last argument false marks a live request (QueueAccountUpdate
                            // passes true). If the returned object is not a Task of a dictionary,
                            // the cast throws and the catch records OtherAccountUpdateError.
                            IDictionary<string, object> response = await (Task<IDictionary<string, object>>)ServiceLocator.Instance.GetService<IKioskClientService>().Loyalty.UpdateAccount(id, (long)kioskId, customerProfileNumber, emailAddress, phoneNumber, pin, punchcardOptIn, textClubOptIn, source, false);
                            // A missing Success key counts as failure; a value that is not a bool
                            // makes the cast throw, which leads to the catch.
                            result.Success = response.ContainsKey("Success") && (bool)response["Success"];
                            result.Properties["MobilePhoneNumber"] =
                                GetResponseValue(response, "MobilePhoneNumber", null)?.ToString();
                            result.Properties["CustomerProfileNumber"] =
                                GetResponseValue(response, "CustomerProfileNumber", null)?.ToString();                            

                            // TempPassword is added only when the response has that key, while the
                            // profile number and phone number are always written, possibly as
                            // null.
                            if (response.ContainsKey("TempPassword"))
                                result.Properties["TempPassword"] = GetResponseValue(response, "TempPassword", null)?.ToString();

                            if (response.ContainsKey("ServerName"))
                                result.Properties["server_name"] = response["ServerName"];

                            if (!result.Success)
                            {
                                // On failure, only the first entry of the Errors list decides the
                                // response code.
                                ArrayList errors = response.ContainsKey("Errors") ? response["Errors"] as ArrayList : null;
                                if (errors != null && errors.Count > 0)
                                {
                                    Dictionary<string, object> errorInfo = errors[0] as Dictionary<string, object>;
                                    if (errorInfo != null)
                                    {
                                        // Example: a Code that maps to no
                                        // UpdateAccountResponseErrors field gives null and falls
                                        // back to OtherAccountUpdateError. A missing Code key or a
                                        // non-string value throws and is caught, with the same
                                        // outcome.
                                        result.Properties["response"] = ResponseCodeAttribute.GetFieldsForResponseCode(typeof(UpdateAccountResponseErrors?), (string)errorInfo["Code"]) ?? UpdateAccountResponseErrors.OtherAccountUpdateError;
                                        // Returning leaves the lambda, but both finally blocks
                                        // still run, so the callback is still enqueued and the
                                        // counter is decremented.
                                        return;
                                    }
                                }
                                else
                                {
                                    // Reached when there is no Errors list or it is empty.
                                    result.Properties["response"] = UpdateAccountResponseErrors.OtherAccountUpdateError;
                                    return;
                                }
                            }
                        }
                        else
                        {
                            LogHelper.Instance.Log("In stand alone mode, skipping call to UpdateAccount.");
                            // Success is not set in this branch, so the StandAlone code is what
                            // ProcessUpdateAccountResult reads.
                            result.Properties["response"] = UpdateAccountResponseErrors.StandAlone;
                            result.Properties["is_online"] = false;
                        }
                    }
                    catch (Exception ex)
                    {
                        LogHelper.Instance.Log("An unhandled exception was raised in PersonalizationServicesProxy.UpdateAccount.", ex);
                        // Any failure in the lookup, the remote call or the parsing becomes the
                        // generic error code.
                        result.Properties["response"] = UpdateAccountResponseErrors.OtherAccountUpdateError;
                    }
                    finally
                    {
                        try
                        {
                            // Elapsed is read inside the using block, so it covers the whole
                            // attempt, including the remote call.
                            result.ExecutionTime = executionTimer.Elapsed;
                            // The stand-alone flag is read again here, so it reflects the mode at
                            // completion, not at the start.
                            result.Properties["stand_alone"] = ServiceLocator.Instance.GetService<Brarito.Core.IStoreServices>().IsStandAlone;
                            LogHelper.Instance.Log("IRemoteServiceResult: {0}", result?.ToObfuscatedString());
                            ICallbackService callbackService = ServiceLocator.Instance.GetService<ICallbackService>();
                            // Without a callback service the result is only logged and the
                            // caller's callback never runs.
                            if (callbackService != null)
                            {
                                callbackService.EnqueueCallback(new RemoteServiceCallbackEntry
                                {
                                    Callback = completeCallback,
                                    Result = result,
                                    Message = "Invoking completeCallback from PersonalizationServicesProxy.PerformLiveUpdateAccount."
                                });
                            }
                        }
                        finally
                        {
                            Interlocked.Decrement(ref m_working);
                        }
                    }

                }
            });
        }

        private void QueueAccountUpdate(int kioskId,
                                        string customerProfileNumber,
                                        string emailAddress,
                                        string phoneNumber,
                                        SecureString pin,
                                        bool punchcardOptIn,
                                        bool textClubOptIn,
                                        RemoteServiceCallback callback,
                                        AccountSourceType source)
        {
            ThreadPool.QueueUserWorkItem(async (o) =>
            {
                // Never assigned; a failed enqueue call is reported through enqueueFailed instead.
                ErrorList errors = null;
                bool enqueueFailed = false;
                try
                {
                    Interlocked.Increment(ref m_working);
                    Guid id = Guid.NewGuid();
                    string sKCSURL = Brarito.Core.ServiceLocator.Instance.GetService<Model.IConfiguration>().KioskClientServiceBaseUrl;
                    LogHelper.Instance.Log("Enqueue call to remote IPersonalizationServices.QueueAccountUpdate, URL: " + sKCSURL);
                    ServiceLocator ServiceLocator = ServiceLocator.Instance;
                    Model.KioskClientService.IKioskClientService KCSvc = ServiceLocator.GetService<Model.KioskClientService.IKioskClientService>();
                    // The response is discarded, so success depends only on whether the call
                    // completed without throwing; true marks the request as queued.
                    await (Task<IDictionary<string, object>>)KCSvc.Loyalty.UpdateAccount(id, (long)kioskId, customerProfileNumber, emailAddress, phoneNumber, pin, punchcardOptIn, textClubOptIn, source, true);
                }
                catch (Exception ex)
                {
                    LogHelper.Instance.Log("An unhandled exception was raised in PersonalizationServicesProxy.QueueAccountUpdate.", ex);
                    enqueueFailed = true;
                }
                finally
                {
                    //ACK back to the sender.
                    try
                    {
                        ICallbackService callbackService = ServiceLocator.Instance.GetService<ICallbackService>();

                        // No result is produced when either the callback or the callback service
                        // is missing.
                        if (callback != null && callbackService != null)
                        {
                            // Example: a call that threw gives Success false with
                            // OtherAccountUpdateError; a call that returned gives Success true
                            // with no response property, so ProcessUpdateAccountResult reads
                            // profile properties that this path never sets.
                            RemoteServiceResult newResult = new RemoteServiceResult() { Success = !enqueueFailed };
                            if (enqueueFailed)
                                newResult.Properties["response"] = UpdateAccountResponseErrors.OtherAccountUpdateError;
                            if (errors != null)
                            {
                                newResult.Errors.AddRange(errors);
                                newResult.Success = !newResult.Errors.ContainsError();
                            }

                            callbackService.EnqueueCallback(new RemoteServiceCallbackEntry
                            {
                                Callback = callback,
                                Result = newResult,
                                Message = "Invoking callback from PersonalizationServicesProxy.QueueAccountUpdate."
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
        #endregion
        /// <summary>
        /// Receives the result from either worker via the callback service. The response error
        /// starts as Null and remote errors are passed through unchanged.
        /// </summary>
        private void ProcessUpdateAccountResult(IRemoteServiceResult result)
        {
            var updateAccountResult = new UpdateAccountResult
            {
                Success = result.Success,
                UpdateAccountResponseError = UpdateAccountResponseErrors.Null,
                RemoteServiceErrors = result.Errors
            };
            // A failure without a "response" property falls to the else branch and copies profile
            // fields, which may be null.
            if (!result.Success && result.Properties.ContainsKey("response") && result.Properties["response"] is UpdateAccountResponseErrors)
            {
                var errorType = (UpdateAccountResponseErrors)result.Properties["response"];
                updateAccountResult.UpdateAccountResponseError = errorType;
                // InvalidLoyaltyId gets its own message; StandAlone and every other code share the
                // UPA0002 message.
                switch (errorType)
                {
                    case UpdateAccountResponseErrors.InvalidLoyaltyId:
                        updateAccountResult.ErrorMessage = Resources.personalization_service_error_UPA0001;
                        break;
                    case UpdateAccountResponseErrors.StandAlone:
                        updateAccountResult.ErrorMessage = Resources.personalization_service_error_UPA0002;
                        break;
                    default:
                        updateAccountResult.ErrorMessage = Resources.personalization_service_error_UPA0002;
                        break;
                }
            }
            else
            {
                // Results from the queued path carry neither property.
                updateAccountResult.CustomerProfileNumber = result.GetProperty<string>("CustomerProfileNumber");
                updateAccountResult.TempPassword = result.GetProperty<string>("TempPassword");              
            }
            // Skipped without error when no callback was stored.
            _updateAccountResultCallback?.Invoke(updateAccountResult);
        }


        /// <summary>
        /// Returns DefaultValue both when the key is missing and when it maps to null; for example,
        /// a CustomerProfileNumber entry of null gives null, which the caller's ?.ToString() keeps
        /// as null.
        /// </summary>
        private static object GetResponseValue(IDictionary<string, object> response, string key, object DefaultValue)
        {
            if (!response.ContainsKey(key) || response[key] == null)
            {
                return DefaultValue;
            }
            return response[key];
        }

    }
}
