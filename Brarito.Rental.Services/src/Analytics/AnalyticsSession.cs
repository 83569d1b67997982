/*
 * Records one kiosk session's analytics: start and end times, kiosk id, named properties, view
 * events, an optional shopping cart and A/B test settings. AddView starts a view event that
 * becomes current. Later event, data and event-property calls attach to that view rather than to
 * the session, and return null before the first AddView. The constructor stamps StartTime and
 * seeds properties from the store manager, macro service and resource bundle. End stamps EndTime
 * and adds the A/B tests. The finally blocks are empty, so exceptions in the Add methods reach the
 * caller.
 */
using Newtonsoft.Json;
using Brarito.Core;
using Brarito.KioskEngine.ComponentModel;
using Brarito.Rental.Model;
using Brarito.Rental.Model.Analytics;
using Brarito.Rental.Model.ShoppingCart;
using Brarito.Rental.Services.Configuration;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
namespace Brarito.Rental.Services.Analytics
{
    public class AnalyticsSession : IAnalyticsSession
    {
        private readonly LogHelper _logger;
        private readonly IConfigurationService _configuration;
        private readonly IStoreManager _storeManager;
        private readonly IMacroService _macroService;
        private readonly IResourceBundleService _bundleService;

        /// <summary>
        /// Receives only the ViewShownEvent objects created by AddView. Other events are nested
        /// inside the current view.
        /// </summary>
        public List<IAnalyticsEvent> Events { get; } = new List<IAnalyticsEvent>();

        /// <summary>
        /// Keys are unique. AddProperty overwrites an existing value or removes the key when given
        /// null.
        /// </summary>
        public Dictionary<string, object> Properties { get; } = new Dictionary<string, object>();

        public List<ABTest> ABTests { get; } = new List<ABTest>();

        public AnalyticsSession(string sessionId, LogHelper logger, IConfigurationService configuration, IStoreManager storeManager, IMacroService macroService, IResourceBundleService bundleService)
        {
            this.StartTime = DateTime.Now;
            this.SessionId = sessionId;
            this._logger = logger;
            this._configuration = configuration;
            this._storeManager = storeManager;
            this._macroService = macroService;
            this._bundleService = bundleService;
            // Initialize relies on the collaborator fields assigned above. A failure there is
            // logged, and any properties not yet set are left out.
            this.Initialize();
        }

        public string SessionId { get; set; }

        public DateTime StartTime { get; set; }

        public DateTime EndTime { get; set; }

        public long KioskId { get; set; }

        public AnalyticsShoppingCart ShoppingCart { get; set; }

        public void End()
        {
            try
            {
                this.EndTime = DateTime.Now;
                // EndTime is taken first, then the configured A/B tests are appended.
                this.LoadABTests();
            }
            finally{}
        }

        public IAnalyticsEvent AddView(string name)
        {
            try
            {
                // The new view replaces the current one. Earlier views remain in Events but no
                // longer receive events.
                this._currentViewEvent = (IAnalyticsEvent)new ViewShownEvent(name);
                this.Events.Add(this._currentViewEvent);
                return this._currentViewEvent;
            }
            finally{}
        }

        public IAnalyticsEvent AddEventProperty(string name, object value)
        {
            try
            {
                this._currentViewEvent?.AddProperty(name, value);
                return this._currentViewEvent;
            }
            finally{}
        }

        public IAnalyticsEvent AddViewEvent(string action, string name)
        {
            try
            {
                // Returns null when no view has been added yet. Otherwise it returns what the
                // view's AddEvent returns.
                return this._currentViewEvent?.AddEvent((IAnalyticsEvent)new ViewEventData(action, name));
            }
            finally{}
        }

        public IAnalyticsEvent AddViewEvent(IAnalyticsEvent evt)
        {
            try
            {
                return this._currentViewEvent?.AddEvent(evt);
            }
            finally {}
        }

        public IAnalyticsEvent AddButtonPressEvent(string name, string eventSubType = null)
        {
            try
            {
                return this.AddViewEvent((IAnalyticsEvent)new ButtonPressEvent(name, eventSubType));
            }
            finally {}
        }

        public IAnalyticsEvent AddCheckBoxEvent(string name, bool isChecked)
        {
            try
            {
                return this.AddViewEvent(new CheckBoxEvent(name, isChecked));
            }
            finally { }
        }

        public IAnalyticsData AddData(IAnalyticsData analyticsData)
        {
            try
            {
                return this._currentViewEvent?.AddData(analyticsData);
            }
            finally{}
        }

