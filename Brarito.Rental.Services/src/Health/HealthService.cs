/*
 * Sends kiosk health data to the kiosk client service, on a timer and on demand. Statistics and
 * properties are collected under a lock between pings; each Ping takes a snapshot, clears the
 * pending sets and sends them with the version list on a thread-pool work item. Alerts, audit
 * events, function-check results and kiosk events are each sent on their own work item, which logs
 * the outcome and, when a callback is given, enqueues a result built from any returned errors on
 * the callback service. Version data is gathered only until a ping completes without an exception.
 * The store number is turned into a kiosk id before any work is queued.
 */
using Newtonsoft.Json;
using Brarito.Core;
using Brarito.KioskEngine.ComponentModel;
using Brarito.KioskEngine.Environment;
using Brarito.KioskEngine.ComponentModel.KioskServices;
using Brarito.REDS.Framework;
using Brarito.Rental.Model;
using Brarito.Rental.Model.Health;
using Brarito.Rental.Model.KioskClientService;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Brarito.Rental.Services.Health
{
    /// <summary>
    /// The HealthService (Formerly KioskClientServicesHealthListener)
    /// is responsible for periodically pinging the Kiosk Client Service (KCS)
    /// and sending information about the current KE version, resource bundles,
    /// statistics and properties.
    /// </summary>
    public class HealthService : IHealthServices
    {
        #region Constants
        /// <summary>
        /// Ping interval in milliseconds (five minutes), used when the settings store has no
        /// PingPeriod value.
        /// </summary>
        private const int DefaultPingPeriod = 300000;
        private const string DefaultSmtpServer = "smtp.example";
        private const string DefaultRecipients = "";
        #endregion

        #region Fields
        /// <summary>
        /// Guards both pending dictionaries, which EnqueueStatistic and EnqueueProperty write from
        /// any thread while Ping snapshots and clears them.
        /// </summary>
        private readonly object m_syncLock = new object();
        private readonly Dictionary<string, string> m_statistics = new Dictionary<string, string>();
        private readonly Dictionary<string, string> m_properties = new Dictionary<string, string>();
        /// <summary>
        /// Set once a ping's sends finish without an exception; until then CollectVersions gathers
        /// the full version list on every ping.
        /// </summary>
        private bool m_wasFirstPingSent;
        private Timer m_pingTimer;

        /// <summary>
        /// Count of work items currently running, changed only through Interlocked.
        /// </summary>
        private int m_working = 0;
        #endregion

        #region Singleton Instance
        private HealthService()
        { }

        public static IHealthServices Instance => Singleton<HealthService>.Instance;
        #endregion

        #region Implementation of IHealthServices
        /// <summary>
        /// Gathers and sends everything pending in the background, so it returns before any network
        /// call completes.
        /// </summary>
        public void Ping(String storeNumber)
        {
            var messageId = Guid.NewGuid();
            // This runs on the calling thread, so a store number that does not parse throws to the
            // caller and nothing is queued or cleared.
            var kioskId = VerifyStoreNumber(storeNumber);

            var versions = CollectVersions();
            Dictionary<String, String> statistics;
            Dictionary<String, String> properties;

            // Snapshotting and clearing in one locked step means a value enqueued during a send
            // goes out with the next ping; the cleared values are not restored if the send later
            // fails.
            lock (m_syncLock)
            {
                statistics = m_statistics.ShallowCopy();
                m_statistics.Clear();
                properties = m_properties.ShallowCopy();
                m_properties.Clear();
            }

            // The lambda is async and the pool does not observe its task, so the try/catch inside
            // is what keeps send failures confined to a log entry.
            ThreadPool.QueueUserWorkItem(async _ =>
            {
                WorkingIncrement();
                try
                {
                    LogHelper.Instance.Log("Live call for KioskClientServiceHealthListener.Ping, original message id: {0}", messageId);
                    // The three sends run concurrently; if any of them throws, the await throws
                    // and the catch below logs it.
                    await Task.WhenAll(SendKioskVersions(kioskId, versions), SendKioskStatistics(kioskId, statistics), SendKioskProperties(kioskId, properties));

                    // Reached only when no send threw, so a service response that reports failure
                    // still marks the first ping as sent.
                    UpdateFirstPingSent();
                }
                catch (Exception ex)
                {
                    LogHelper.Instance.Log("An unhandled exception was raised in KioskClientServiceHealthListener.Ping.", ex);
                }
                finally
                {
                    WorkingDecrement();
                }
            });
        }

        private async Task SendKioskProperties(Int32 kioskId, IDictionary<String, String> properties)
        {
            // An empty set skips the remote call; SendKioskVersions and SendKioskStatistics below
            // follow the same rule.
            if (properties.Any())
            {
                await ServiceLocator.Instance.GetService<IKioskClientService>().Data.KioskProperties(kioskId, properties);
            }
            else
            {
                LogHelper.Instance.Log("KioskClientServicesHealthListener.SendKioskProperties() - bypassing live call due to no properties information to send up");
            }
        }

        private async Task SendKioskVersions(Int32 kioskId, IDictionary<String, String> versions)
        {
            // After the first successful ping CollectVersions returns an empty set, so later pings
            // take the bypass branch.
            if (versions.Any())
            {
                await ServiceLocator.Instance.GetService<IKioskClientService>().Data.KioskVersions(kioskId, versions);
            }
            else
            {
                LogHelper.Instance.Log("KioskClientServicesHealthListener.SendKioskVersions() - bypassing live call due to no version information to send up");
            }
        }

        private async Task SendKioskStatistics(Int32 kioskId, IDictionary<String, String> statistics)
        {
            if (statistics.Any())
            {
                await ServiceLocator.Instance.GetService<IKioskClientService>().Data.KioskStatistics(kioskId, statistics);
            }
            else
            {
                LogHelper.Instance.Log("KioskClientServicesHealthListener.SendKioskStatistics() - bypassing live call due to no statistics information to send up");
            }
        }

        /// <summary>
        /// Sends one alert in the background; action runs once the attempt ends, whatever its
        /// outcome, and callback is reported through the callback service.
        /// </summary>
        public void SendAlert(String storeNumber, String alertType, String subType, String message, DateTime dateTime, RemoteServiceCallback callback, Action action = null, bool skipQueue = false)
        {
            var messageId = Guid.NewGuid();
            var kioskId = VerifyStoreNumber(storeNumber);

            ThreadPool.QueueUserWorkItem(async _ =>
            {
                ErrorList errors = null;

                try
                {
                    WorkingIncrement();
                    LogHelper.Instance.Log("Enqueue call to KioskClientService.SendAlert, message id: {0}", messageId);
                    // The alert type text is converted to its numeric code before sending.
                    var response = await ServiceLocator.Instance.GetService<IKioskClientService>().Data.KioskAlert(messageId, kioskId, AlertTypes.ToAlertTypeNumeric(alertType), subType, message, dateTime);

                    if (response.Success)
                    {
                        LogHelper.Instance.Log("Call to KioskClientService.SendAlert successful");
                    }
                    else
                    {
                        LogHelper.Instance.Log("Call to KioskClientService.SendAlert failed, errors: " + JsonConvert.SerializeObject(response.Errors));
                        // Service errors are converted here so the finally block can copy them
                        // into the callback result.
                        errors = response.Errors.ToKEComponentModelErrors();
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

                        // Runs from the finally block, so it is invoked after a successful call, a
                        // failure response or an exception alike.
                        action?.Invoke();

                        if (callback != null)
                        {
                            var callbackService = ServiceLocator.Instance.GetService<ICallbackService>();
                            if (callbackService != null)
                            {
                                // The result starts as a success; an exception leaves errors null,
                                // so the callback is still told the call succeeded.
                                var remoteServiceResult = new RemoteServiceResult()
                                {
                                    Success = true
                                };

                                if (errors != null)
                                {
                                    foreach (var error in errors)
                                    {
                                        remoteServiceResult.AddError(error.Code, error.Description, error.Details);
                                    }

                                    // Success is recomputed from the copied errors, so it is false
                                    // only when ContainsError finds an error among them.
                                    remoteServiceResult.Success = !remoteServiceResult.Errors.ContainsError();
                                }

                                var remoteServiceCallback = new RemoteServiceCallbackEntry
                                {
                                    Callback = callback,
                                    Result = remoteServiceResult,
                                    Message = "Invoking callback from KioskServicesHealthListener.SendAlert."
                                };

                                callbackService.EnqueueCallback(remoteServiceCallback);
                            }
                        }
                    }
                    finally
                    {
                        // The nested finally makes sure the working count drops even if the action
                        // or callback code throws.
                        WorkingDecrement();
                    }
                }
            });
        }

        /// <summary>
        /// Same flow as SendAlert, without the extra action: an audit event is sent in the
        /// background and the outcome is enqueued for the callback.
        /// </summary>
        public void SendAuditEvent(String storeNumber, String eventType, DateTime logDate, String userName, String message, String source, RemoteServiceCallback callback)
        {
            var messageId = Guid.NewGuid();
            var kioskId = VerifyStoreNumber(storeNumber);

            ThreadPool.QueueUserWorkItem(async _ =>
            {
                WorkingIncrement();
                ErrorList errors = null;

                try
                {
                    LogHelper.Instance.Log("Enqueue call to remote KioskClientServiceHealthListener.SendAuditEvent endpoint");
                    var response = await ServiceLocator.Instance.GetService<IKioskClientService>().Data.AuditEvent(messageId, kioskId, eventType, logDate, userName, message, source);

                    if (response.Success)
                    {
                        LogHelper.Instance.Log("Call to KioskClientService.AuditEvent successful");
                    }
                    else
                    {
                        LogHelper.Instance.Log("Call to KioskClientService.AuditEvent failed, errors: " + JsonConvert.SerializeObject(response.Errors));
                        errors = response.Errors.ToKEComponentModelErrors();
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
                            var callbackService = ServiceLocator.Instance.GetService<ICallbackService>();
                            if (callbackService != null)
                            {
                                IRemoteServiceResult remoteServiceResult = new RemoteServiceResult()
                                {
                                    Success = true
                                };

                                if (errors != null)
                                {
                                    // The converted errors are appended as one list here instead
                                    // of entry by entry as in SendAlert.
                                    remoteServiceResult.Errors.AddRange(errors);
                                    remoteServiceResult.Success = !remoteServiceResult.Errors.ContainsError();
                                }

                                var remoteServiceCallback = new RemoteServiceCallbackEntry
                                {
                                    Callback = callback,
                                    Result = remoteServiceResult,
                                    Message = "Invoking callback from KioskClientServiceHealthListener.SendAuditEvent."
                                };

                                callbackService.EnqueueCallback(remoteServiceCallback);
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

        /// <summary>
        /// Sends the listed function-check results in the background and reports the outcome like
        /// SendAuditEvent.
        /// </summary>
        public void SendKioskFunctionCheck(String storeNumber, String userName, DateTime reportTime, string verticalSlot, string initTest, string vendDoor, string trackTest, string snapDecode, string touchScreenDriver, string cameraDriver, RemoteServiceCallback callback, Action dotNetCallBack)
        {
            //send up function check results                       
            
            Guid messageId = Guid.NewGuid();
            Int32 kioskId = VerifyStoreNumber(storeNumber);

            ThreadPool.QueueUserWorkItem(async _ =>
            {
                ErrorList errors = null;
                try
                {
                    WorkingIncrement();
                    LogHelper.Instance.Log("Enqueue call to KioskServicesHealthListener.SendKioskFunctionCheck");
                    var response = await ServiceLocator.Instance.GetService<IKioskClientService>().Data.KioskFunctionCheck(messageId, kioskId, userName, reportTime, verticalSlot, initTest,
                                                                                                                         vendDoor, trackTest, snapDecode, touchScreenDriver, cameraDriver);
                    if (response.Success)
                    {
                        LogHelper.Instance.Log("Call to KioskClientService.KioskFunctionCheck successful");
                    }
                    else
                    {
                        LogHelper.Instance.Log("Call to KioskClientService.KioskFunctionCheck failed, errors: " + JsonConvert.SerializeObject(response.Errors));
                        errors = response.Errors.ToKEComponentModelErrors();
                    }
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
                            var callbackService = ServiceLocator.Instance.GetService<ICallbackService>();
                            if (callbackService != null)
                            {
                                IRemoteServiceResult remoteServiceResult = new RemoteServiceResult()
                                {
                                    Success = true
                                };

                                if (errors != null)
                                {
                                    remoteServiceResult.Errors.AddRange(errors);
                                    remoteServiceResult.Success = !remoteServiceResult.Errors.ContainsError();
                                }

                                var remoteServiceCallback = new RemoteServiceCallbackEntry
                                {
                                    Callback = callback,
                                    Result = remoteServiceResult,
                                    Message = "Invoking callback from KioskServicesHealthListener.SendKioskFunctionCheck."
                                };

                                callbackService.EnqueueCallback(remoteServiceCallback);
                            }
                            else
                            {
                                // dotNetCallBack runs only when a script callback was given but no
                                // callback service is registered; in every other case it is not
                                // invoked.
                                dotNetCallBack?.Invoke();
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

        /// <summary>
        /// Unlike the other senders this takes the kiosk id directly, has no callback, and only
        /// logs the result.
        /// </summary>
        public void SendKioskEvents(Int64 kioskId, List<KioskEvent> events)
        {
            var messageId = Guid.NewGuid();

            ThreadPool.QueueUserWorkItem(async _ =>
            {
                WorkingIncrement();
                try
                {
                    LogHelper.Instance.Log("Enqueue call to remote KioskClientServiceHealthListener.SendKioskEvents");
                    BaseResponse response = await ServiceLocator.Instance
                        .GetService<IKioskClientService>()
                        .Data
                        .KioskEvents(messageId, kioskId, DateTime.Now, events);

                    if (response.Success)
                    {
                        LogHelper.Instance.Log("Call to KioskClientService.KioskEvents successful");
                    }
                    else
                    {
                        LogHelper.Instance
                            .Log("Call to KioskClientService.KioskEvents failed, errors: " + JsonConvert.SerializeObject(response.Errors));
                    }
                }
                catch (Exception ex)
                {
                    LogHelper.Instance
                        .Log("An unhandled exception was raised in KioskClientServiceHealthListener.SendKioskEvents.", ex);
                }
                finally
                {
                    WorkingDecrement();
                }
            });
        }

        /// <summary>
        /// Disposing and clearing the field lets StartPingTimer create a fresh timer afterwards.
        /// </summary>
        public void StopPingTimer()
        {
            if (m_pingTimer == null)
                return;

            m_pingTimer.Dispose();
            m_pingTimer = null;
        }

        /// <summary>
        /// Does nothing if a timer already exists; the due time of zero makes the first ping fire
        /// at once.
        /// </summary>
        public void StartPingTimer()
        {
            if (m_pingTimer != null)
                return;

            m_pingTimer = new Timer(_ =>
            {
                var settings = ServiceLocator.Instance.GetService<IMachineSettingsStore>();

                try
                {
                    // Pausing the timer while the tick runs keeps ticks from overlapping.
                    m_pingTimer?.Change(Timeout.Infinite, Timeout.Infinite);

                    // The store ID is read from machine settings on every tick, so a changed ID is
                    // used from the next ping on.
                    Ping(settings.GetValue<string>("Store", "ID"));
                }
                catch (Exception ex)
                {
                    LogHelper.Instance.Log("An unhandled exception was raised in HealthService ping timer.", ex);
                }
                finally
                {
                    // Rearms with PingPeriod read again from settings; the null check covers a
                    // timer stopped during the tick.
                    m_pingTimer?.Change(PingPeriod, PingPeriod);
                }
            }, null, 0, PingPeriod);
        }

        /// <summary>
        /// Enqueues a statistic for sending on the next ping. Sending a blank/null value
        /// will always be stored and sent to the server.
        /// </summary>
        /// <param name="name">The name of the statistic.</param>
        /// <param name="value">The value of the statistic.</param>
        public void EnqueueStatistic(string name, string value)
        {
            // A repeated name overwrites the earlier value, so only the latest value per name is
            // sent; a null name throws from the dictionary.
            lock (m_syncLock)
            {
                if (m_statistics.ContainsKey(name))
                {
                    m_statistics[name] = value;
                }
                else
                {
                    m_statistics.Add(name, value);
                }
            }
        }

        /// <summary>
        /// Enqueues a property for sending on the next ping. Sending a blank/null value
        /// will always be stored and sent to the server.
        /// </summary>
        /// <param name="name">The name of the property.</param>
        /// <param name="value">The value of the property.</param>
        public void EnqueueProperty(string name, string value)
        {
            lock (m_syncLock)
            {
                // The indexer adds or overwrites in one step, giving the same last-value-wins rule
                // as EnqueueStatistic.
                m_properties[name] = value;
            }
        }

        /// <summary>
        /// Stored in machine settings under the Health Services section, so the value outlives this
        /// instance.
        /// </summary>
        public Int32 PingPeriod
        {
            get
            {
                return ServiceLocator.Instance.GetService<IMachineSettingsStore>().GetValue("Remote Services\\Health Services", "PingPeriod", DefaultPingPeriod);
            }
            set
            {
                ServiceLocator.Instance.GetService<IMachineSettingsStore>().SetValue("Remote Services\\Health Services", "PingPeriod", value);

                // Restarting makes the new period apply at once, and the restarted timer pings
                // immediately.
                StopPingTimer();
                StartPingTimer();
            }
        }
        #endregion

        #region Internal Implementation
        internal void UpdateFirstPingSent()
        {
            m_wasFirstPingSent = true;
        }
        #endregion

        /// <summary>
        /// Queues a zero MinutesInMaintenance statistic only when the last view shown is exactly
        /// "maintenance_view" (case-sensitive); otherwise nothing is queued.
        /// </summary>
        public void ResetMinutesInMaintenanceMode()
        {
            var viewService = ServiceLocator.Instance.GetService<IViewService>();
            var lastViewName = viewService.GetLastShownView();
            if (!String.IsNullOrEmpty(lastViewName)
                && lastViewName.Equals("maintenance_view"))
            {
                EnqueueStatistic("MinutesInMaintenance", "0");
            }
        }

        private Dictionary<String, String> CollectVersions()
        {
            var versions = new Dictionary<String, String>();

            // Until the flag is set every ping rebuilds the full list; afterwards the empty
            // dictionary makes SendKioskVersions skip the call.
            if (!m_wasFirstPingSent)
            {
                var macro = ServiceLocator.Instance.GetService<IMacroService>();
                var helper = ServiceLocator.Instance.GetService<IDeviceServiceClientHelper>();

                // A missing macro value is sent as "Not Found"; the engine version has no such
                // fallback and may be null.
                versions["Hal Service"] = macro["HALServiceVersion"] ?? "Not Found";
                versions["Hal Client"] = macro["HALVersion"] ?? "Not Found";
                versions["Kiosk Engine"] = macro["EngineVersion"];
                versions["Device Service"] = helper?.DeviceServiceVersion?.ToString() ?? "Not Found";
                versions["Device Service Client"] = helper?.DeviceServiceClientVersion?.ToString() ?? "Not Found";

                // Bundle names/versions.
                foreach ( IBundleSpecifier bundle in ServiceLocator.Instance.GetService<IResourceBundleService>().Bundles )
                {
                    // Bundle names share the dictionary with the fixed keys above, so a bundle
                    // with one of those names replaces that entry.
                    versions[bundle.Name] = bundle.Version.ToString();
                }
            }            

            return versions;
        }

        /// <summary>
        /// Parses the store number into a kiosk id, replacing the case-insensitive value
        /// "unconfigured" with a cached NullKioskId or "1".
        /// </summary>
        private int VerifyStoreNumber(String number)
        {
            if (!String.IsNullOrEmpty(number))
            {
                if (String.Compare(number, "unconfigured", true) == 0)
                {
                    var cacheService = ServiceLocator.Instance.GetService<IObjectCacheService>();

                    if (cacheService != null)
                    {
                        // With no cache service, "unconfigured" is left as is and the parse below
                        // throws.
                        number = cacheService.GetObject<string>("NullKioskId") ?? "1";                       
                    }
                }
            }

            // Int32.Parse throws for null, empty or non-numeric text, and the callers do not catch
            // it before queueing.
            return Int32.Parse(number);
        }

        private void WorkingDecrement()
        {
            Interlocked.Decrement(ref m_working);  
        }

        private void WorkingIncrement()
        {
            Interlocked.Increment(ref m_working);
        }
    }

    /// <summary>This class provides extensions methods for internal types defined in this assembly. </summary> 
    internal static class Extensions
    {
        /// <summary>Converts from <c>Brarito.Rental.Model.Error</c> to <c>Brarito.KioskEngine.ComponentModel.Error</c>.</summary>
        ///
        /// <param name="source">The source errors.</param> 
        ///
        /// <returns>A new <c>ErrorList</c> instance or <c>null</c>.</returns>
        public static ErrorList ToKEComponentModelErrors(this List<Rental.Model.Error> source)
        {
            // Returns null, not an empty list, when the source is null or empty, so callers can
            // test for errors with a null check.
            ErrorList destination = null;
            if (source != null && source.Count > 0)
            {
                destination = new ErrorList();
                foreach (var error in source)
                {
                    // Each source message becomes the error description and details are left null,
                    // one destination error per source error.
                    destination.Add(KioskEngine.ComponentModel.Error.NewError(error.Code, error.Message, (string)null));
                }
            }

            return destination;
        }
    }
}
