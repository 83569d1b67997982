/*
 * Defines how kiosk customer sessions are recorded. Sessions are started and looked up by id, and
 * a current session can be set. Views, view events, data, properties, the cart and the culture are
 * added to a session before it is ended, written to a file or sent on. The adders return an event,
 * data or session that can take further additions.
 */
using System.Collections.Generic;
using Brarito.KioskEngine.ComponentModel;
using Brarito.Rental.Model.ShoppingCart;

namespace Brarito.Rental.Model.Analytics
{
	public interface IAnalyticsService
	{
		IStoreManager StoreManager { get; }
		IMacroService MacroService { get; }
		IResourceBundleService BundleService { get; }
		IAnalyticsSession GetSession(string id);
		IAnalyticsSession CurrentSession { get; set; }
		IAnalyticsSession Start(string id, AnalyticsConstants.SessionType sessionType);
		void End(string sessionId, bool isAbandoned);
		void Remove(string sessionId);
		IAnalyticsEvent AddView(string name);
		void AddQueuedViewEvents();
		IAnalyticsEvent AddViewEvent(string action, string name);
		IAnalyticsEvent AddViewEvent(IAnalyticsEvent evt);
		IAnalyticsData AddData(IAnalyticsData analyticsData);
		IAnalyticsSession AddSessionProperty(string name, object value);
		IAnalyticsSession AddSessionProperty(string name, object value, string sessionId);
		IAnalyticsEvent AddEventProperty(string name, object value);
		/// <summary>
		/// Auth transaction info can target a session either by its id or by the session instance.
		/// </summary>
		IAnalyticsSession AddAuthTransactionInfo(string customerProfileNumber, string accountNumber, string transactionId, string sessionId);
		IAnalyticsSession AddAuthTransactionInfo(IAnalyticsSession session, string customerProfileNumber, string accountNumber, string transactionId);
		IAnalyticsSession AddROPFlowFalse();
		AnalyticsShoppingCart AddShoppingCart(IRentalShoppingCart sc);
		IAnalyticsEvent AddOrQueueViewEvent(IAnalyticsEvent evt);
		List<IAnalyticsEvent> QueuedAnalyticsEvents { get; }
		/// <summary>
		/// eventSubType may be left out and is then null, as ButtonPressEvent accepts.
		/// </summary>
		IAnalyticsEvent AddButtonPressEvent(string name, string eventSubType = null);
		IAnalyticsEvent AddCheckBoxEvent(string name, bool isChecked);
		/// <summary>
		/// One timeout overload takes no view name and leaves the choice of view to the
		/// implementation.
		/// </summary>
		IAnalyticsEvent AddTimeoutEvent(int timeOut);
		IAnalyticsEvent AddTimeoutEvent(string viewName, int timeOut);
		IAnalyticsSession AddCurrentCulture(string culture);
		void WriteToFile(string sessionId, string contents, string extension);
		void SendToKioskDataService(string sessionId);
		bool SessionExists(string sessionId);
	}
}
