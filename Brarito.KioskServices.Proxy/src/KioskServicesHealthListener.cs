using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Threading;
using Brarito.Core;
using Brarito.KioskEngine.ComponentModel;
using Brarito.KioskEngine.ComponentModel.KioskServices;
using Brarito.KioskEngine.Environment;
using Brarito.KioskServices.Proxy.ComponentModel;
using Brarito.Rental.Model;
using Brarito.Rental.Model.KioskHealth;

// ReSharper disable InconsistentNaming

namespace Brarito.KioskServices.Proxy
{
    /// <summary>
    /// Provides the <see cref="IHealthServices"/> implementation that will broadcast <see cref="IKioskServices"/> health data to the Kiosk Services 
    /// application.
    /// </summary>
    internal class KioskServicesHealthListener : BaseHealthServicesBroadcast
    {
        /// <summary>
        /// Validates if this kiosk is online.
        /// </summary>
        /// <param name="messageId">The message id of the kiosk running the engine healthListener.</param>
        /// <param name="kioskId">The id of the kiosk.</param>
        /// <param name="versions">The list of versions from all KioskServices.</param>
        /// <param name="statistics">The Log Statistics</param>
        /// <param name="properties">The list of arbitrary properties related to the kiosk.</param>
        public override void Ping(Guid messageId, int kioskId, Dictionary<string, string> versions,
            Dictionary<string, string> statistics, Dictionary<string, string> properties)
        {
            var config = ServiceLocator.Instance.GetService<IKioskHealthConfiguration>();

            // Pinging is on by default, both when no health configuration is registered and when
            // its flag is null.
            if (config?.PingServiceEnabled ?? true)
            {
                // The ping runs on a thread-pool thread so the caller is never blocked by the
                // network call. Every exception is caught inside the work item, because an
                // unhandled exception on a pool thread would end the process.
                ThreadPool.QueueUserWorkItem
                (
                    o =>
                    {
                        try
                        {
                            // When the call is not live, the ping is only logged and nothing is
                            // sent.
                            if (Caller.LiveCall)
                            {
                                LogHelper.Instance.Log("Live call for KioskServicesHealthListener.Ping, URL: {0}", KioskServicesProxy.Instance.Url);

                                var macro = ServiceLocator.Instance.GetService<IMacroService>();
                                var ping = new
                                {
                                    MessageType = "KioskPing",
                                    MessageId = messageId,
                                    KioskId = kioskId,
                                    EngineVersion = macro["EngineVersion"],
                                    BundleVersion = macro["ProductVersion"],
                                    Versions = versions,
                                    Statistics = statistics,
                                    Properties = properties
                                };

                                // This ping goes out directly rather than through the queue. Its
                                // response is used right away for online status and for clock
                                // sync.
                                var response = KioskServicesProxy.Instance.ExecuteMessage(ping);

                                // The first-ping and online-status updates happen only after
                                // ExecuteMessage returns. If it throws, the catch below logs the
                                // error and neither is updated.
                                Caller.UpdateFirstPingSent();
                                Caller.UpdateOnlineStatus(response);
                                SynchronizeToServerTime(response);
                            }
                            else
                            {
                                LogHelper.Instance.Log("Simulating call to KioskServicesHealthListener.Ping", LogEntryType.Debug);
                            }
                        }
                        catch (Exception exception)
                        {
                            LogHelper.Instance.Log("An unhandled exception was raised in KioskServicesHealthListener.Ping.", exception);
                        }
                    }
                );
            }
        }

        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern bool SetLocalTime(ref SYSTEMTIME lpSystemTime);

        /// <summary>
        /// Win32 SYSTEMTIME: eight 16-bit fields in this exact order, 16 bytes in all. SetLocalTime
        /// reads the struct by position, so reordering or widening a field sends the wrong values
        /// to the OS clock.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1, Size = 16)]
        private struct SYSTEMTIME
        {
            public ushort Year;
            public ushort Month;
            public ushort DayOfWeek;
            public ushort Day;
            public ushort Hour;
            public ushort Minute;
            public ushort Second;
            public ushort Milliseconds;
        }

