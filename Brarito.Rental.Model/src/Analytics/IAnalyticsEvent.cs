using System;
using System.Collections.Generic;

namespace Brarito.Rental.Model.Analytics
{
	/// <summary>
	/// A recorded event of a session; a view event holds the events that happened on the view.
	/// </summary>
	public interface IAnalyticsEvent
	{
		string EventType { get; }
		string Name { get; }
		DateTime Time { get; }
		Dictionary<string, object> Properties { get; }
		List<IAnalyticsEvent> Events { get; }
		List<IAnalyticsData> Data { get; }
		IAnalyticsEvent AddEvent(IAnalyticsEvent analyticsEvent);
		IAnalyticsEvent AddProperty(string name, object value);
		IAnalyticsData AddData(IAnalyticsData analyticsData);
	}
}
