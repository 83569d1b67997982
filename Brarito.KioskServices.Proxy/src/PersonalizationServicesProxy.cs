/*
 * Sends a customer account update to a remote service, either at once or through a queue. Both
 * paths run on a thread-pool work item, so the caller returns immediately and gets the outcome
 * through a callback queued on the callback service, when one is registered. UpdateAccount picks
 * the path from its queued flag. Each path then chooses between the kiosk client service and the
 * KioskServicesProxy message channel, using the same configuration setting. The live path turns
 * the response dictionary into a RemoteServiceResult with named properties and a mapped error
 * code, while the queued path reports only whether the hand-off worked. Both paths share the
 * m_working count of in-flight work items.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using Brarito.Core;
using Brarito.KioskEngine.ComponentModel;
using Brarito.KioskEngine.ComponentModel.KioskServices;
using Brarito.KioskEngine.Environment;
using Brarito.KioskServices.Proxy.ComponentModel;
using Brarito.Rental.Model.Personalization;

namespace Brarito.KioskServices.Proxy
{
    public class PersonalizationServicesProxy : IPersonalizationServices
    {

        /// <summary>
        /// Callers reach the proxy through this property. The constructor is private, so outside
        /// code cannot build a second instance with its own counter.
        /// </summary>
        public static PersonalizationServicesProxy Instance => Singleton<PersonalizationServicesProxy>.Instance;

        public string CustomerProfileNumber { get; set; }

        /// <summary>
        /// Number of update work items now running. It is incremented at the start of each work
        /// item and decremented in a nested finally, so it comes back down even when logging or
        /// enqueueing the callback throws. Interlocked keeps it correct across pool threads.
        /// </summary>
        private int m_working;

        private PersonalizationServicesProxy()
        {
        }

        /// <summary>
        /// Returns before any network work starts, and the result arrives later through
        /// completeCallback. With queued true the caller learns only whether the hand-off
        /// succeeded, not the server's answer or the account properties.
        /// </summary>
        public void UpdateAccount(int kioskId, string customerProfileNumber, string emailAddress, string phoneNumber, System.Security.SecureString pin, bool punchcardOptIn, bool textClubOptIn, RemoteServiceCallback completeCallback, bool queued = false, AccountSourceType source = AccountSourceType.MozuEmailConfirmation)
        {
            if (queued)
            {
                QueueAccountUpdate(kioskId, customerProfileNumber, emailAddress, phoneNumber, pin, punchcardOptIn, textClubOptIn, completeCallback, source);
            }
            else
            {
                PerformLiveAccountUpdate(kioskId, customerProfileNumber, emailAddress, phoneNumber, pin, punchcardOptIn, textClubOptIn, completeCallback, source);
            }
        }

        private void PerformLiveAccountUpdate(int kioskId, string customerProfileNumber, string emailAddress, string phoneNumber, System.Security.SecureString pin, bool punchcardOptIn, bool textClubOptIn, RemoteServiceCallback completeCallback, AccountSourceType source)
        {
            // The async delegate runs as a fire-and-forget work item. After the first await, the
            // rest continues later, so the try/catch inside is what keeps a failed remote call
            // from escaping unobserved.
            ThreadPool.QueueUserWorkItem(async delegate (object o)
            {
                RemoteServiceResult result = new RemoteServiceResult();
                // Assumed online from the start; only the stand-alone branch sets this to false.
                result.Properties["is_online"] = true;
                using (ExecutionTimer executionTimer = new ExecutionTimer())
                {
                    try
                    {
                        Interlocked.Increment(ref m_working);
                        if (!ServiceLocator.Instance.GetService<IStoreServices>().IsStandAlone)
                        {
                            Guid messageId = Guid.NewGuid();
                            bool sendToKioskClientService = ServiceLocator.Instance.GetService<Brarito.Rental.Model.IConfiguration>().SendUpdateAccountToKioskClientService;
                            // The URL is only written to the log; the calls below choose their own
                            // target.
                            string url = (sendToKioskClientService ? ServiceLocator.Instance.GetService<Brarito.Rental.Model.IConfiguration>().KioskClientServiceBaseUrl : KioskServicesProxy.Instance.Url);
                            LogHelper.Instance.Log($"Live call to remote IPersonalization.UpdateAccount, URL: {url}");
                            IMacroService macroService = ServiceLocator.Instance.GetService<IMacroService>();
                            IDictionary<string, object> response;
                            if (sendToKioskClientService)
                            {
                                // False as the last argument marks this as a live call, where
                                // QueueAccountUpdate passes true.
                                response = await ServiceLocator.Instance.GetService<Brarito.Rental.Model.KioskClientService.IKioskClientService>().Loyalty.UpdateAccount(messageId, kioskId, customerProfileNumber, emailAddress, phoneNumber, pin, punchcardOptIn, textClubOptIn, source, false);
                            }
                            else
                            {
                                // The PIN is turned into plain text only to be encrypted into the
                                // payload; a null pin passes null to Encrypt.
                                response = KioskServicesProxy.Instance.ExecuteMessage(new
                                {
                                    KioskId = kioskId,
                                    MessageId = messageId,
                                    FunctionName = "UpdateAccount",
                                    EngineVersion = macroService["EngineVersion"],
                                    WrapperVersion = macroService["ProductVersion"],
                                    CustomerProfileNumber = customerProfileNumber,
                                    EmailAddress = emailAddress,
                                    PhoneNumber = phoneNumber,
                                    Pin = EncryptionHelper.Encrypt(pin?.SecureStringToString()),
                                    PunchcardOptIn = punchcardOptIn,
                                    TextClubOptIn = textClubOptIn,
                                    AccountSourceType = source
                                });
                                // Only the message-channel path passes its response to the health
                                // service's online status.
                                ServiceLocator.Instance.GetService<IHealthServices>().UpdateOnlineStatus(response);
                            }
                            // Success needs both the key and a true value. A value that is not a
                            // bool makes the cast throw, which lands in the catch and reports
                            // Junk.
                            result.Success = (response.ContainsKey("Success") && (bool)response["Success"]);
                            // GetResponseValue returns null for a missing or null entry, so these
                            // two properties are always set, possibly to null. TempPassword and
                            // server_name below are added only when the response contains them.
                            result.Properties["MobilePhoneNumber"] = GetResponseValue(response, "MobilePhoneNumber", null)?.ToString();
                            result.Properties["CustomerProfileNumber"] = GetResponseValue(response, "CustomerProfileNumber", null)?.ToString();
                            if (response.ContainsKey("TempPassword"))
                            {
                                result.Properties["TempPassword"] = GetResponseValue(response, "TempPassword", null)?.ToString();
                            }
                            if (response.ContainsKey("ServerName"))
                            {
                                result.Properties["server_name"] = response["ServerName"];
                            }
                            if (!result.Success)
                            {
                                // Only the first error is mapped. If its Code maps to no field, or
                                // the list is empty or missing, the response is Junk. A first
                                // entry that is not a dictionary leaves response unset. A
                                // dictionary without a Code key throws and ends in the catch.
                                ArrayList errors = (response.ContainsKey("Errors") ? (response["Errors"] as ArrayList) : null);
                                if (errors != null && errors.Count > 0)
                                {
                                    if (errors[0] is Dictionary<string, object> error)
                                    {
                                        object fieldsForResponseCode = ResponseCodeAttribute.GetFieldsForResponseCode(typeof(UpdateAccountResponseErrors?), (string)error["Code"]);
                                        result.Properties["response"] = fieldsForResponseCode ?? UpdateAccountResponseErrors.Junk;
                                    }
                                }
                                else
                                {
                                    result.Properties["response"] = UpdateAccountResponseErrors.Junk;
                                }
                            }
                        }
                        else
                        {
                            LogHelper.Instance.Log("In stand alone mode, skipping call to UpdateAccount.");
                            // Stand-alone mode makes no call and reports a server-request failure
                            // with is_online false.
                            result.Properties["response"] = UpdateAccountResponseErrors.ExceptionInServerRequest;
                            result.Properties["is_online"] = false;
                        }
                    }
                    catch (System.Exception e)
                    {
                        LogHelper.Instance.Log("An unhandled exception was raised in PersonalizationServicesProxy.UpdateAccount.", e);
                        result.Properties["response"] = UpdateAccountResponseErrors.Junk;
                    }
                    finally
                    {
                        try
                        {
                            // Runs on every outcome, so the callback always carries timing and the
                            // stand-alone flag, which is read again here rather than reused.
                            result.ExecutionTime = executionTimer.Elapsed;
                            result.Properties["stand_alone"] = ServiceLocator.Instance.GetService<IStoreServices>().IsStandAlone;
                            LogHelper.Instance.Log("IRemoteServiceResult: {0}", result?.ToObfuscatedString());
                            ICallbackService service = ServiceLocator.Instance.GetService<ICallbackService>();
                            // With no callback service registered, completeCallback is never
                            // invoked, though the counter is still released.
                            if (service != null)
                            {
                                service.EnqueueCallback(new RemoteServiceCallbackEntry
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

        /// <summary>
        /// Hands the update off for later delivery and reports only whether the hand-off worked,
        /// never the server's eventual answer.
        /// </summary>
        private void QueueAccountUpdate(int kioskId, string customerProfileNumber, string emailAddress, string phoneNumber, System.Security.SecureString pin, bool punchcardOptIn, bool textClubOptIn, RemoteServiceCallback callback, AccountSourceType source)
        {
            ThreadPool.QueueUserWorkItem(async delegate
            {
                ErrorList errorList = null;
                bool handOffFailed = false;
                try
                {
                    Interlocked.Increment(ref m_working);
                    Guid messageId = Guid.NewGuid();
                    bool sendToKioskClientService = ServiceLocator.Instance.GetService<Brarito.Rental.Model.IConfiguration>().SendUpdateAccountToKioskClientService;
                    string url = (sendToKioskClientService ? ServiceLocator.Instance.GetService<Brarito.Rental.Model.IConfiguration>().KioskClientServiceBaseUrl : KioskServicesProxy.Instance.Url);
                    LogHelper.Instance.Log($"Enqueue call to remote IPersonalizationServices.QueueAccountUpdate, URL: {url}");
                    if (sendToKioskClientService)
                    {
                        // The returned response is discarded, so on this path errorList stays null
                        // and the callback reports success unless the call throws.
                        await ServiceLocator.Instance.GetService<Brarito.Rental.Model.KioskClientService.IKioskClientService>().Loyalty.UpdateAccount(messageId, kioskId, customerProfileNumber, emailAddress, phoneNumber, pin, punchcardOptIn, textClubOptIn, source, true);
                    }
                    else
                    {
                        IMacroService macroService = ServiceLocator.Instance.GetService<IMacroService>();
                        IQueueService queueService = ServiceLocator.Instance.GetService<IQueueService>();
                        // The priority is cast to byte for Enqueue, so it must stay within 0 to
                        // 255.
                        int priority = 254;
                        string functionName = "UpdateAccount";
                        var payload = new
                        {
                            KioskId = kioskId,
                            MessageId = messageId,
                            FunctionName = "UpdateAccount",
                            EngineVersion = macroService["EngineVersion"],
                            WrapperVersion = macroService["ProductVersion"],
                            CustomerProfileNumber = customerProfileNumber,
                            EmailAddress = emailAddress,
                            PhoneNumber = phoneNumber,
                            Pin = EncryptionHelper.Encrypt(pin?.SecureStringToString()),
                            PunchcardOptIn = punchcardOptIn,
                            TextClubOptIn = textClubOptIn,
                            AccountSourceType = source
                        };
                        // Enqueue reports problems through its returned ErrorList, which the
                        // finally block turns into Success.
                        errorList = queueService.Enqueue((byte)priority, functionName, payload);
                    }
                }
                catch (System.Exception e)
                {
                    // After an exception errorList stays null and the callback reports
                    // Success = false.
                    LogHelper.Instance.Log("An unhandled exception was raised in PersonalizationServicesProxy.QueueAccountUpdate.", e);
                    handOffFailed = true;
                }
                finally
                {
                    try
                    {
                        ICallbackService callbackService = ServiceLocator.Instance.GetService<ICallbackService>();
                        // Unlike the live path, a null callback is skipped here rather than
                        // enqueued.
                        if (callback != null && callbackService != null)
                        {
                            RemoteServiceResult remoteServiceResult = new RemoteServiceResult
                            {
                                Success = !handOffFailed
                            };
                            if (errorList != null)
                            {
                                remoteServiceResult.Errors.AddRange(errorList);
                                // A returned list overrides the default: Success is true only when
                                // ContainsError finds no error among its entries.
                                remoteServiceResult.Success = !remoteServiceResult.Errors.ContainsError();
                            }
                            callbackService.EnqueueCallback(new RemoteServiceCallbackEntry
                            {
                                Callback = callback, 
                                Result = remoteServiceResult, 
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

        /// <summary>
        /// Treats a missing key and a null value alike. Example: for a response holding
        /// MobilePhoneNumber mapped to null, asking for that key with default null returns null,
        /// the same as if the key were absent.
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