        /// <summary>
        /// Returns true only when the response has a ServerTime that can be read as a DateTime and
        /// differs from the current UTC time by more than one minute either way. A null response, a
        /// missing key or a value that fails to convert all give false; conversion failures are
        /// logged as E001.
        /// </summary>
        private static bool IsKioskTimeOutOfSync(IDictionary<string, object> response)
        {
            var outOfSync = false;

            if (response != null && response.ContainsKey("ServerTime"))
            {
                try
                {
                    var serverTime = response["ServerTime"].ToJson().ToObject<DateTime>();
                    // The parsed value is stamped as UTC so the subtraction is against UtcNow. For
                    // example, with a server time of 12:00:00 and a kiosk time of 12:01:30 UTC,
                    // the difference is 1.5 minutes and the clocks count as out of sync. A
                    // difference of exactly 1.0 minute does not.
                    serverTime = DateTime.SpecifyKind(serverTime, DateTimeKind.Utc);
                    var timeDiff = DateTime.UtcNow - serverTime;

                    if (Math.Abs(timeDiff.TotalMinutes) > 1)
                    {
                        outOfSync = true;
                    }
                }
                catch (Exception exception)
                {
                    LogHelper.Instance.LogError("E001", string.Format("Exception in HealthServicesProxy.IsKioskTimeOutOfSync.  {0}", exception));
                }
            }

            return outOfSync;
        }

        private static void SynchronizeToServerTime(IDictionary<string, object> response)
        {
            // response is used without a null check here, unlike in IsKioskTimeOutOfSync. Ping
            // only reaches this point after ExecuteMessage returns, and an exception from this
            // method is caught and logged by Ping's handler.
            if (response.ContainsKey("ServerTime"))
            {
                var storeServices = ServiceLocator.Instance.GetService<IStoreServices>();
                if (storeServices.SynchronizeTimeToServer)
                {
                    if (IsKioskTimeOutOfSync(response))
                    {
                        var engineApplication = ServiceLocator.Instance.GetService<IEngineApplication>();
                        // The clock is changed only when an engine application is registered and
                        // reports that it can shut down. Otherwise the kiosk keeps its current
                        // time and nothing is logged.
                        if (engineApplication != null && engineApplication.CanShutDown())
                        {
                            // The server time is read and compared again here, after the
                            // CanShutDown check. The clock changes only if the gap is still over
                            // one minute at this point.
                            var serverTime = response["ServerTime"].ToJson().ToObject<DateTime>();
                            serverTime = DateTime.SpecifyKind(serverTime, DateTimeKind.Utc);
                            var timeDiff = DateTime.UtcNow - serverTime;
                            if (Math.Abs(timeDiff.TotalMinutes) > 1)
                            {
                                // For example, a server time of 14:00:00 UTC on a kiosk at UTC-5
                                // becomes 09:00:00 local time, and that value is what gets written
                                // to the clock.
                                var localTime = serverTime.ToLocalTime();
                                LogHelper.Instance.Log("...There's more than a one minute variance between the server and client, setting local time to match server: {0}", localTime);
                                var s = new SYSTEMTIME
                                {
                                    Hour = (ushort)localTime.Hour,
                                    Minute = (ushort)localTime.Minute,
                                    Second = (ushort)localTime.Second,
                                    Milliseconds = (ushort)localTime.Millisecond,
                                    Month = (ushort)localTime.Month,
                                    Day = (ushort)localTime.Day,
                                    Year = (ushort)localTime.Year,
                                    DayOfWeek = (ushort)localTime.DayOfWeek
                                };
                                // SetLocalTime takes local wall-clock time, which is why the
                                // server's UTC value is turned into local time first. A false
                                // return leaves the clock unchanged. Win32Exception built right
                                // after the call picks up the last Win32 error, which SetLastError
                                // = true keeps.
                                if (!SetLocalTime(ref s))
                                {
                                    var win32Exception = new Win32Exception();
                                    LogHelper.Instance.Log("Unable to set the local time.", win32Exception);
                                }
                            }
                        }
                    }
                    else
                    {
                        LogHelper.Instance.Log("Kiosk time is in sync with server time.");
                    }
                }
            }
        }

