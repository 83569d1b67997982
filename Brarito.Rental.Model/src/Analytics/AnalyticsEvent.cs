/*
 * Builds a tree of session analytics events. Each event holds a type, a name, a local creation
 * time, a property map, child events and attached data. The Add methods fill these in. The
 * subclasses fix the event type and carry their extra values as read-only properties outside the
 * Properties map.
 */
using System;
using System.Collections.Generic;

namespace Brarito.Rental.Model.Analytics
{
	public class AnalyticsEvent : IAnalyticsEvent
	{
		public AnalyticsEvent(string eventType, string name)
		{
			EventType = eventType;
			Name = name;
			// This is the local clock time at construction, not the time the event is added to a
			// parent.
			Time = DateTime.Now;
		}

		public string EventType { get; }
		public string Name { get; }
		public DateTime Time { get; }
		public Dictionary<string, object> Properties { get; } = new Dictionary<string, object>();
		public List<IAnalyticsEvent> Events { get; } = new List<IAnalyticsEvent>();
		public List<IAnalyticsData> Data { get; } = new List<IAnalyticsData>();

		/// <summary>
		/// Adds the event and returns it, so its properties and data can be added next.
		/// </summary>
		public IAnalyticsEvent AddEvent(IAnalyticsEvent analyticsEvent)
		{
			if (analyticsEvent != null)
				Events.Add(analyticsEvent);
			// Returns the child, not this, so further calls chain onto the new event; a null child
			// is skipped and null comes back.
			return analyticsEvent;
		}

		public IAnalyticsEvent AddProperty(string name, object value)
		{
			// Setting an existing name overwrites its value; returning this lets AddProperty calls
			// chain.
			Properties[name] = value;
			return this;
		}

		public IAnalyticsData AddData(IAnalyticsData analyticsData)
		{
			if (analyticsData != null)
				Data.Add(analyticsData);
			return analyticsData;
		}
	}

	public class ViewShownEvent : AnalyticsEvent
	{
		public ViewShownEvent(string viewName) : base("ViewShown", viewName)
		{
		}
	}

	public class ViewEventData : AnalyticsEvent
	{
		/// <summary>
		/// The action becomes the EventType, unlike the other subclasses, which fix it.
		/// </summary>
		public ViewEventData(string action, string name) : base(action, name)
		{
		}
	}

	public class ButtonPressEvent : AnalyticsEvent
	{
		public ButtonPressEvent(string name, string eventSubType) : base("ButtonPress", name)
		{
			EventSubType = eventSubType;
		}

		public string EventSubType { get; }
	}

	public class CheckBoxEvent : AnalyticsEvent
	{
		public CheckBoxEvent(string name, bool isChecked) : base("CheckBox", name)
		{
			IsChecked = isChecked;
		}

		public bool IsChecked { get; }
	}

	public class TimeoutEvent : AnalyticsEvent
	{
		public TimeoutEvent(string viewName, int timeout, bool ttsEnabled) : base("Timeout", viewName)
		{
			Timeout = timeout;
			TTSEnabled = ttsEnabled;
		}

		public int Timeout { get; }
		public bool TTSEnabled { get; }
	}

	/// <summary>
	/// A promotion that a discount restriction ruled out, replaced by the default promotion.
	/// </summary>
	public class DiscountRestrictionEvent : AnalyticsEvent
	{
		public DiscountRestrictionEvent(string promotionName, string defaultPromotionName) : base("DiscountRestriction", promotionName)
		{
			DefaultPromotionName = defaultPromotionName;
		}

		public string DefaultPromotionName { get; }
	}
}
