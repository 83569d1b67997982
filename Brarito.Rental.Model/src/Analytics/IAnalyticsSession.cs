/*
 * Records one customer session: its events, properties, A/B tests, id, kiosk, start and end times
 * and cart, with adders matching the service's per-session calls.
 */
using System;
using System.Collections.Generic;
using Brarito.Rental.Model.ShoppingCart;

namespace Brarito.Rental.Model.Analytics
{
	public interface IAnalyticsSession
	{
		List<IAnalyticsEvent> Events { get; }
		Dictionary<string, object> Properties { get; }
		List<ABTest> ABTests { get; }
		string SessionId { get; set; }
		DateTime StartTime { get; set; }
		DateTime EndTime { get; set; }
		long KioskId { get; set; }
		AnalyticsShoppingCart ShoppingCart { get; set; }
		void End();
		IAnalyticsEvent AddView(string name);
		IAnalyticsEvent AddEventProperty(string name, object value);
		IAnalyticsEvent AddViewEvent(string action, string name);
		IAnalyticsEvent AddViewEvent(IAnalyticsEvent evt);
		IAnalyticsEvent AddButtonPressEvent(string name, string eventSubType = null);
		IAnalyticsEvent AddCheckBoxEvent(string name, bool isChecked);
		IAnalyticsData AddData(IAnalyticsData analyticsData);
		/// <summary>
		/// Session-level properties return the session itself, while event properties return an
		/// event.
		/// </summary>
		IAnalyticsSession AddProperty(string name, object value);
		AnalyticsShoppingCart AddShoppingCart(IRentalShoppingCart sc);
	}
}