        /// <summary>
        /// Forwards alerts to Kiosk Services to allow for alerting at the store level.
        /// </summary>
        /// <param name="messageId">The message id of the kiosk running the engine healthListener.</param>
        /// <param name="kioskId">The id of the kiosk.</param>
        /// <param name="alertType">The type of alert.</param>
        /// <param name="subType">The sub type of the alert.</param>
        /// <param name="message">The message associated with the alert.</param>
        /// <param name="dateTime">The date and time of the alert.</param>
        /// <param name="callback">This callback will be invoked by the local Kiosk Services and informs the caller of the result of the call. <see cref="RemoteServiceResult"/> </param>
        /// <param name="action">an action to execute on a successful remote call</param>
        /// <param name="skipQueue">whether or not to skip the queue and send a message to kiosk services, and bypass the queueing system</param>
        public override void SendAlert(Guid messageId, int kioskId, string alertType, string subType, string message,
            DateTime dateTime, RemoteServiceCallback callback, Action action, bool skipQueue)
        {
            // Each Send method checks its own configuration flag on the calling thread. When the
            // flag is off, nothing is queued, and the callback and action are never invoked.
            if(ServiceLocator.Instance.GetService<Rental.Model.IConfiguration>().SendKioskAlertsToKioskServices)
            {
                ThreadPool.QueueUserWorkItem
                (
                    o =>
                    {
                        ErrorList errorList = null;
                        var sendFailed = false;
                        try
                        {
                            // The WorkingIncrement here is matched by the WorkingDecrement in the
                            // innermost finally. That pairing keeps the count balanced even when
                            // the send, the action or the callback throws.
                            WorkingIncrement();
                            if (Caller.LiveCall)
                            {
                                LogHelper.Instance.Log("Enqueue call to remote KioskServicesHealthListener.SendAlert, URL: {0}", KioskServicesProxy.Instance.Url);

                                var macro = ServiceLocator.Instance.GetService<IMacroService>();
                                var remoteMessagePayload = new
                                {
                                    MessageType = "KioskAlert",
                                    MessageId = messageId,
                                    KioskId = kioskId,
                                    EngineVersion = macro["EngineVersion"],
                                    BundleVersion = macro["ProductVersion"],
                                    MessageSubType = subType,
                                    MessageText = message,
                                    MessageErrorType = alertType,
                                    Timestamp = dateTime
                                };

                                // With skipQueue, the alert is sent at once and any error ends up
                                // in the catch. errorList stays null in that case, so the callback
                                // reports success unless the send throws.
                                if (skipQueue)
                                {
                                    KioskServicesProxy.Instance.ExecuteMessage(remoteMessagePayload);
                                }
                                else
                                {
                                    // Alerts use queue priority 255. Audit events and function
                                    // checks use 254.
                                    errorList = ServiceLocator.Instance.GetService<IQueueService>().Enqueue(255, "KioskAlert", remoteMessagePayload);
                                }
                            }
                            else
                            {
                                LogHelper.Instance.Log("Simulating enqueue to KioskServicesHealthListener.SendAlert", LogEntryType.Debug);
                                // When the call is not live, the alert is sent by email through
                                // Caller instead.
                                Caller.SendEmail(string.Format("Test Alert: {0}, Kiosk ID: {1}, Date Time: {2}", alertType, kioskId, dateTime), message);
                            }
                        }
                        catch (Exception exception)
                        {
                            LogHelper.Instance.Log("An unhandled exception was raised in KioskServicesHealthListener.SendAlert.", exception);
                            sendFailed = true;
                        }
                        finally
                        {
                            try
                            {
                                LogHelper.Instance.Log("Invoking action from KioskServicesHealthListener.SendAlert");
                                // The action runs after every attempt, including failed ones and
                                // non-live calls, and before the callback is queued.
                                action?.Invoke();
                                var dotNetCallbackTarget = ServiceLocator.Instance.GetService<ICallbackService>();
                                if (callback != null && dotNetCallbackTarget != null)
                                {
                                    // Success starts as false when an exception was caught above,
                                    // otherwise true, and turns false when the queue returns an
                                    // ErrorList that contains an error.
                                    var remoteServiceResult = new RemoteServiceResult { Success = !sendFailed };
                                    if (errorList != null)
                                    {
                                        remoteServiceResult.Errors.AddRange(errorList);
                                        remoteServiceResult.Success = !remoteServiceResult.Errors.ContainsError();
                                    }

                                    dotNetCallbackTarget.EnqueueCallback(new RemoteServiceCallbackEntry
                                    {
                                        Callback = callback,
                                        Result = remoteServiceResult,
                                        Message = "Invoking callback from KioskServicesHealthListener.SendAlert."
                                    });
                                }
                            }
                            finally
                            {
                                WorkingDecrement();
                            }
                        }
                    }
                );
            }
            else
            {
                LogHelper.Instance.Log("KioskServicesHealthListener.SendAlert - bypassing kiosk alert to on premise due to configuration flag being off");
            }
        }

