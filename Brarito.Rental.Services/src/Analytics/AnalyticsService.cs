/*
 * Keeps analytics sessions in memory, keyed by id, with one CurrentSession that most Add* calls
 * write into; those calls return null when there is none. Start creates, registers and selects a
 * session, or returns the one already there. End stamps the session and, when configured, writes
 * its JSON to disk and queues a compressed copy for the kiosk data service. It then removes the
 * session. View events raised before any session exists can be held with AddOrQueueViewEvent and
 * replayed by AddQueuedViewEvents. The constructor starts a background task that deletes stored
 * session files older than seven days.
 */
using Newtonsoft.Json;
using Brarito.Core;
using Brarito.KioskDataServices.Proxy.ComponentModel;
using Brarito.KioskEngine.ComponentModel;
using Brarito.Rental.Model;
using Brarito.Rental.Model.Analytics;
using Brarito.Rental.Model.ShoppingCart;
using Brarito.Rental.Services.Configuration;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

namespace Brarito.Rental.Services.Analytics
{
    public class AnalyticsService : IAnalyticsService
    {
        /// <summary>
        /// Subfolder under the engine's DataPath that WriteToFile writes to and
        /// CleanupAnalyticsFiles prunes.
        /// </summary>
        private readonly string _analyticsSessionsPath = "AnalyticsSessions";
        /// <summary>
        /// Sessions by id. Start adds only ids that are not already present, so Add never sees a
        /// duplicate key from that path. End and Remove delete entries.
        /// </summary>
        private readonly IDictionary<string, IAnalyticsSession> _analyticsSessions = (IDictionary<string, IAnalyticsSession>)new Dictionary<string, IAnalyticsSession>();
        /// <summary>
        /// View events held while no CurrentSession exists. AddQueuedViewEvents drains them.
        /// </summary>
        private List<IAnalyticsEvent> _queuedAnalyticsEvents = new List<IAnalyticsEvent>();
        private readonly LogHelper _logger;
        private readonly IConfigurationService _configuration;
        private readonly IEngineApplication _engine;
        private IStoreManager _storeManager;
        private IMacroService _macroService;
        private IResourceBundleService _bundleService;

        public AnalyticsService(LogHelper logger, IConfigurationService configuration, IEngineApplication engine)
        {
            this._logger = logger;
            this._configuration = configuration;
            this._engine = engine;
            // The cleanup runs on a thread-pool task, so the constructor returns before any file
            // is deleted. It reads _engine, so it must stay after that assignment.
            this.CleanupAnalyticsFiles();
        }

        /// <summary>
        /// Resolved through the service locator on first read and cached. A null lookup is not
        /// cached, so it is retried on the next read.
        /// </summary>
        public IStoreManager StoreManager
        {
            get
            {
                if (this._storeManager == null)
                    this._storeManager = ServiceLocator.Instance.GetService<IStoreManager>();
                return this._storeManager;
            }
        }

        public IMacroService MacroService
        {
            get
            {
                if (this._macroService == null)
                    this._macroService = ServiceLocator.Instance.GetService<IMacroService>();
                return this._macroService;
            }
        }

        public IResourceBundleService BundleService
        {
            get
            {
                if (this._bundleService == null)
                    this._bundleService = ServiceLocator.Instance.GetService<IResourceBundleService>();
                return this._bundleService;
            }
        }

        /// <summary>
        /// A null or unknown id fails SessionExists, is logged, and yields null.
        /// </summary>
        public IAnalyticsSession GetSession(string id)
        {
            if (this.SessionExists(id))
                return this._analyticsSessions[id];
            this._logger.Log("AnalyticsService.GetSession(" + id + ") does not exist");
            return (IAnalyticsSession)null;
        }

        /// <summary>
        /// Start sets this to each new session. End clears it only when it ends that same session.
        /// </summary>
        public IAnalyticsSession CurrentSession { get; set; }

