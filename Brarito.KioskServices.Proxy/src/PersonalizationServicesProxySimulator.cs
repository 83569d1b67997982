/*
 * Stands in for the personalization proxy by answering UpdateAccount from values in the machine
 * settings store instead of calling a server. Each property reads or writes its own key under one
 * settings section on every access, so a changed setting applies to the next call. UpdateAccount
 * ignores its account arguments and queued flag. On a thread-pool work item it builds a result
 * from SimulateSuccess, the stored profile number, phone number and response code, and hands it to
 * the callback service in the same shape the live proxy uses. Promo codes and offers are fixed
 * sample lists.
 */
using System;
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
    public class PersonalizationServicesProxySimulator : IPersonalizationServices
    {

        /// <summary>
        /// Callers reach the simulator through this property; the private constructor keeps outside
        /// code from creating another instance.
        /// </summary>
        public static PersonalizationServicesProxySimulator Instance => Singleton<PersonalizationServicesProxySimulator>.Instance;

        /// <summary>
        /// Failure code reported when SimulateSuccess is false. Parsing ignores case and falls back
        /// to the text Error when nothing is stored. Text that names no member makes Enum.Parse
        /// throw; in UpdateAccount that throw lands in the catch, so the result reports Junk
        /// instead.
        /// </summary>
        public UpdateAccountResponseErrors UpdateAccountResponseCode
        {
            get
            {
                var value = ServiceLocator.Instance.GetService<IMachineSettingsStore>().GetValue("Remote Services\\Personalization Services", "UpdateAccountResponseError", "Error");
                return (UpdateAccountResponseErrors)System.Enum.Parse(typeof(UpdateAccountResponseErrors), value, true);
            }
            set
            {
                ServiceLocator.Instance.GetService<IMachineSettingsStore>().SetValue("Remote Services\\Personalization Services", "UpdateAccountResponseError", value);
            }
        }

        public bool LiveCall
        {
            get
            {
                // Reads the stored flag, defaulting to true when the key is absent.
                return ServiceLocator.Instance.GetService<IMachineSettingsStore>().GetValue("Remote Services\\Personalization Services", "LiveCall", true);
            }
            set
            {
                ServiceLocator.Instance.GetService<IMachineSettingsStore>().SetValue("Remote Services\\Personalization Services", "LiveCall", value);
            }
        }

        public bool SimulateSuccess
        {
            get
            {
                // Defaults to false, so a simulator with no setting reports failure.
                return ServiceLocator.Instance.GetService<IMachineSettingsStore>().GetValue("Remote Services\\Personalization Services", "SimulateSuccess", false);
            }
            set
            {
                ServiceLocator.Instance.GetService<IMachineSettingsStore>().SetValue("Remote Services\\Personalization Services", "SimulateSuccess", value);
            }
        }

        public string CustomerProfileNumber
        {
            get
            {
                // These string settings default to the literal SimulatedValue when nothing is
                // stored.
                return ServiceLocator.Instance.GetService<IMachineSettingsStore>().GetValue("Remote Services\\Personalization Services", "CustomerProfileNumber", "SimulatedValue");
            }
            set
            {
                ServiceLocator.Instance.GetService<IMachineSettingsStore>().SetValue("Remote Services\\Personalization Services", "CustomerProfileNumber", value);
            }
        }

        public string LoginEmail
        {
            get
            {
                return ServiceLocator.Instance.GetService<IMachineSettingsStore>().GetValue("Remote Services\\Personalization Services", "LoginEmail", "SimulatedValue");
            }
            set
            {
                ServiceLocator.Instance.GetService<IMachineSettingsStore>().SetValue("Remote Services\\Personalization Services", "LoginEmail", value);
            }
        }

        public string MobilePhoneNumber
        {
            get
            {
                return ServiceLocator.Instance.GetService<IMachineSettingsStore>().GetValue("Remote Services\\Personalization Services", "MobilePhoneNumber", "SimulatedValue");
            }
            set
            {
                ServiceLocator.Instance.GetService<IMachineSettingsStore>().SetValue("Remote Services\\Personalization Services", "MobilePhoneNumber", value);
            }
        }

        /// <summary>
        /// Builds a new list on every read, so the dates follow DateTime.Now: the first code
        /// expires at the moment of the read, the second two days later.
        /// </summary>
        public List<IStoredPromoCode> StoredPromoCodes => new List<IStoredPromoCode>()
        {
            new StoredPromoCode()
            {
                PromoCode = "TESTCODE1", 
                UsageDescription = "Onceonly", 
                ExpirationText = "EXPIRES TODAY", 
                CampaignName = "Rent 1 disc, get a Free 1-night DVD rental", 
                ExpirationDate = DateTime.Now, 
                RedemptionTypeDescription = "FixedValue"
            },
            new StoredPromoCode()
            {
                PromoCode = "TESTBDAY", 
                UsageDescription = "birthday rental", 
                ExpirationText = "TWO DAYS LEFT", 
                CampaignName = "1 free birthday rental", 
                ExpirationDate = DateTime.Now.AddDays(2), 
                RedemptionTypeDescription = "FixedValue", 
                DaysUntilExpiration = 1
            }
        };

        /// <summary>
        /// Also rebuilt on every read, with complete dates one hour, 26 hours and 15 days after the
        /// read. The second offer's numbers add up: 2 current plus 4 remaining makes the maximum of
        /// 6.
        /// </summary>
        public List<IAcceptedOffer> AcceptedOffers => new List<IAcceptedOffer>()
        {
            new AcceptedOffer()
            {
                Status = "Active", 
                EndValueText = "2x pts", 
                Name = "Multi-night Rentals", 
                TimeToComplete = "7 D", 
                Description = "Earn 2X the points for every multi-night rental.", 
                CompleteDate = DateTime.Now.AddHours(1.0), 
                MaxValue = 0, 
                RemainderValue = 2, 
                CurrentValue = 0
            },
            new AcceptedOffer()
            {
                Status = "Active", 
                EndValueText = "5000 points", 
                Name = "Game Dash - Genre", 
                TimeToComplete = null, 
                Description = "Rent 6 Xbox or Playstation games in 14 days. ", 
                CompleteDate = DateTime.Now.AddHours(26.0), 
                CurrentValue = 2, 
                MaxValue = 6, 
                RemainderValue = 4
            },
            new AcceptedOffer()
            {
                Status = "Completed", 
                EndValueText = "250 pts", 
                Name = "Maximize Your Cart", 
                TimeToComplete = "junk", 
                Description = "Rent 6 Xbox or Playstation games in 14 days. ", 
                CompleteDate = DateTime.Now.AddDays(15.0)
            }
        };

        /// <summary>
        /// Counts running simulated calls, raised at the start of each work item and lowered in the
        /// nested finally.
        /// </summary>
        private int m_working;

        private PersonalizationServicesProxySimulator()
        {
        }

        public void UpdateAccount(int kioskId, string customerProfileNumber, string emailAddress, string phoneNumber, System.Security.SecureString pin, bool punchcardOptIn, bool textClubOptIn, RemoteServiceCallback completeCallback, bool queued = false, AccountSourceType accountSourceType = AccountSourceType.MozuEmailConfirmation)
        {
            // Unlike the live proxy, the delegate is synchronous. queued, kioskId and the account
            // fields play no part in the outcome.
            ThreadPool.QueueUserWorkItem(delegate
            {
                RemoteServiceResult remoteServiceResult = new RemoteServiceResult();
                remoteServiceResult.Properties["is_online"] = true;
                using (ExecutionTimer executionTimer = new ExecutionTimer())
                {
                    try
                    {
                        Interlocked.Increment(ref m_working);
                        LogHelper.Instance.Log("Simulate call to remote IPersonalization.UpdateAccount");
                        // SimulateSuccess is read from the store twice: once here for Success, and
                        // once to decide whether to add the response code.
                        remoteServiceResult.Success = SimulateSuccess;
                        remoteServiceResult.Properties["CustomerProfileNumber"] = CustomerProfileNumber;
                        remoteServiceResult.Properties["MobilePhoneNumber"] = MobilePhoneNumber;
                        // The fixed server name marks the result as simulated.
                        remoteServiceResult.Properties["server_name"] = "SimulatedCall";
                        if (!SimulateSuccess)
                        {
                            remoteServiceResult.Properties["response"] = UpdateAccountResponseCode;
                        }
                    }
                    catch (System.Exception e)
                    {
                        LogHelper.Instance.Log("An unhandled exception was raised in PersonalizationServicesProxy.PerformSimulatedUpdateAccount.", e);
                        // Success keeps what was set before the throw. For example, a failed parse
                        // of the response code leaves it false.
                        remoteServiceResult.Properties["response"] = UpdateAccountResponseErrors.Junk;
                    }
                    finally
                    {
                        try
                        {
                            // Runs on every outcome, so timing and the stand-alone flag are always
                            // attached before the callback is queued.
                            remoteServiceResult.ExecutionTime = executionTimer.Elapsed;
                            remoteServiceResult.Properties["stand_alone"] = ServiceLocator.Instance.GetService<IStoreServices>().IsStandAlone;
                            LogHelper.Instance.Log("IRemoteServiceResult: {0}", remoteServiceResult?.ToObfuscatedString());
                            ICallbackService service = ServiceLocator.Instance.GetService<ICallbackService>();
                            // With no callback service registered, completeCallback is never
                            // invoked, though the counter is still lowered.
                            if (service != null)
                            {
                                service.EnqueueCallback(new RemoteServiceCallbackEntry
                                {
                                    Callback = completeCallback, 
                                    Result = remoteServiceResult, 
                                    Message = "Invoking completeCallback from PersonalizationServicesProxy.PerformSimulatedUpdateAccount."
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
    }
}
