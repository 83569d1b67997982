/*
 * Validates kiosk promotion codes, either through a live remote call or through a simulated call
 * driven by machine settings, with the choice made on each request from the stored LiveCall flag.
 * Both paths do their work on a thread pool item and fill a RemoteServiceResult with string-keyed
 * properties. They then hand that result to the registered ICallbackService instead of invoking
 * the caller's callback directly. The shared counter m_working is raised while a work item runs,
 * and CanSwitch reports on that counter. Every settings property reads or writes the machine
 * settings store on each access, so changes take effect on the next request without a restart.
 */
using Newtonsoft.Json;

using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Remoting.Lifetime;
using System.Threading;

using Brarito.Core;
using Brarito.KioskEngine.ComponentModel;
using Brarito.KioskEngine.ComponentModel.KioskServices;
using Brarito.KioskEngine.Environment;
using Brarito.KioskServices.ComponentModel;
using Brarito.KioskServices.Proxy.ComponentModel;
using Brarito.Rental.Model;
using Brarito.Rental.Model.KioskClientService;

namespace Brarito.KioskServices.Proxy
{
    #region PromotionServices

    /// <summary>
    /// Proxy for IPromotionServices. It holds no cached state beyond the in-flight counter; all
    /// configuration lives in the machine settings store under kPromotionServicesKey.
    /// </summary>
    public class PromotionServices : IPromotionServices
    {
        /// <summary>
        /// Callers reach the single instance through Singleton&lt;PromotionServices&gt;, because
        /// the constructor below is private.
        /// </summary>
        public static IPromotionServices Instance { get { return Singleton<PromotionServices>.Instance; } }

        /// <summary>
        /// True only when no work item is between its Increment and Decrement of m_working. A
        /// request that has been queued but not yet started on a thread pool thread is not counted
        /// yet.
        /// </summary>
        public bool CanSwitch()
        {
            return m_working == 0;
        }

        /// <summary>
        /// Intentionally empty: it clears neither the settings nor the in-flight counter.
        /// </summary>
        public void Reset()
        {

        }

        /// <summary>
        /// Returns at once; the result arrives later through completeCallback, queued on the
        /// callback service. LiveCall is read fresh here, so toggling it affects only later
        /// requests.
        /// </summary>
        public void ValidatePromotionCode(string storeNumber, string promotionCode, RemoteServiceCallback completeCallback)
        {
            if (LiveCall)
            {
                PerformLiveCall(storeNumber, promotionCode, completeCallback);
                return;
            }
            SimulatedCall(storeNumber, promotionCode, completeCallback);
        }

        /// <summary>
        /// Defaults to true when the setting has never been stored, so a fresh machine uses the
        /// live path.
        /// </summary>
        public bool LiveCall
        {
            get
            {
                IMachineSettingsStore service = ServiceLocator.Instance.GetService<IMachineSettingsStore>();
                return service.GetValue<bool>(kPromotionServicesKey, "LiveCall", true);
            }
            set
            {
                IMachineSettingsStore service = ServiceLocator.Instance.GetService<IMachineSettingsStore>();
                service.SetValue<bool>(kPromotionServicesKey, "LiveCall", value);
            }
        }

        /// <summary>
        /// Used only by the simulated path. Each entry is split by DoesCodeMatch into code, amount,
        /// intent and response fields separated by '|'. Defaults to an empty array.
        /// </summary>
        public string[] PromoCodes
        {
            get
            {
                IMachineSettingsStore service = ServiceLocator.Instance.GetService<IMachineSettingsStore>();
                return service.GetValue<string[]>(kPromotionServicesKey, "PromoCodes", new string[0]);
            }
            set
            {
                IMachineSettingsStore service = ServiceLocator.Instance.GetService<IMachineSettingsStore>();
                service.SetValue<string[]>(kPromotionServicesKey, "PromoCodes", value);
            }
        }

        /// <summary>
        /// Stored under the setting name "SimulateServerBusyFailure", which differs from the
        /// property name. Anyone editing the store directly must use that name.
        /// </summary>
        public bool SimulateServerBusyError
        {
            get
            {
                IMachineSettingsStore service = ServiceLocator.Instance.GetService<IMachineSettingsStore>();
                return service.GetValue<bool>(kPromotionServicesKey, "SimulateServerBusyFailure", false);
            }
            set
            {
                IMachineSettingsStore service = ServiceLocator.Instance.GetService<IMachineSettingsStore>();
                service.SetValue<bool>(kPromotionServicesKey, "SimulateServerBusyFailure", value);
            }
        }