        public IAnalyticsSession Start(string id, AnalyticsConstants.SessionType sessionType)
        {
            try
            {
                this._logger.Log("AnalyticsService.Start({0}) requested", (object)id);
                // A repeated Start for an existing id returns that session unchanged. It does not
                // make it current and does not reset SessionType. A warning is logged when it is
                // not already current.
                IAnalyticsSession session = this.GetSession(id);
                if (session != null)
                {
                    this._logger.Log("Session " + id + " already exists");
                    if (session != this.CurrentSession)
                        this._logger.Log("AnalyticsService.Start(" + id + ") - a start session was requested that already exists and is not the current session", LogEntryType.Warning);
                    return session;
                }
                // The new session replaces any previous CurrentSession. The earlier one stays
                // registered until it is ended or removed.
                this.CurrentSession = (IAnalyticsSession)new AnalyticsSession(id, this._logger, this._configuration, this.StoreManager, this.MacroService, this.BundleService);
                // A null id makes Dictionary.Add throw. The catch logs this and returns null, but
                // CurrentSession has already been set on the line above.
                this._analyticsSessions.Add(id, this.CurrentSession);
                this._logger.Log("AnalyticsService.Start({0}) started", (object)id);
                // The enum value is stored by its name, so sessions can be told apart by type in
                // the serialized properties.
                this.CurrentSession.AddProperty("SessionType", (object)sessionType.ToString());
                return this.CurrentSession;
            }
            catch (Exception ex)
            {
                this._logger.Log("An unhandled exception was raised in AnalyticsService.Start.", ex);
                return (IAnalyticsSession)null;
            }
        }

        public void End(string sessionId, bool isAbandoned)
        {
            try
            {
                this._logger.Log("AnalyticsService.End({0}) requested", (object)sessionId);
                if (!this.SessionExists(sessionId))
                {
                    this._logger.Log("Session {0} doesn't exist", (object)sessionId);
                }
                else
                {
                    var session = this._analyticsSessions[sessionId];
                    IApplicationState service = ServiceLocator.Instance.GetService<IApplicationState>();
                    if (service != null)
                    {
                        // The accessibility flags are added only when true. A false flag leaves
                        // the property absent rather than storing false.
                        if (service.IsADAAccessible)
                            session.AddProperty("IsADA", (object)service.IsADAAccessible);
                        if (service.IsABEOn)
                            session.AddProperty("IsABE", (object)service.IsABEOn);
                    }
                    // session.End stamps EndTime and loads the A/B tests. It must run before
                    // ToJson so that both appear in the file and in the queued message.
                    session.End();

                    if (Configuration.Configuration.Instance.SendJsonKioskAnalyticsToKioskDataService)
                    {
                        // The indented JSON is kept locally as {sessionId}.json.
                        // SendToKioskDataService then serializes again in compact form for the
                        // queue, so it must run before Remove drops the session.
                        this.WriteToFile(sessionId, this.ToJson(sessionId), "json");
                        this.SendToKioskDataService(sessionId);
                    }
                    else
                    {
                        Brarito.Core.LogHelper.Instance.Log($"Bypassing Kiosk Data Services message AddKioskSessionJson due to SendJsonKioskAnalyticsToKioskDataService being turned off.");
                    }

                    // The session is removed whether or not it was sent. Later GetSession, ToJson
                    // or send calls for this id find nothing.
                    this.Remove(sessionId);
                    // Ending a session other than the current one leaves CurrentSession unchanged.
                    if (this.CurrentSession != null && this.CurrentSession.SessionId == sessionId)
                        this.CurrentSession = (IAnalyticsSession)null;
                    this._logger.Log("AnalyticsService.End({0}) ended", (object)sessionId);
                }
            }
            catch (Exception ex)
            {
                this._logger.Log("An unhandled exception was raised in AnalyticsService.End.", ex);
            }
        }

        /// <summary>
        /// Unknown or null ids return without logging.
        /// </summary>
        public void Remove(string sessionId)
        {
            try
            {
                if (!this.SessionExists(sessionId))
                    return;
                this._logger.Log("AnalyticsService.Remove: removing session {0}.", (object)sessionId);
                this._analyticsSessions.Remove(sessionId);
            }
            catch (Exception ex)
            {
                this._logger.Log("An unhandled exception was raised in AnalyticsService.Remove.", ex);
            }
        }

        public IAnalyticsEvent AddView(string name)
        {
            // This and the other CurrentSession forwarders return null when no session is current.
            return this.CurrentSession?.AddView(name);
        }