        /// <summary>
        /// Forwards audit events to Kiosk Services to allow for event services from the kiosk
        /// </summary>
        /// <param name="messageId">The message id of the kiosk running the engine healthListener.</param>
        /// <param name="kioskId">The id of the kiosk.</param>
        /// <param name="eventType">The event type from a managed event, <see cref="ManagedEvents"/></param>
        /// <param name="logDate">The date and time of the log entry <see cref="Core.LogHelper"/></param>
        /// <param name="userName">The name of the technician making the change, <see cref="Core.LogHelper"/></param>
        /// <param name="message">The message in the entry log, <see cref="Core.LogHelper"/></param>
        /// <param name="source">NA</param>
        /// <param name="callback">This callback will be invoked by the local Kiosk Services and informs the caller of the result of the call. <see cref="RemoteServiceResult"/> </param>
        public override void SendAuditEvent(Guid messageId, int kioskId, string eventType, DateTime logDate, string userName,
            string message, string source, RemoteServiceCallback callback)
        {
            // This method works like SendAlert, except that the callback service is looked up only
            // when a callback is given, and there is no action and no way to skip the queue.
            if(ServiceLocator.Instance.GetService<Rental.Model.IConfiguration>().SendAuditEventsToKioskServices)
            {
                ThreadPool.QueueUserWorkItem
                (
                    o =>
                    {
                        WorkingIncrement();
                        ErrorList errorList = null;
                        try
                        {
                            if (Caller.LiveCall)
                            {
                                LogHelper.Instance.Log("Enqueue call to remote IHealthServices.SendAuditEvent endpoints");

                                var macro = ServiceLocator.Instance.GetService<IMacroService>();
                                errorList =  ServiceLocator.Instance.GetService<IQueueService>().Enqueue
                                (
                                    254, "AuditEvent",
                                    new
                                    {
                                        MessageType = "AuditEvent",
                                        MessageId = messageId,
                                        KioskId = kioskId,
                                        EngineVersion = macro["EngineVersion"],
                                        BundleVersion = macro["ProductVersion"],
                                        AuditEventType = eventType,
                                        EventTime = logDate,
                                        UserName = userName.CheckNotAvailable(),
                                        Message = message,
                                        Source = source
                                    }
                                );
                            }
                            else
                            {
                                LogHelper.Instance.Log("Simulating enqueue to IHealthServices.SendAuditEvent", LogEntryType.Debug);
                                Caller.SendEmail(string.Format("Test Audit Event: {0}, Kiosk ID: {1}, Date Time: {2}, User Name: {3}, Source: {4}", eventType, kioskId, logDate, userName, source), message);
                            }
                        }
                        catch (Exception exception)
                        {
                            LogHelper.Instance.Log("An unhandled exception was raised in HealthServicesProxy.SendAuditEvent.", exception);
                        }
                        finally
                        {
                            try
                            {
                                if (callback != null)
                                {
                                    var dotNetCallbackTarget = ServiceLocator.Instance.GetService<ICallbackService>();
                                    if (dotNetCallbackTarget != null)
                                    {
                                        var remoteServiceResult = new RemoteServiceResult { Success = true };
                                        if (errorList != null)
                                        {
                                            remoteServiceResult.Errors.AddRange(errorList);
                                            remoteServiceResult.Success = !remoteServiceResult.Errors.ContainsError();
                                        }

                                        dotNetCallbackTarget.EnqueueCallback(new RemoteServiceCallbackEntry
                                        {
                                            Callback = callback,
                                            Result = remoteServiceResult,
                                            Message = "Invoking callback from HealthServicesProxy.SendAlert."
                                        });
                                    }
                                }
                            }
                            finally
                            {
                                WorkingDecrement();
                            }
                        }
                    }
                );
            }
            else
            {
               LogHelper.Instance.Log("KioskServicesHealthListener.SendAuditEvent - bypassing kiosk audit event to on premise due to configuration flag being off");
            }
        }

