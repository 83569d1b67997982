/*
 * Reports kiosk health to the remote kiosk client service: it pools statistics and properties,
 * sends alerts, audit events, function checks and kiosk events, and drives a periodic ping.
 * Callers add values with EnqueueStatistic and EnqueueProperty under a shared lock, and each Ping,
 * usually fired by the timer from StartPingTimer, drains those pools and pushes them with version
 * data from a thread-pool work item. Every send method resolves its kiosk id on the caller's
 * thread, checks a configuration flag, then makes the remote call on the pool inside an
 * interlocked busy counter that CanSwitch reads. Settings such as LiveCall and PingPeriod are read
 * from the machine settings store on every access; with LiveCall off, alerts and audit events are
 * emailed instead, and outcomes reach callers through the callback service.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Mail;
using System.Threading;
using System.Threading.Tasks;
using Brarito.Core;
using Brarito.KioskEngine.Environment;
using Brarito.KioskEngine.ComponentModel;
using Brarito.KioskEngine.ComponentModel.KioskServices;
using Brarito.KioskServices.Proxy.ComponentModel;
using Brarito.Rental.Model;
using Brarito.Rental.Model.KioskClientService;
using Newtonsoft.Json;

namespace Brarito.KioskServices.Proxy
{
    /// <summary>
    /// In-process HealthServiceProxy for pings to KCS.
    /// </summary>
    public class HealthServicesProxy : IHealthServices
    {
        #region Constants
        // ReSharper disable once InconsistentNaming
        private const int DefaultPingPeriod = 300000;

        // ReSharper disable once InconsistentNaming
        private const string DefaultSmtpServer = "smtp01.corp.example";

        // ReSharper disable once InconsistentNaming
        private const string DefaultRecipients = "";
        #endregion

        #region Member Variables
        /// <summary>
        /// Used to synchronize access to the statistics collections.
        /// </summary>
        private readonly object m_syncLock = new object();

        /// <summary>
        /// This holds all of the pending statistics to report on next ping.
        /// Statistics are of the form Item, Value. If an attempt
        /// is made to set a statistic that already exists, it's
        /// final value will be the last item submitted.
        /// </summary>
        private readonly Dictionary<string, string> m_statistics = new Dictionary<string, string>();

        /// <summary>
        /// This holds all of the pending properties to report on next ping. 
        /// </summary>
        private readonly Dictionary<string, string> m_properties = new Dictionary<string, string>();

        /// <summary>
        /// Used to indicate that a call has been made. This
        /// is normally accomplished through an interlocked
        /// increment, but we don't really need that kind of
        /// guarantee for what we're after in this class.
        /// </summary>
        private bool m_wasFirstPingSent;

        /// <summary>
        /// The health ping timer.
        /// </summary>
        private Timer m_pingTimer;
        #endregion

        /// <summary>
        /// Determines if the current class is busy processing calls to/from KCS.
        /// </summary>
        private int m_working;

        /// <summary>
        /// Exposes the shared proxy through the Singleton helper, typed as the IHealthServices
        /// interface, so callers work through the interface members.
        /// </summary>
        public static IHealthServices Instance { get => Singleton<HealthServicesProxy>.Instance; }

        /// <summary>
        /// The private constructor leaves Instance as the way to reach the proxy; every field
        /// starts from its initializer.
        /// </summary>
        private HealthServicesProxy()
        {
        }

        /// <summary>
        /// Returns true if the system is not already processing a request to KCS.
        /// </summary>
        public bool CanSwitch()
        {
            // m_working is the count of queued remote calls that are in progress, so zero means no
            // call to the service is running. A work item raises it only once a pool thread starts
            // it, so a call queued but not yet started still counts as idle here.
            bool canSwitch = m_working == 0;
            // Switching away while idle also zeroes the MinutesInMaintenance statistic when the
            // last view was maintenance; the zero reaches the service with the next ping.
            if (canSwitch)
                ResetMinutesInMaintenanceMode();

            return canSwitch;
        }

        /// <summary>
        /// Enqueue a KioskClientService.Ping call with all of the pending statistics, states, alerts, etc.
        /// This method can fire and forget: It enqueues the call and does not wait for the call to
        /// return before moving on. This is to prevent issues with the UI thread and slow/failing calls.
        /// </summary>
        public void Ping(string storeNumber)
        {
            // The id is created before queuing; Ping uses it only in the log, to tie the log line
            // to this call.
            Guid messageId = Guid.NewGuid();

            // Resolved on the caller's thread, so an unparsable store number throws here and
            // nothing is queued; the pooled statistics stay in place for the next attempt.
            int kioskId = VerifyStoreNumber(storeNumber);

            // gather build and resource versions to send as well
            Dictionary<string, string> versions = CollectVersions();

            Dictionary<string, string> statistics;
            Dictionary<string, string> properties;

            // Taking both pools and clearing them inside one lock means a concurrent
            // EnqueueStatistic or EnqueueProperty lands either in this batch or in the next one,
            // never half in each. Values handed to the worker are not put back if the send fails.
            lock (m_syncLock)
            {
                statistics = m_statistics.ShallowCopy();
                m_statistics.Clear();
                properties = m_properties.ShallowCopy();
                m_properties.Clear();
            }
           
            // The async lambda runs as a fire-and-forget work item, so Ping returns at once and
            // any failure is only logged inside it.
            ThreadPool.QueueUserWorkItem(async o =>
            {
                // Incremented before the first await and decremented in the finally, so the busy
                // count covers the whole time the three sends are outstanding.
                WorkingIncrement();

                try
                {
                    // LiveCall is read from settings when the work item runs, not when Ping was
                    // called, so a change in between decides this batch.
                    if (LiveCall)
                    {
                        LogHelper.Instance.Log($"Live call for KioskClientServiceHealthListener.Ping, original message id: {messageId}");
                        // The three uploads run at the same time and the await ends when all
                        // finish; if any of them throws, the exception reaches the catch below and
                        // UpdateFirstPingSent is skipped.
                        await Task.WhenAll
                            (
                               SendKioskVersions(kioskId, versions),
                               SendKioskStatistics(kioskId, statistics),
                               SendKioskProperties(kioskId, properties)
                            );

                        // Only a live batch that finished without an exception marks the first
                        // ping as sent; after that CollectVersions returns an empty set, so
                        // versions are uploaded once per process unless an earlier attempt failed.
                        UpdateFirstPingSent();
                    }
                    else
                        LogHelper.Instance.Log("Simulating call to KioskClientServiceHealthListener.Ping");
                }
                catch (Exception ex)
                {
                    LogHelper.Instance.Log("An unhandled exception was raised in KioskClientServiceHealthListener.Ping.", ex);
                }
                finally
                {
                    // Runs on success, simulation and exception alike, keeping m_working balanced
                    // with the increment above.
                    WorkingDecrement();
                }
            });
        }

        #region Send Methods
        /// <summary>
        /// Each of the three send helpers has the same shape: a configuration flag must be on and
        /// the collection must have at least one entry, otherwise it only logs why the call was
        /// bypassed and completes without contacting the service.
        /// </summary>
        private async Task SendKioskProperties(int kioskId, IDictionary<string, string> properties)
        {
            // The flag is read on every ping, so turning it off stops property uploads from the
            // next ping on.
            if (ServiceLocator.Instance.GetService<IConfiguration>().SendKioskPropertiesToKioskDataService)
            { 
                // An empty collection, for example when nothing called EnqueueProperty since the
                // last ping, skips the remote call.
                if (properties.Any())
                    await ServiceLocator.Instance.GetService<IKioskClientService>().Data.KioskProperties(kioskId, properties);                
                else
                    LogHelper.Instance.Log($"KioskClientServicesHealthListener.SendKioskProperties() - bypassing live call due to no properties information to send up");
                
            }
            else
                LogHelper.Instance.Log(
                    $"KioskClientServicesHealthListener.SendKioskProperties() - bypassing live call due to configuration flag being off");
        }

        private async Task SendKioskVersions(int kioskId, IDictionary<string, string> versions)
        {
            if (ServiceLocator.Instance.GetService<IConfiguration>().SendKioskVersionsToKioskDataService)
            {
                // Versions are empty on every ping after the first successful live one, so this
                // branch normally logs a bypass from then on.
                if (versions.Any())
                    await ServiceLocator.Instance.GetService<IKioskClientService>().Data.KioskVersions(kioskId, versions);
                else
                    LogHelper.Instance.Log($"KioskClientServicesHealthListener.SendKioskVersions() - bypassing live call due to no version information to send up");
            }
            else
                LogHelper.Instance.Log(
                    $"KioskClientServicesHealthListener.SendKioskVersions() - bypassing live call due to configuration flag being off");
        }

        private async Task SendKioskStatistics(int kioskId, IDictionary<string, string> statistics)
        {
            if (ServiceLocator.Instance.GetService<IConfiguration>().SendKioskStatisticsToKioskDataService)
            {
                if (statistics.Any())
                    await ServiceLocator.Instance.GetService<IKioskClientService>().Data.KioskStatistics(kioskId, statistics);
                else
                    LogHelper.Instance.Log($"KioskClientServicesHealthListener.SendKioskStatistics() - bypassing live call due to no statistics information to send up");
            }
            else
                LogHelper.Instance.Log(
                    $"KioskClientServicesHealthListener.SendKioskStatistics() - bypassing live call due to configuration flag being off");
        }
 
        /// <summary>
        /// Sends an alert to KCS. Under simulation/test mode a test email is sent instead.
        /// </summary>
        public void SendAlert(
            string storeNumber, string alertType, string subType,
            string message, DateTime dateTime,
            RemoteServiceCallback callback, Action action = null, bool skipQueue = false
        )
        {
            // The message id is passed to the remote KioskAlert call and written to the log, so
            // both carry the same value.
            Guid messageId = Guid.NewGuid();

            int kioskId = VerifyStoreNumber(storeNumber);
            
            // With the flag off nothing is queued, the busy count never changes, and neither
            // action nor callback is invoked.
            if (ServiceLocator.Instance.GetService<IConfiguration>().SendKioskAlertsToKioskDataService)
            {
                ThreadPool.QueueUserWorkItem(async o =>
                {
                    ErrorList errors = null;

                    try
                    {
                        // Here the increment sits inside the try, so it runs before any remote
                        // work; the matching decrement is in the innermost finally below.
                        WorkingIncrement();

                        if (LiveCall)
                        {
                            LogHelper.Instance.Log($"Enqueue call to KioskClientService.SendAlert, message id: {messageId}");
                            // AlertTypes.ToAlertTypeNumeric turns the alert type text into the
                            // numeric form that KioskAlert takes.
                            BaseResponse response = await ServiceLocator.Instance.GetService<IKioskClientService>().Data.KioskAlert(messageId, kioskId, AlertTypes.ToAlertTypeNumeric(alertType), subType, message, dateTime);

                            if (response.Success)
                                LogHelper.Instance.Log("Call to KioskClientService.SendAlert successful");
                            else
                            {
                                LogHelper.Instance.Log($"Call to KioskClientService.SendAlert failed, errors: {JsonConvert.SerializeObject(response.Errors)}");
                                // Service errors are converted to kiosk engine errors for the
                                // callback; an empty or null error list converts to null, which
                                // the callback then treats as no errors.
                                errors = response.Errors.ToKEComponentModelErrors();
                            }
                        }
                        else
                        {
                            LogHelper.Instance.Log("Simulating enqueue to KioskClientService.SendAlert");
                            // In simulation the alert is emailed instead of sent; SendEmail does
                            // nothing but log when no recipients are configured.
                            SendEmail(
                                $"Test Alert: {alertType}, Kiosk ID: {kioskId}, Date Time: {dateTime}",
                                message
                            );
                        }
                    }
                    catch (Exception ex)
                    {
                        LogHelper.Instance.Log("An unhandled exception was raised in KioskClientServicesHealthListener.SendAlert.", ex);
                    }
                    finally
                    {
                        try
                        {
                            LogHelper.Instance.Log("Invoking action from KioskClientServicesHealthListener.SendAlert");
                            // The optional action runs after the live or simulated call has
                            // finished, whatever its outcome, and before the callback is queued.
                            action?.Invoke();
                            if (callback != null)
                            {
                                ICallbackService cb = ServiceLocator.Instance.GetService<ICallbackService>();
                                if (cb != null)
                                {
                                    // The result starts as a success and becomes a failure only
                                    // when converted errors exist and ContainsError reports at
                                    // least one of them as an error.
                                    RemoteServiceResult result = new RemoteServiceResult { Success = true };
                                    if (errors != null)
                                    {
                                        foreach (Brarito.KioskEngine.ComponentModel.Error err in errors)
                                            result.AddError(err.Code, err.Description, err.Details);

                                        result.Success = !result.Errors.ContainsError();
                                    }

                                    // The callback is queued on the callback service rather than
                                    // invoked here, so it runs wherever that service dispatches it
                                    // and not on this pool thread.
                                    cb.EnqueueCallback(new RemoteServiceCallbackEntry
                                    {
                                        Callback = callback,
                                        Result = result,
                                        Message = "Invoking callback from KioskServicesHealthListener.SendAlert."
                                    });
                                }
                            }
                        }
                        finally
                        {
                            // Placed in a nested finally so the busy count is released even if the
                            // action or the callback service throws.
                            WorkingDecrement();
                        }
                    }
                });
            }
            else
                LogHelper.Instance.Log(
                    $"KioskClientServicesHealthListener.SendAlert - bypassing kiosk alert to cloud due to configuration flag being off");
        }

        /// <summary>
        /// Follows the same pattern as SendAlert, but without a follow-up action, with audit fields
        /// in the remote call and in the simulated email.
        /// </summary>
        public void SendAuditEvent(string storeNumber, string eventType,
            DateTime logDate, string userName, string message, string source, RemoteServiceCallback callback)
        {
            Guid messageId = Guid.NewGuid();

            int kioskId = VerifyStoreNumber(storeNumber);

            if (ServiceLocator.Instance.GetService<IConfiguration>().SendAuditEventsToKioskDataService)
            {
                ThreadPool.QueueUserWorkItem(async o =>
                {
                    // Incremented before the try, unlike SendAlert; either way the nested finally
                    // below releases it once.
                    WorkingIncrement();

                    ErrorList errors = null;

                    try
                    {
                        if (LiveCall)
                        {
                            LogHelper.Instance.Log("Enqueue call to remote KioskClientServiceHealthListener.SendAuditEvent endpoint");
                            BaseResponse response = await ServiceLocator.Instance.GetService<IKioskClientService>().Data.AuditEvent(messageId, kioskId, eventType, logDate, userName, message, source);

                            if (response.Success)
                                LogHelper.Instance.Log("Call to KioskClientService.AuditEvent successful");
                            else
                            {
                                LogHelper.Instance.Log($"Call to KioskClientService.AuditEvent failed, errors: {JsonConvert.SerializeObject(response.Errors)}");
                                errors = response.Errors.ToKEComponentModelErrors();
                            }
                        }
                        else
                        {
                            LogHelper.Instance.Log("Simulating enqueue to KioskClientServiceHealthListener.SendAuditEvent");
                            SendEmail(
                                $"Test Audit Event: {eventType}, Kiosk ID: {kioskId}, Date Time: {logDate}, User Name: {userName}, Source: {source}",
                                message
                            );
                        }
                    }
                    catch (Exception ex)
                    {
                        LogHelper.Instance.Log("An unhandled exception was raised in KioskClientServiceHealthListener.SendAuditEvent.", ex);
                    }
                    finally
                    {
                        try
                        {
                            if (callback != null)
                            {
                                ICallbackService cb = ServiceLocator.Instance.GetService<ICallbackService>();
                                if (cb != null)
                                {
                                    RemoteServiceResult result = new RemoteServiceResult { Success = true };
                                    if (errors != null)
                                    {
                                        // The converted errors are added as they are, whereas
                                        // SendAlert copies them one by one through AddError; the
                                        // Success rule that follows is the same.
                                        result.Errors.AddRange(errors);
                                        result.Success = !result.Errors.ContainsError();
                                    }

                                    cb.EnqueueCallback(new RemoteServiceCallbackEntry
                                    {
                                        Callback = callback,
                                        Result = result,
                                        Message = "Invoking callback from KioskClientServiceHealthListener.SendAuditEvent."
                                    });
                                }
                            }
                        }
                        finally
                        {
                            WorkingDecrement();
                        }
                    }
                });
            }
            else
                LogHelper.Instance.Log(
                    $"KioskClientServiceHealthListener.SendAuditEvent - bypassing kiosk audit event to cloud due to configuration flag being off");
        }

        /// <summary>
        /// Reports the results of a kiosk function check; the check fields are passed through as
        /// text, unchanged, and in simulation mode nothing is sent or emailed, only logged.
        /// </summary>
        public void SendKioskFunctionCheck(
            string storeNumber, string userName, DateTime reportTime, string verticalSlot, string initTest,
            string vendDoor, string trackTest, string snapDecode, string touchScreenDriver,
            string cameraDriver, RemoteServiceCallback callback, Action dotNetCallBack
        )
        {
            Guid messageId = Guid.NewGuid();

            int kioskId = VerifyStoreNumber(storeNumber);

            if (ServiceLocator.Instance.GetService<IConfiguration>().SendKioskFunctionChecksToKioskDataService)
            {
                ThreadPool.QueueUserWorkItem(async o =>
                {
                    ErrorList errors = null;

                    try
                    {
                        WorkingIncrement();

                        if (LiveCall)
                        {
                            LogHelper.Instance.Log("Enqueue call to KioskServicesHealthListener.SendKioskFunctionCheck");
                            BaseResponse response = await ServiceLocator.Instance.GetService<IKioskClientService>().Data.KioskFunctionCheck(messageId, kioskId, userName, reportTime, verticalSlot, initTest, vendDoor, trackTest, snapDecode, touchScreenDriver, cameraDriver);

                            if (response.Success)
                                LogHelper.Instance.Log("Call to KioskClientService.KioskFunctionCheck successful");
                            else
                            {
                                LogHelper.Instance.Log($"Call to KioskClientService.KioskFunctionCheck failed, errors: {JsonConvert.SerializeObject(response.Errors)}");
                                errors = response.Errors.ToKEComponentModelErrors();
                            }
                        }
                        else
                            LogHelper.Instance.Log("Simulating enqueue to KioskServicesHealthListener.SendKioskFunctionCheck");
                    }
                    catch (Exception ex)
                    {
                        LogHelper.Instance.Log("An unhandled exception was raised in KioskServicesHealthListener.SendKioskFunctionCheck!", ex);
                    }
                    finally
                    {
                        try
                        {
                            if (callback != null)
                            {
                                var cb = ServiceLocator.Instance.GetService<ICallbackService>();
                                // When a callback is given but no callback service is registered,
                                // the plain .NET delegate is invoked instead; with no callback at
                                // all, dotNetCallBack is never called.
                                if (cb != null)
                                {
                                    var result = new RemoteServiceResult { Success = true };
                                    if (errors != null)
                                    {
                                        result.Errors.AddRange(errors);
                                        result.Success = !result.Errors.ContainsError();
                                    }

                                    cb.EnqueueCallback(new RemoteServiceCallbackEntry
                                    {
                                        Callback = callback,
                                        Result = result,
                                        Message = "Invoking callback from KioskServicesHealthListener.SendKioskFunctionCheck."
                                    });
                                }
                                else
                                    dotNetCallBack?.Invoke();
                            }
                        }
                        finally
                        {
                            WorkingDecrement();
                        }
                    }
                });
            }
            else
                LogHelper.Instance.Log(
                    $"KioskClientServiceHealthListener.SendKioskFunctionCheck - bypassing kiosk events to cloud due to configuration flag being off");
        }

        /// <summary>
        /// Takes the numeric kiosk id directly, so no store number lookup happens, and it sends
        /// whether or not LiveCall is on.
        /// </summary>
        public void SendKioskEvents(long kioskId, List<KioskEvent> events)
        {
            Guid messageId = Guid.NewGuid();
            
            if (ServiceLocator.Instance.GetService<IConfiguration>().SendKioskEventsToKioskDataService)
            {
                ThreadPool.QueueUserWorkItem(async o =>
                {
                    WorkingIncrement();

                    try
                    {
                        LogHelper.Instance.Log("Enqueue call to remote KioskClientServiceHealthListener.SendKioskEvents");
                        // The report time is the local clock at the moment the pool thread makes
                        // the call, not when the events were passed in.
                        BaseResponse response = await ServiceLocator.Instance.GetService<IKioskClientService>().Data.KioskEvents(messageId, kioskId, DateTime.Now, events);

                        if (response.Success)
                            LogHelper.Instance.Log("Call to KioskClientService.KioskEvents successful");
                        else
                            LogHelper.Instance.Log($"Call to KioskClientService.KioskEvents failed, errors: {JsonConvert.SerializeObject(response.Errors)}");
                    }
                    catch (Exception ex)
                    {
                        LogHelper.Instance.Log("An unhandled exception was raised in KioskClientServiceHealthListener.SendKioskEvents.", ex);
                    }
                    finally
                    {
                        WorkingDecrement();
                    }
                });
            }
            else
                LogHelper.Instance.Log(
                    $"KioskClientServiceHealthListener.SendKioskEvents - bypassing kiosk events to cloud due to configuration flag being off");
        }
        #endregion

        #region Timer Methods
        /// <summary>
        /// Disposing and nulling the field lets StartPingTimer create a fresh timer later; calling
        /// it twice is harmless because of the null check.
        /// </summary>
        public void StopPingTimer()
        {
            if (m_pingTimer == null) return;

            m_pingTimer.Dispose();
            m_pingTimer = null;
        }
        /// <summary>
        /// A second call while a timer exists does nothing, so changing the period requires
        /// StopPingTimer first, as the PingPeriod setter does.
        /// </summary>
        public void StartPingTimer()
        {
            if (m_pingTimer != null) return;
            
            // A due time of zero fires the first ping immediately; later ticks use the period read
            // from settings when each tick finishes.
            m_pingTimer = new Timer(o =>
            {
                var setting = ServiceLocator.Instance.GetService<IMachineSettingsStore>();

                try
                {
                    // Passing -1 for both arguments suspends the timer, so a slow tick cannot
                    // overlap with the next one.
                    m_pingTimer?.Change(-1, -1);                    
                    // The store id is read from machine settings on every tick, so a kiosk
                    // configured after start-up picks up its id on the next ping.
                    Ping(setting.GetValue<string>("Store", "ID"));
                }
                catch (Exception ex)
                {
                    LogHelper.Instance.Log("An unhandled exception was raised in the HealthServicesProxy ping timer.", ex);
                }
                finally
                {
                    // Re-arms the timer in the finally with the current PingPeriod setting; with
                    // the default of 300000 ms, the next ping comes five minutes after this tick
                    // ends.
                    m_pingTimer?.Change(PingPeriod, PingPeriod);
                }
            }, null, 0, PingPeriod);
        }
        #endregion

        #region Data Pooling
        /// <summary>
        /// Last write wins: enqueuing "MinutesInMaintenance" with "5" and then with "0" before the
        /// next ping sends only "0".
        /// </summary>
        public void EnqueueStatistic(string name, string value)
        {
            lock (m_syncLock)
            {
                if (m_statistics.ContainsKey(name))
                    m_statistics[name] = value;
                else
                    m_statistics.Add(name, value);
            }
        }

        public void EnqueueProperty(string name, string value)
        {
            lock (m_syncLock)
            {
                // The indexer assignment adds or overwrites in one step, giving the same
                // last-write-wins rule as EnqueueStatistic.
                m_properties[name] = value;
            }
        }
        #endregion

        /// <summary>
        /// This matches the signature on the KCS interface (albeit a little different).
        /// Under simulation/test mode this sends an email via our corp system.
        /// </summary>
        public void SendEmail(string subject, string message)
        {
            // The recipients default to empty text, so no simulated email is sent until the
            // setting is filled in.
            if (!string.IsNullOrEmpty(Recipients))
            {
                MailMessage email = new MailMessage("kiosk.alerts@mail.example", Recipients, subject, message);
                SmtpClient client = new SmtpClient(SmtpServer);
                
                // Sends synchronously on the calling thread; an SMTP failure propagates to the
                // caller, which in the simulated alert and audit paths is their catch block.
                client.Send(email); 
            }
            else
                LogHelper.Instance.Log("> recipient list for simulated SendAlert was empty, email was not sent.");
        }

        /// <summary>
        /// Takes a response dictionary; a missing "ServerBusy" key means not busy. A present value
        /// is unboxed to bool, so a value of any other type makes the cast throw.
        /// </summary>
        public void UpdateOnlineStatus(IDictionary<string, object> response)
        {
            bool isServerBusy = response.ContainsKey("ServerBusy") && (bool) response["ServerBusy"];
            IsServerBusy = isServerBusy;
            RemoteServicesStatus = isServerBusy ? "Busy" : "Normal";
        }

        /// <summary>
        /// Both overloads keep IsServerBusy and RemoteServicesStatus in step: true stores "Busy",
        /// false stores "Normal".
        /// </summary>
        public void UpdateOnlineStatus(bool isServerBusy)
        {
            IsServerBusy = isServerBusy;
            RemoteServicesStatus = isServerBusy ? "Busy" : "Normal";
        }

        #region Properties
        /// <summary>
        /// Determines if the system makes a live call to KCS. 
        /// </summary>
        public bool LiveCall
        {
            // Every property in this region reads and writes the machine settings store on each
            // access under one section, with no cached copy; LiveCall defaults to false, so a
            // kiosk simulates until the setting is turned on.
            get => ServiceLocator.Instance.GetService<IMachineSettingsStore>().GetValue("Remote Services\\Health Services", "LiveCall", false);
            set => ServiceLocator.Instance.GetService<IMachineSettingsStore>().SetValue("Remote Services\\Health Services", "LiveCall", value);
        }     
        
        /// <summary>
        /// Ping Period measured in milliseconds.
        /// </summary>
        public int PingPeriod
        {
            // Read on every timer tick, so a value written straight to the store takes effect once
            // the current tick ends.
            get => ServiceLocator.Instance.GetService<IMachineSettingsStore>().GetValue("Remote Services\\Health Services", "PingPeriod", DefaultPingPeriod);
            set {
                ServiceLocator.Instance.GetService<IMachineSettingsStore>().SetValue("Remote Services\\Health Services", "PingPeriod", value);
                // Setting the period restarts the timer, which also fires an immediate ping
                // because a new timer starts with a due time of zero.
                StopPingTimer();
                StartPingTimer();
            }
        }

        /// <summary>
        /// Returns the config setting that reports when KCS servers are busy.
        /// </summary>
        public bool IsServerBusy
        {
            // Defaults to true, so until a status is stored the server is reported as busy.
            get => ServiceLocator.Instance.GetService<IMachineSettingsStore>().GetValue("Remote Services\\Health Services", "IsServerBusy", true);
            set => ServiceLocator.Instance.GetService<IMachineSettingsStore>().SetValue("Remote Services\\Health Services", "IsServerBusy", value);
        }

        /// <summary>
        /// Captures the SMTP server for email traffic.
        /// </summary>
        public string SmtpServer
        {
            get => ServiceLocator.Instance.GetService<IMachineSettingsStore>().GetValue("Remote Services\\Health Services", "SmtpServer", DefaultSmtpServer);
            set => ServiceLocator.Instance.GetService<IMachineSettingsStore>().SetValue("Remote Services\\Health Services", "SmtpServer", value);
        }

        /// <summary>
        /// Captures the email recipients for simulated alert traffic.
        /// </summary>
        public string Recipients
        {
            get => ServiceLocator.Instance.GetService<IMachineSettingsStore>().GetValue("Remote Services\\Health Services", "Recipients", DefaultRecipients);
            set => ServiceLocator.Instance.GetService<IMachineSettingsStore>().SetValue("Remote Services\\Health Services", "Recipients", value);
        }

        /// <summary>
        /// This exposes the online status of the remote services within KCS.
        /// </summary>
        public string RemoteServicesStatus
        {
            // Defaults to "Normal" when nothing is stored, even though IsServerBusy defaults to
            // true; UpdateOnlineStatus writes both together.
            get => ServiceLocator.Instance.GetService<IMachineSettingsStore>().GetValue("Remote Services\\Health Services", "RemoteServicesStatus", "Normal");
            set => ServiceLocator.Instance.GetService<IMachineSettingsStore>().SetValue("Remote Services\\Health Services", "RemoteServicesStatus", value);
        }

        /// <summary>
        /// Simulates a server busy error from calls into the service.
        /// </summary>
        public bool SimulateServerBusyError
        {
            get => ServiceLocator.Instance.GetService<IMachineSettingsStore>().GetValue("Remote Services\\Health Services", "SimulateServerBusyFailure", false);
            set => ServiceLocator.Instance.GetService<IMachineSettingsStore>().SetValue("Remote Services\\Health Services", "SimulateServerBusyFailure", value);
        }

        /// <summary>
        /// Simulates a communications error from calls into the service. This
        /// is normally indicative of a timeout/WCF/HTTP style failure in calls.
        /// </summary>
        public bool SimulateCommunicationsFailure
        {
            get => ServiceLocator.Instance.GetService<IMachineSettingsStore>().GetValue("Remote Services\\Health Services", "SimulateCommunicationFailure", false);
            set => ServiceLocator.Instance.GetService<IMachineSettingsStore>().SetValue("Remote Services\\Health Services", "SimulateCommunicationFailure", value);
        }
        #endregion
        #region Private/Protected/Internal Methods
        /// <summary>
        /// Called to maintain the state of the health service proxy and whether the first
        /// live ping has been sent.
        /// </summary>
        internal void UpdateFirstPingSent()
        {
            // Not interlocked; only a thread-pool ping writes it and CollectVersions reads it, and
            // a stale read at worst collects versions one extra time.
            m_wasFirstPingSent = true;
        }
        
        /// <summary>
        /// Called from CanSwitch; the reset only happens when the last shown view matches
        /// "maintenance_view" exactly, with a case-sensitive comparison.
        /// </summary>
        public void ResetMinutesInMaintenanceMode()
        {
            string lastView = ServiceLocator.Instance.GetService<IViewService>().GetLastShownView();

            // The IsNullOrEmpty check means a null last view skips the comparison instead of
            // throwing.
            if (!string.IsNullOrEmpty(lastView) && lastView.Equals("maintenance_view"))
            {
                //reset the minutesInMaintenance Statistic
                EnqueueStatistic("MinutesInMaintenance", "0");
            }
        }

        /// <summary>
        /// Gathers version information for all packages/bundles.
        /// </summary>
        private Dictionary<string, string> CollectVersions()
        {
            // Returns an empty dictionary once the first ping has gone out, which makes
            // SendKioskVersions bypass its call.
            var collection = new Dictionary<string, string>();
            
            if (!m_wasFirstPingSent)
            {
                IMacroService macro =  ServiceLocator.Instance.GetService<IMacroService>();
                // Missing HAL version macros are reported as "Not Found"; the engine version on
                // the next line has no such fallback.
                collection["Hal Service"] = macro["HALServiceVersion"] ?? "Not Found";
                collection["Hal Client"] = macro["HALVersion"] ?? "Not Found";
                collection["Kiosk Engine"] = macro["EngineVersion"];

                IDeviceServiceClientHelper dsc = ServiceLocator.Instance.GetService<IDeviceServiceClientHelper>();
                // The null-conditionals cover a missing device service helper or a missing version
                // on it, both reported as "Not Found".
                collection["Device Service"] = dsc?.DeviceServiceVersion?.ToString() ?? "Not Found";
                collection["Device Service Client"] = (dsc?.DeviceServiceClientVersion?.ToString() ?? "Not Found");

                // Bundle names share the dictionary with the fixed entries, so a bundle named like
                // one of them replaces that entry's value.
                foreach (var bundle in ServiceLocator.Instance.GetService<IResourceBundleService>().Bundles)
                    collection[bundle.Name] = bundle.Version.ToString();                
            }

            return collection;
        }

        /// <summary>
        /// Determines if the store number will be empty, which is only the case for kiosk
        /// software in an unconfigured state.
        /// </summary>
        private int VerifyStoreNumber(string number)
        {
            // Only the text "unconfigured", compared ignoring case, is replaced; any other value
            // goes straight to int.Parse.
            if (!string.IsNullOrEmpty(number) && string.Compare(number, "unconfigured", true) == 0)
            {
                var objectCache = ServiceLocator.Instance.GetService<IObjectCacheService>();
                if (objectCache != null)
                {
                    // The cached "NullKioskId" is used when present, else "1"; with no cache
                    // service the text stays "unconfigured" and the parse below throws.
                    number = objectCache.GetObject<string>("NullKioskId") ?? "1";
                }
            }

            // int.Parse throws for null, empty or non-numeric text, on the caller's thread; "0042"
            // yields 42.
            return int.Parse(number);
        }


        /// <summary>
        /// Performs an interlocked decrement for the m_working variable.
        /// </summary>

        private void WorkingDecrement()
        {
            // Interlocked keeps the count exact when several pool work items finish at the same
            // time.
            Interlocked.Decrement(ref m_working);
        }

        /// <summary>
        /// Performs an interlocked increment for the m_working variable.
        /// </summary>
        private void WorkingIncrement()
        {
            // Paired with WorkingDecrement in every work item; CanSwitch treats any count above
            // zero as busy.
            Interlocked.Increment(ref m_working);
        }
        #endregion
    }
}