        public void AddQueuedViewEvents()
        {
            // Each queued event is replayed in order through AddViewEvent. The list is cleared
            // afterwards regardless of the results, so events replayed with no current session or
            // no current view are dropped.
            if (_queuedAnalyticsEvents != null)
            {
                foreach(var item in _queuedAnalyticsEvents)
                {
                    this.AddViewEvent(item);
                }

                _queuedAnalyticsEvents.Clear();
            }
        }

        public IAnalyticsEvent AddViewEvent(string action, string name)
        {
            return this.CurrentSession?.AddViewEvent(action, name);
        }

        public IAnalyticsData AddData(IAnalyticsData analyticsData)
        {
            return this.CurrentSession?.AddData(analyticsData);
        }

        /// <summary>
        /// Returns the current session, or null when there is none.
        /// </summary>
        public IAnalyticsSession AddSessionProperty(string name, object value)
        {
            if (this.CurrentSession != null)
                this.CurrentSession.AddProperty(name, value);
            return this.CurrentSession;
        }

        public IAnalyticsEvent AddEventProperty(string name, object value)
        {
            return this.CurrentSession?.AddEventProperty(name, value);
        }

        /// <summary>
        /// Writes to the session named by id rather than the current one. An unknown id returns
        /// null after GetSession logs it.
        /// </summary>
        public IAnalyticsSession AddSessionProperty(string name, object value, string sessionId)
        {
            IAnalyticsSession session = this.GetSession(sessionId);
            if (session != null)
                session.AddProperty(name, value);
            return session;
        }

        public IAnalyticsSession AddAuthTransactionInfo(string customerProfileNumber, string accountNumber, string transactionId, string sessionId)
        {
            IAnalyticsSession session = this.GetSession(sessionId);
            return this.AddAuthTransactionInfo(session, customerProfileNumber, accountNumber, transactionId);
        }

        /// <summary>
        /// A null session falls back to CurrentSession. The properties are written to the resolved
        /// session, which is the one returned.
        /// </summary>
        public IAnalyticsSession AddAuthTransactionInfo(IAnalyticsSession session, string customerProfileNumber, string accountNumber, string transactionId)
        {
            if (session == null)
                session = this.CurrentSession;
            if (session != null)
            {
                // Null, empty or whitespace values are skipped, so they never overwrite a value
                // stored earlier.
                if (!string.IsNullOrWhiteSpace(customerProfileNumber))
                    session.AddProperty("CustomerProfileNumber", (object)customerProfileNumber);
                if (!string.IsNullOrWhiteSpace(accountNumber))
                    session.AddProperty("AccountNumber", (object)accountNumber);
                if (!string.IsNullOrWhiteSpace(transactionId))
                    session.AddProperty("TransactionId", (object)transactionId);
            }
            return session;
        }

        public IAnalyticsSession AddROPFlowFalse()
        {
            // The ROPRecommendedProducts record with RecommendationsFlow false is attached through
            // the session's current view event. Nothing is recorded without a session or view.
            this.CurrentSession?.AddData((IAnalyticsData)new ROPRecommendedProducts()
            {
                RecommendationsFlow = false
            });
            return this.CurrentSession;
        }

        public AnalyticsShoppingCart AddShoppingCart(IRentalShoppingCart sc)
        {
            return this.CurrentSession?.AddShoppingCart(sc);
        }

        public IAnalyticsEvent AddViewEvent(IAnalyticsEvent evt)
        {
            try
            {
                // Exceptions from the session are logged and turned into a null result.
                return this.CurrentSession?.AddViewEvent(evt);
            }
            catch (Exception ex)
            {
                _logger.Log("AnalyticsService.AddViewEvent - An unhandled exception was raised in .", ex);
                return null;
            }
        }

        /// <summary>
        /// Without a session the event is queued and returned as-is. The return value therefore
        /// does not show whether it was recorded or only queued.
        /// </summary>
        public IAnalyticsEvent AddOrQueueViewEvent(IAnalyticsEvent evt)
        {
            if(this.CurrentSession != null)
            {
                return this.AddViewEvent(evt);
            }

            _queuedAnalyticsEvents.Add(evt);
            return evt;
        }