        /// <summary>
        /// Reports a list of KioskEvents to Kiosk Services
        /// </summary>
        /// <param name="messageId">The message id of the kiosk running the engine healthListener.</param>
        /// <param name="kioskId">The id of the kiosk.</param>
        /// <param name="notused">NA</param>
        /// <param name="events">List of Kiosk Events to be reported to Kiosk Services</param>
        public override void SendKioskEvents(Guid messageId, long kioskId, DateTime notused, IList<KioskEvent> events)
        {
            // Kiosk events are always queued through EnqueueKioskEvent, whether or not the call is
            // live. No callback or result is returned to the caller.
            if(ServiceLocator.Instance.GetService<Rental.Model.IConfiguration>().SendKioskEventsToKioskServices)
            {
                ThreadPool.QueueUserWorkItem(
                    o =>
                    {
                        WorkingIncrement();
                        try
                        {
                            var kioskEventPayload = new KioskEventsPayload();
                            kioskEventPayload.MessageId = messageId;
                            kioskEventPayload.MessageType = "KioskEvents";
                            kioskEventPayload.KioskId = kioskId;
                            var macroServ = ServiceLocator.Instance.GetService<IMacroService>();
                            kioskEventPayload.EngineVersion = macroServ["EngineVersion"];
                            kioskEventPayload.BundleVersion = macroServ["ProductVersion"];
                            // The whole event list is serialized as one JSON string and compressed
                            // into a single payload field. A null list serializes as JSON null.
                            kioskEventPayload.KioskEventsData = Newtonsoft.Json.JsonConvert.SerializeObject(events).CompressString();

                            LogHelper.Instance.Log("Enqueue call to remote KioskServicesHealthListener.SendKioskEvents, URL: {0}", KioskServicesProxy.Instance.Url);
                            ServiceLocator.Instance.GetService<IQueueService>().EnqueueKioskEvent(kioskEventPayload);

                        }
                        catch (Exception exception)
                        {
                            LogHelper.Instance.Log("An unhandled exception was raised in KioskClientServiceHealthListener.SendKioskEvents.", exception);
                        }
                        finally
                        {
                            WorkingDecrement();
                        }
                    }
                );
            }
            else
            {
                LogHelper.Instance.Log("KioskServicesHealthListener.SendKioskEvents - bypassing kiosk events to on premise due to configuration flag being off");
            }
        }
        