        public IAnalyticsSession AddProperty(string name, object value)
        {
            try
            {
                // For example, AddProperty("X", null) deletes X if present, while a non-null value
                // sets or replaces it. The session is returned for chaining.
                if (value == null)
                {
                    if (this.Properties.ContainsKey(name))
                        this.Properties.Remove(name);
                }
                else
                    this.Properties[name] = value;
                return (IAnalyticsSession)this;
            }
            finally{}
        }

        /// <summary>
        /// Converts a RentalShoppingCart to an Analytic Shopping Cart.
        /// </summary>
        public AnalyticsShoppingCart AddShoppingCart(IRentalShoppingCart sc)
        {
            try
            {
                // The converted cart is stored only when it has regular or subscription items. An
                // empty conversion is still returned but does not replace a cart stored earlier.
                var analyticsCart = AnalyticsShoppingCart.ToShoppingCart(sc);

                if (analyticsCart.Items.Count > 0 || analyticsCart.SubscriptionItems.Count > 0)
                {
                    this.ShoppingCart = analyticsCart;
                }

                return analyticsCart;
            }
            finally { }
        }

        /// <summary>
        /// The view event that AddView set most recently. It is null until the first view.
        /// </summary>
        private IAnalyticsEvent _currentViewEvent { get; set; }

        private void Initialize()
        {
            try
            {
                // A null collaborator throws here, inside the try, and stops all the properties
                // that follow.
                this.KioskId = _storeManager.KioskId;
                this.Properties["Market"] = (object)this._storeManager.Market;
                this.Properties["Banner"] = (object)this._storeManager.Banner;
                this.Properties["DefaultCulture"] = (object)this._storeManager.GetDefaultCulture();
                // Product name and version are copied only when the macro service has a non-null
                // value for them.
                if (_macroService["ProductName"] != null)
                    this.Properties["Application"] = (object)_macroService["ProductName"];
                if (_macroService["ProductVersion"] != null)
                    this.Properties["ApplicationVersion"] = (object)_macroService["ProductVersion"];
                // Seeds CurrentCulture from the resource bundle's filter.
                // AnalyticsService.AddCurrentCulture may overwrite it later.
                if (_bundleService.Filter["culture"] != null)
                    this.Properties["CurrentCulture"] = (object)this._bundleService.Filter["culture"];
            }
            catch (Exception ex)
            {
                Brarito.Core.LogHelper.Instance.Log("AnalyticsSession.Initialize - An unhandled exception was raised", ex);
            }
            finally { }
        }

        private void LoadABTests()
        {
            try
            {
                string value = Configuration.Configuration.Instance.KioskSession.ABTesting.OutOfStockTitleDetails;
                string name = "OutOfStockTitleDetails";

                // The test is recorded unless its setting is null, empty or exactly "OFF". The
                // comparison is case-sensitive, so "off" is still recorded.
                if (!string.IsNullOrEmpty(value) && value != "OFF")
                    this.ABTests.Add(new ABTest() { Name = name, Value = value });
            }
            catch (Exception ex)
            {
                Brarito.Core.LogHelper.Instance.Log("AnalyticsSession.LoadABTests - An unhandled exception was raised", ex);
            }
        }

        /// <summary>
        /// Calls to this method are compiled in only when DEBUG is defined. It writes the whole
        /// session, indented, to a fixed Analytics.json, replacing that file each time.
        /// </summary>
        [Conditional("DEBUG")]
        private void WriteJsonFile()
        {
            try
            {
                if (Configuration.Configuration.Instance.SendJsonKioskAnalyticsToKioskDataService)
                {
                    JsonSerializerSettings settings = new JsonSerializerSettings()
                    {
                        DateFormatString = "yyyy'-'MM'-'dd'T'HH':'mm':'ss.FFFFFF",
                        NullValueHandling = NullValueHandling.Ignore,
                        Formatting = Formatting.Indented
                    };
                    string json = JsonConvert.SerializeObject((object)this, (JsonSerializerSettings)settings);
                    IEngineApplication service = ServiceLocator.Instance.GetService<IEngineApplication>();
                    if (service != null)
                    {
                        string path1 = Path.Combine(service.DataPath, "AnalyticsSessions");
                        if (!Directory.Exists(path1))
                        {
                            this._logger.Log("AnalyticsService.WriteJsonFile: {0} not found, creating directory.", (object)path1);
                            Directory.CreateDirectory(path1);
                        }
                        string path = Path.Combine(path1, "Analytics.json");
                        this._logger.Log("AnalyticsService.WriteJsonFile: writing file {0}.", (object)path);
                        File.WriteAllText(path, json);
                    }
                }
            }
            catch (Exception ex)
            {
                Brarito.Core.LogHelper.Instance.Log("AnalyticsSession.WriteJsonFile - An unhandled exception was raised", ex);
            }
        }
    }
}