        /// <summary>
        /// Exposes the live queue list itself. Changes made by callers affect what
        /// AddQueuedViewEvents replays.
        /// </summary>
        public List<IAnalyticsEvent> QueuedAnalyticsEvents
        {
            get { return _queuedAnalyticsEvents; }
        }

        public IAnalyticsEvent AddButtonPressEvent(string name, string eventSubType = null)
        {
            try
            {
                return this.CurrentSession?.AddButtonPressEvent(name, eventSubType);
            }
            catch (Exception ex)
            {
                this._logger.Log("AnalyticsService.AddButtonPressEvent - An unhandled exception was raised", ex);
                return (IAnalyticsEvent)null;
            }
        }

        public IAnalyticsEvent AddCheckBoxEvent(string name, bool isChecked)
        {
            try
            {
                return this.CurrentSession?.AddCheckBoxEvent(name, isChecked);
            }
            catch (Exception ex)
            {
                this._logger.Log("AnalyticsService.AddCheckBoxEvent - An unhandled exception was raised", ex);
                return (IAnalyticsEvent)null;
            }
        }

        public IAnalyticsEvent AddTimeoutEvent(int timeOut)
        {
            // The view name comes from IViewService. It is null when that service is not
            // registered.
            return this.AddTimeoutEvent(ServiceLocator.Instance.GetService<IViewService>()?.GetCurrentViewAnalyticsName(), timeOut);
        }

        public IAnalyticsEvent AddTimeoutEvent(string viewName, int timeOut)
        {
            try
            {
                // The text-to-speech flag is false when no ITextToSpeechService is registered.
                return this.AddViewEvent((IAnalyticsEvent)new TimeoutEvent(viewName, timeOut, ServiceLocator.Instance.GetService<ITextToSpeechService>()?.TTSEnabled ?? false));
            }
            catch (Exception ex)
            {
                this._logger.Log("AnalyticsService.AddTimeoutEvent - An unhandled exception was raised", ex);
                return (IAnalyticsEvent)null;
            }
        }

        public IAnalyticsSession AddCurrentCulture(string culture)
        {
            // Returns null without a session or with a null or empty culture. Otherwise it returns
            // the session that AddProperty gives back.
            if (this.CurrentSession == null || string.IsNullOrEmpty(culture))
                return (IAnalyticsSession)null;
            return this.CurrentSession.AddProperty("CurrentCulture", (object)culture);
        }

        public void WriteToFile(string sessionId, string contents, string extension)
        {
            try
            {
                // The engine is resolved here through the locator rather than taken from _engine.
                // When it is missing, nothing is written and nothing is logged.
                IEngineApplication service = ServiceLocator.Instance.GetService<IEngineApplication>();
                if (service == null)
                    return;
                string path1 = Path.Combine(service.DataPath, this._analyticsSessionsPath);
                if (!Directory.Exists(path1))
                {
                    this._logger.Log("AnalyticsService.WriteToFile: {0} not found, creating directory.", (object)path1);
                    Directory.CreateDirectory(path1);
                }
                // For example, session "abc" with extension "json" becomes
                // DataPath/AnalyticsSessions/abc.json. File.WriteAllText replaces any existing
                // file of that name.
                string path = Path.Combine(path1, sessionId + "." + extension);
                this._logger.Log("AnalyticsService.WriteToFile: writing file {0}.", (object)path);
                File.WriteAllText(path, contents);
            }
            catch (Exception ex)
            {
                this._logger.Log("An unhandled exception was raised in AnalyticsService.WriteToFile.", ex);
            }
        }