        /// <summary>
        /// Used to send kiosk function check results.
        /// </summary>
        /// <param name="messageId">The unique message id used to correlate a function check back to location in remote database.</param>
        /// <param name="kioskId">The id number of the kiosk.</param>
        /// <param name="userName">The name of the service user that ran the function check.</param>
        /// <param name="reportTime">The time the check was ran.  This is the same for all check results in a single method call.</param>
        /// <param name="verticalSlot">The result of the Vertical Slot check.</param>
        /// <param name="initTest">The result of the Init Test check.</param>
        /// <param name="vendDoor">The result of the Vend Door check.</param>
        /// <param name="trackTest">The result of the Track Test check.</param>
        /// <param name="snapDecode">The result of the Snap Decode check.</param>
        /// <param name="touchScreenDriver">The result of the Touch Screen check.</param>
        /// <param name="cameraDriver">The result of the Cameras Drive check.</param>
        /// <param name="callback">This callback will be invoked by the local Kiosk Services and informs the caller of the result of the call. <see cref="RemoteServiceResult" /></param>
        /// <param name="dotNetCallBack">The local action that is invoked when a callback is given but no callback service is available.</param>
        public override void SendKioskFunctionCheck(Guid messageId, int kioskId, string userName, DateTime reportTime, string verticalSlot, string initTest, string vendDoor, string trackTest, string snapDecode, string touchScreenDriver, string cameraDriver, RemoteServiceCallback callback, Action dotNetCallBack)
        {
            // This method works like SendAuditEvent. The difference is that when a callback is
            // given but no callback service is registered, dotNetCallBack is invoked instead, with
            // no result passed to it.
            if(ServiceLocator.Instance.GetService<Rental.Model.IConfiguration>().SendKioskFunctionChecksToKioskServices)
            {
                ThreadPool.QueueUserWorkItem(
                    o =>
                    {
                        ErrorList errorList = null;
                        try
                        {
                            WorkingIncrement();
                            if (Caller.LiveCall)
                            {
                                LogHelper.Instance.Log("Enqueue call to KioskServicesHealthListener.SendKioskFunctionCheck");

                                var macro = ServiceLocator.Instance.GetService<IMacroService>();
                                var remoteMessagePayload = new KioskFunctionCheckPayload
                                {
                                    MessageId = messageId,
                                    KioskId = kioskId,
                                    EngineVersion = macro["EngineVersion"],
                                    BundleVersion = macro["ProductVersion"],
                                    ReportTime = reportTime,
                                    UserName = userName.CheckNotAvailable(),
                                    VerticalSlot = verticalSlot,
                                    InitTest = initTest,
                                    VendDoor = vendDoor,
                                    TrackTest = trackTest,
                                    SnapDecode = snapDecode,
                                    TouchScreenDriver = touchScreenDriver,
                                    CameraDriver = cameraDriver
                                };

                                errorList = ServiceLocator.Instance.GetService<IQueueService>().Enqueue(254, "KioskFunctionCheck", remoteMessagePayload);
                            }
                            else
                            {
                                LogHelper.Instance.Log("Simulating enqueue to KioskServicesHealthListener.SendKioskFunctionCheck", LogEntryType.Debug);
                            }
                        }
                        catch (Exception exception)
                        {
                            LogHelper.Instance.Log("An unhandled exception was raised in KioskServicesHealthListener.SendKioskFunctionCheck!", exception);
                        }
                        finally
                        {
                            try
                            {
                                if (callback != null)
                                {
                                    var dotNetCallbackTarget = ServiceLocator.Instance.GetService<ICallbackService>();
                                    if (dotNetCallbackTarget != null)
                                    {
                                        var remoteServiceResult = new RemoteServiceResult { Success = true };
                                        if (errorList != null)
                                        {
                                            remoteServiceResult.Errors.AddRange(errorList);
                                            remoteServiceResult.Success = !remoteServiceResult.Errors.ContainsError();
                                        }

                                        dotNetCallbackTarget.EnqueueCallback(new RemoteServiceCallbackEntry
                                        {
                                            Callback = callback,
                                            Result = remoteServiceResult,
                                            Message = "Invoking callback from KioskServicesHealthListener.SendKioskFunctionCheck."
                                        });
                                    }
                                    else
                                    {
                                        dotNetCallBack?.Invoke();
                                    }
                                }
                            }
                            finally
                            {
                                WorkingDecrement();
                            }
                        }
                    }
                );
            }
            else
            {
                LogHelper.Instance.Log("KioskServicesHealthListener.SendKioskFunctionCheck - bypassing kiosk function check to on premise due to configuration flag being off");
            }
        }

        /// <summary>
        /// The caller is the HealthServicesProxy that supplies the live-call flag, email sending
        /// and the online-status updates used by this listener.
        /// </summary>
        internal KioskServicesHealthListener(HealthServicesProxy caller)
            : base(caller)
        {
        }
    }
}