        /// <summary>
        /// Stored under "SimulateCommunicationFailure". It is checked only when the server-busy
        /// simulation is off.
        /// </summary>
        public bool SimulateCommunicationsFailure
        {
            get
            {
                IMachineSettingsStore service = ServiceLocator.Instance.GetService<IMachineSettingsStore>();
                return service.GetValue<bool>(kPromotionServicesKey, "SimulateCommunicationFailure", false);
            }
            set
            {
                IMachineSettingsStore service = ServiceLocator.Instance.GetService<IMachineSettingsStore>();
                service.SetValue<bool>(kPromotionServicesKey, "SimulateCommunicationFailure", value);
            }
        }

        #region CTOR

        private PromotionServices()
        {

        }

        #endregion

        #region Event Helpers

        /// <summary>
        /// The lambda is async, so QueueUserWorkItem sees it as a plain callback: the pool thread
        /// returns at the first await, and the rest resumes later. Every exception is caught
        /// inside, so none escapes the work item.
        /// </summary>
        private void PerformLiveCall(string storeNumber, string promotionCode, RemoteServiceCallback completeCallback)
        {
            ThreadPool.QueueUserWorkItem(async o =>
            {
                RemoteServiceResult result = new RemoteServiceResult();
                // Starts as online and becomes false only in the stand-alone branch. A failed
                // remote call still reports is_online true unless the catch block changes it,
                // which it does not.
                result.Properties["is_online"] = true;
                result.Properties["store"] = storeNumber;
                result.Properties["code"] = promotionCode;
                using (ExecutionTimer timer = new ExecutionTimer())
                {
                    try
                    {
                        // Incremented inside the try so the nested finally below always balances
                        // it, even when the early returns fire.
                        Interlocked.Increment(ref m_working);
                        IConfiguration configuration = ServiceLocator.Instance.GetService<IConfiguration>();
                        bool isClientServiceEnabled = configuration.SendPromoCodeValidationToKioskClientService;
                        // The URL chosen here is used only in the log message. The transport is
                        // chosen again below from isClientServiceEnabled.
                        string url = isClientServiceEnabled ? configuration.KioskClientServiceBaseUrl : KioskServicesProxy.Instance.Url;

                        // In stand-alone mode no remote call is made, and the result reports
                        // MachineError with is_online false.
                        if (!ServiceLocator.Instance.GetService<IStoreServices>().IsStandAlone)
                        {
                            LogHelper.Instance.Log($"Live call to remote IPromotionServices.ValidatePromotionCode, URL: {url}");
                            int resolvedStoreNumber;
                            // The remote contract needs an integer store number. For example,
                            // "0042" parses to 42, while "S42" fails and yields MachineError. The
                            // return still runs the finally block, so the callback is queued.
                            if (!Int32.TryParse(storeNumber, out resolvedStoreNumber))
                            {
                                LogHelper.Instance.Log($"The passed storeNumber '{storeNumber}' cannot be converted into an Int32.", LogEntryType.Error);
                                result.Success = false;
                                result.Properties["response"] = PromotionValidationResponse.MachineError.ToString();
                                return;
                            }

                            IMacroService macroService = ServiceLocator.Instance.GetService<IMacroService>();
                            Guid messageId = Guid.NewGuid();
                            IDictionary<string, object> responseDict;
                            // Two transports return the same dictionary shape: the kiosk client
                            // service when the configuration enables it, otherwise a
                            // DiscountCodeValidation message through KioskServicesProxy.
                            if (isClientServiceEnabled)
                            {
                                IKioskClientService service = ServiceLocator.Instance.GetService<IKioskClientService>();
                                responseDict = await service.Promotion.ValidatePromotionCode(
                                    messageId, promotionCode, resolvedStoreNumber);                                
                            }
                            else
                            {
                                responseDict = KioskServicesProxy.Instance.ExecuteMessage(
                                    new
                                    {
                                        KioskNumber = resolvedStoreNumber,
                                        Code = promotionCode,
                                        MessageId = messageId,
                                        MessageType = "DiscountCodeValidation",
                                        EngineVersion = macroService["EngineVersion"],
                                        ClientVersion = macroService["ProductVersion"]
                                    });
                            }


                            // Health status is updated from every response before its fields are
                            // read, including responses that report failure.
                            HealthServicesProxy.Instance.UpdateOnlineStatus(responseDict);

                            // A missing Success key counts as failure. A value that is not a bool
                            // makes the cast throw, and the catch below then reports MachineError.
                            result.Success = responseDict.ContainsKey("Success") ? (bool)responseDict["Success"] : false;
                            // Response is set to Success even when Success is false; the failure
                            // branch below replaces it from the error list.
                            result.Properties["response"] = PromotionValidationResponse.Success.ToString();
                            // Missing keys get fixed defaults: amount 1, intent KioskOnly,
                            // quantities 0, formats null. Callers therefore always find these
                            // properties present.
                            result.Properties["amount"] = responseDict.ContainsKey("Amount") ? responseDict["Amount"] : 1;
                            result.Properties["promotion_intent"] = responseDict.ContainsKey("PromotionIntentCode") ? responseDict["PromotionIntentCode"] : PromotionIntentCode.KioskOnly.ToString();
                            result.Properties["rent_qty"] = responseDict.ContainsKey("RentQty") ? responseDict["RentQty"] : 0;
                            result.Properties["rent_format"] = responseDict.ContainsKey("RentFormat") ? responseDict["RentFormat"] : null;
                            result.Properties["get_qty"] = responseDict.ContainsKey("GetQty") ? responseDict["GetQty"] : 0;
                            result.Properties["get_format"] = responseDict.ContainsKey("GetFormat") ? responseDict["GetFormat"] : null;

                            // Parse the campaign titles that were returned in the response.
                            Dictionary<string, object> titles = responseDict.ContainsKey("CampaignTitles") ? responseDict["CampaignTitles"] as Dictionary<string, object> : null;
                            // Titles are repackaged under lower-case keys. A missing "Include" or
                            // "Titles" entry, or a non-bool Include, throws and ends as
                            // MachineError.
                            if (titles != null)
                            {
                                ArrayList titlesArr = titles["Titles"] as ArrayList;
                                Dictionary<string, object> dict = new Dictionary<string, object>
                                {
                                    ["include"] = (bool)titles["Include"],
                                    ["titles"] = titlesArr
                                };

                                result.Properties["campaign_titles"] = dict;
                            }
                            // Unlike the other fields, server_name is added only when the response
                            // carries it, so callers must tolerate its absence.
                            if(responseDict.ContainsKey("ServerName"))
                            {
                              result.Properties["server_name"] = responseDict["ServerName"];
                            }
                            result.Properties["product_type_id"] = responseDict.ContainsKey("ProductTypeId") ? responseDict["ProductTypeId"] : null;
                            // FormatIds that are not an ArrayList become null instead of throwing.
                            result.Properties["format_ids"] = responseDict.ContainsKey("FormatIds") ? responseDict["FormatIds"] as ArrayList : null;
                            result.Properties["action_code"] = responseDict.ContainsKey("ActionType") ?  responseDict["ActionType"] : PromotionActionCode.Accepted.ToString();
                            // Defaults to allowing a full discount when the response is silent.
                            result.Properties["allow_full_discount"] = responseDict.ContainsKey("AllowFullDiscount") ? responseDict["AllowFullDiscount"] : true;
                            result.Properties["default_promo"] = responseDict.ContainsKey("DefaultPromo") ? responseDict["DefaultPromo"] : null;

                            // On failure, the first entry of the Errors list decides the response
                            // code, and later entries are ignored. A missing or empty list gives
                            // MachineError.
                            if (!result.Success)
                            {
                                // Get the error collection
                                ArrayList errorCol = responseDict.ContainsKey("Errors") ? responseDict["Errors"] as ArrayList : null;
                                if (errorCol != null && errorCol.Count > 0)
                                {
                                    // Get the qualification error (could be precedence) so return that.
                                    Dictionary<string, object> error = errorCol[0] as Dictionary<string, object>;
                                    if (error != null)
                                    {
                                        // Maps the server's error code string to a
                                        // PromotionValidationResponse through
                                        // ResponseCodeAttribute. An unknown code yields null,
                                        // which becomes MachineError on the next line.
                                        object errorCode = ResponseCodeAttribute.GetFieldsForResponseCode(typeof(PromotionValidationResponse?), (string)error["Code"]);
                                        result.Properties["response"] = errorCode == null ? PromotionValidationResponse.MachineError.ToString() : errorCode.ToString();
                                        // Leaves the lambda early; the finally block still records
                                        // timing and queues the callback.
                                        return;
                                    }
                                }
                                else
                                {
                                    result.Properties["response"] = PromotionValidationResponse.MachineError.ToString();
                                }
                            }
                        }
                        else
                        {
                            // Success is not assigned here, so it keeps the value
                            // RemoteServiceResult starts with.
                            LogHelper.Instance.Log("In stand alone mode, not issuing realtime call to ValidatePromotionCode.", LogEntryType.Info);
                            result.Properties["response"] = PromotionValidationResponse.MachineError.ToString();
                            result.Properties["is_online"] = false;
                        }
                    }
                    catch (Exception ex)
                    {
                        LogHelper.Instance.Log("An unhandled exception was raised in PromotionServicesProxy.ValidatePromotionCode.", ex);
                        // Any failure in the live path, including bad casts from the response,
                        // ends as MachineError with the callback still queued.
                        result.Properties["response"] = PromotionValidationResponse.MachineError.ToString();
                    }
                    finally
                    {
                        // The inner finally guarantees the decrement even if logging or enqueueing
                        // throws, so CanSwitch cannot stay false.
                        try
                        {
                            result.ExecutionTime = timer.Elapsed;
                            // Stand-alone state is read again at completion instead of reusing the
                            // earlier check, so it reflects the mode when the callback is queued.
                            result.Properties["stand_alone"] = ServiceLocator.Instance.GetService<IStoreServices>().IsStandAlone;
                            LogHelper.Instance.Log("IRemoteServiceResult: {0}", result?.ToObfuscatedString());
                            ICallbackService callbackService = ServiceLocator.Instance.GetService<ICallbackService>();
                            // If no ICallbackService is registered, the null-conditional skips
                            // enqueueing and completeCallback is never invoked.
                            callbackService?.EnqueueCallback(
                                new RemoteServiceCallbackEntry
                                {
                                    Callback = completeCallback,
                                    Result = result,
                                    Message = "Invoking completeCallback from PromotionServicesProxy.ValidatePromotionCode."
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
        /// Mimics the live call with a random delay and configurable failures. It never contacts a
        /// server and never sets is_online or stand_alone.
        /// </summary>
        private void SimulatedCall(string storeNumber, string promotionCode, RemoteServiceCallback completeCallback)
        {
            ThreadPool.QueueUserWorkItem(o =>
            {
                LogHelper.Instance.Log("Simulating call to IPromotionServices.ValidatePromotionCode.");
                RemoteServiceResult result = new RemoteServiceResult();
                using (ExecutionTimer timer = new ExecutionTimer())
                {
                    try
                    {
                        Interlocked.Increment(ref m_working);

                        result.Properties["store"] = storeNumber;
                        result.Properties["code"] = promotionCode;

                        Random random = new Random();
                        // Random.Next has an exclusive upper bound, so waitTime is 1 to 4 seconds.
                        int waitTime = random.Next(1, 5);
                        // Waiting on a fresh, never-signalled event simply blocks for the timeout.
                        // For example, waitTime 3 blocks the pool thread for 3000 ms.
                        new AutoResetEvent(false).WaitOne(waitTime * 1000);

                        // Server busy takes precedence; the communications-failure setting is
                        // consulted only when busy is off.
                        if (SimulateServerBusyError)
                        {
                            result.Success = false;
                            RemoteServiceProviderInstruction instruction = new RemoteServiceProviderInstruction()
                            {
                                Type = InstructionType.Wait
                            };
                            // Adds a Wait instruction for 15 minutes so the caller can exercise
                            // its back-off handling.
                            instruction.Parameters["wait_time"] = new TimeSpan(0, 0, 15, 0);
                            result.InnerInstructions.Add(instruction);
                            result.Properties["response"] = "Server Busy";
                        }
                        else if (SimulateCommunicationsFailure)
                        {
                            result.Success = false;
                            // A ReloadProvider instruction lets the caller exercise its provider
                            // reload path.
                            RemoteServiceProviderInstruction instruction = new RemoteServiceProviderInstruction()
                            {
                                Type = InstructionType.ReloadProvider
                            };
                            result.InnerInstructions.Add(instruction);
                            result.Properties["response"] = "Communications Failure";
                        }
                        else
                        {
                            // Find a matching promotion code.
                            PromotionValidationResponse code;
                            PromotionIntentCode intent;
                            decimal amount;

                            // On a match, all fields come from the configured entry; on no match,
                            // they get fixed InvalidCode values.
                            if (DoesCodeMatch(promotionCode, out code, out intent, out amount))
                            {
                                // A match is not the same as success. For example, the entry
                                // "TEST|2.50|KioskOnly|InvalidCode" matches "test", but it gives
                                // Success false, response "InvalidCode" and amount 2.50.
                                result.Success = (code == PromotionValidationResponse.Success);
                                result.Properties["amount"] = amount;
                                result.Properties["promotion_intent"] = intent.ToString();
                                result.Properties["response"] = code.ToString();
                                result.Properties["rent_qty"] = 0;
                                result.Properties["rent_format"] = null;
                                result.Properties["get_qty"] = 0;
                                result.Properties["get_format"] = null;
                                result.Properties["campaign_titles"] = null;
                                result.Properties["product_type_id"] = null;
                                result.Properties["format_ids"] = null;
                                result.Properties["action_code"] = PromotionActionCode.Accepted.ToString();
                                result.Properties["allow_full_discount"] = true;
                                result.Properties["default_promo"] = null;
                            }
                            else
                            {
                                // The property set mirrors the matched branch so callers see the
                                // same keys either way.
                                result.Success = false;
                                result.Properties["amount"] = 0;
                                result.Properties["promotion_intent"] = PromotionIntentCode.KioskOnly.ToString();
                                result.Properties["response"] = PromotionValidationResponse.InvalidCode.ToString();
                                result.Properties["rent_qty"] = 0;
                                result.Properties["rent_format"] = null;
                                result.Properties["get_qty"] = 0;
                                result.Properties["get_format"] = null;
                                result.Properties["campaign_titles"] = null;
                                result.Properties["product_type_id"] = null;
                                result.Properties["format_ids"] = null;
                                result.Properties["action_code"] = PromotionActionCode.Accepted.ToString();
                                result.Properties["allow_full_discount"] = true;
                                result.Properties["default_promo"] = null;
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        LogHelper.Instance.Log("An unhandled exception was raised in PromotionServicesProxy.ValidatePromotionCode.", ex);
                        // Success is not assigned here, so it keeps whatever value was set before
                        // the exception.
                        result.Properties["response"] = PromotionValidationResponse.MachineError.ToString();
                    }
                    finally
                    {
                        try
                        {
                            // The simulated result carries no is_online or stand_alone property,
                            // unlike the live result.
                            result.ExecutionTime = timer.Elapsed;
                            LogHelper.Instance.Log("IRemoteServiceResult: {0}", result?.ToObfuscatedString());
                            ICallbackService callbackService =
                                ServiceLocator.Instance.GetService<ICallbackService>();
                            callbackService?.EnqueueCallback(
                                new RemoteServiceCallbackEntry
                                {
                                    Callback = completeCallback,
                                    Result = result,
                                    Message = "Invoking completeCallback from PromotionServicesProxy.ValidatePromotionCode."
                                });
                        }
                        finally
                        {
                            // Balances the Increment above whatever happened in the try block.
                            Interlocked.Decrement(ref m_working);
                        }
                    }
                }
            });
        }

        /// <summary>
        /// Searches PromoCodes for an entry whose first field equals the code, ignoring case. It
        /// returns true on the first match and fills the out values from that entry's fields.
        /// </summary>
        private bool DoesCodeMatch(string promotionCode, out PromotionValidationResponse response, out PromotionIntentCode intent, out decimal amount)
        {
            // Out defaults are what callers see on no match: amount 0, InvalidCode, KioskOnly.
            amount = 0m;
            response = PromotionValidationResponse.InvalidCode;
            intent = PromotionIntentCode.KioskOnly;

            // PromoCodes reads the settings store on every access, so the check and the loop below
            // each fetch the array.
            if (PromoCodes == null)
                return false;

            foreach (string entry in PromoCodes)
            {
                // Empty fields are dropped, which shifts later fields left.
                // "SAVE|1.5|KioskOnly|Success" gives 4 parts, but "SAVE||KioskOnly|Success" gives
                // 3 and is skipped. Parts beyond the fourth are ignored.
                string[] parts = entry.Split(new char[1] { '|' }, StringSplitOptions.RemoveEmptyEntries);
                if (parts.Length >= 4)
                {
                    if (string.Compare(parts[0], promotionCode, true) == 0)
                    {
                        // The amount is parsed with the current culture. An unparsable amount
                        // leaves it 0 while the match still succeeds.
                        decimal.TryParse(parts[1], out amount);
                        // An unrecognised intent falls back to KioskOnly, and an unrecognised
                        // response falls back to Success.
                        intent = Enum<PromotionIntentCode>.ParseIgnoringCase(parts[2], PromotionIntentCode.KioskOnly);
                        response = Enum<PromotionValidationResponse>.ParseIgnoringCase(parts[3], PromotionValidationResponse.Success);
                        // The first matching entry wins, so later duplicates of the same code are
                        // never used.
                        return true;
                    }
                }
            }
            return false;
        }

        #endregion

        #region Data Members

        /// <summary>
        /// All settings of this class share this one path in the machine settings store.
        /// </summary>
        private const string kPromotionServicesKey = "Remote Services\\Promotion Services";

        /// <summary>
        /// Number of work items currently running; changed only through Interlocked and read by
        /// CanSwitch.
        /// </summary>
        private int m_working = 0;

        #endregion

    }

    #endregion
}