        public void SendToKioskDataService(string sessionId)
        {
            try
            {
                this._logger.Log("AnalyticsService.SendToKioskDataService({0}) requested", (object)sessionId);
                if (!this.SessionExists(sessionId))
                {
                    this._logger.Log("Session {0} doesn't exist", (object)sessionId);
                }
                else
                {
                    IAnalyticsSession analyticsSession = this._analyticsSessions[sessionId];
                    IStoreManager service1 = ServiceLocator.Instance.GetService<IStoreManager>();
                    // Nothing is queued when no IQueueService is registered. The configured
                    // priority is cast to byte. SessionData holds compact JSON compressed by
                    // CompressString, and IsUnCompressed false marks it as compressed.
                    ServiceLocator.Instance.GetService<IQueueService>()?.Enqueue((byte)Configuration.Configuration.Instance.KioskAnalyticsMessagePriority, "AddKioskSessionJson", (object)new AddKioskSessionRequest()
                    {
                        // KioskId is 0 when no store manager is found. Start and end times are
                        // sent as local times in yyyy/MM/dd HH:mm:ss form.
                        KioskId = service1 != null ? (int)service1.KioskId : 0,
                        SessionId = sessionId,
                        StartTime = analyticsSession.StartTime.ToString("yyyy/MM/dd HH:mm:ss"),
                        EndTime = analyticsSession.EndTime.ToString("yyyy/MM/dd HH:mm:ss"),
                        IsUnCompressed = false,
                        SessionData = this.ToJson(sessionId, Formatting.None).CompressString()
                    });
                    this._logger.Log("AnalyticsService.SendToKioskDataService({0}) completed", (object)sessionId);
                }
            }
            catch (Exception ex)
            {
                this._logger.Log("An unhandled exception was raised in AnalyticsService.SendToKioskDataService.", ex);
            }
        }

        public bool SessionExists(string sessionId)
        {
            // This guard is needed because Dictionary.ContainsKey throws on a null key.
            if (sessionId == null)
                return false;
            return this._analyticsSessions.ContainsKey(sessionId);
        }

        /// <summary>
        /// Returns an empty string for an unknown id or a serialization failure. Null members are
        /// omitted. Dates carry up to six fractional-second digits, and trailing zeros are dropped
        /// by the F specifiers.
        /// </summary>
        private string ToJson(string sessionId, Formatting formatting = Formatting.Indented)
        {
            try
            {
                if (this.SessionExists(sessionId))
                {
                    JsonSerializerSettings settings = new JsonSerializerSettings()
                    {
                        DateFormatString = "yyyy'-'MM'-'dd'T'HH':'mm':'ss.FFFFFF",
                        NullValueHandling = NullValueHandling.Ignore,
                        Formatting = formatting
                    };
                    return JsonConvert.SerializeObject((object)this._analyticsSessions[sessionId], (JsonSerializerSettings)settings);
                }
            }
            catch (Exception ex)
            {
                this._logger.Log("An unhandled exception was raised in AnalyticsService.ToJson.", ex);
            }
            return string.Empty;
        }

        private void CleanupAnalyticsFiles()
        {
            // The task is not awaited. Its exceptions are logged inside it and never reach the
            // constructor.
            Task.Run((Action)(() =>
            {
                try
                {
                    this._logger.Log("AnalyticsService.CleanupAnalyticsFiles task started");
                    string path = Path.Combine(this._engine.DataPath, this._analyticsSessionsPath);
                    if (Directory.Exists(path))
                    {
                        // Picks top-level .xml and .json files whose creation time is more than
                        // seven days before the current local time.
                        var deleteFilePaths = Directory.GetFiles(path, "*.xml", SearchOption.TopDirectoryOnly).Where(fp => File.GetCreationTime(fp) < DateTime.Now.AddDays(-7)).ToList();
                        deleteFilePaths.AddRange(Directory.GetFiles(path, "*.json", SearchOption.TopDirectoryOnly).Where(fp => File.GetCreationTime(fp) < DateTime.Now.AddDays(-7)).ToList());

                        // Distinct removes paths listed twice. The Exists check skips files that
                        // disappeared after the listing.
                        foreach (string str in deleteFilePaths.Distinct())
                        {
                            if (File.Exists(str))
                            {
                                this._logger.Log("AnalyticsService.Initialize: deleting file {0}.", (object)str);
                                File.Delete(str);
                            }
                        }
                    }
                    this._logger.Log("AnalyticsService.CleanupAnalyticsFiles task complete");
                }
                catch (Exception ex)
                {
                    this._logger.Log("AnalyticsService.CleanupAnalyticsFiles - An unhandled exception was raised", ex);
                }
            }));
        }
    }
}
