/*
 * A marketing ad campaign with a date range, an optional daily time window, a day-of-week mask,
 * include and exclude lists for kiosk, banner and market, and its ads keyed by location. IsValidIn
 * decides whether the campaign applies to a kiosk, banner and market. IsActive decides whether it
 * runs at a given moment. The list and dictionary properties have no setters and return the
 * backing collections, so callers change their contents in place.
 */
using Brarito.Rental.Model.Ads;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Brarito.Rental.Model.Marketing
{
	public class MarketingAdCampaign
	{
		private List<string> _banners = new List<string>();
		private List<string> _excludeBanners = new List<string>();
		private List<string> _markets = new List<string>();
		private List<string> _excludeMarkets = new List<string>();
		private List<long> _kiosks = new List<long>();
		private List<long> _excludeKiosks = new List<long>();
		private Dictionary<AdLocation, MarketingAd> _ads = new Dictionary<AdLocation, MarketingAd>();

		public Guid Id { get; set; }

		public string Name { get; set; }

		public DateTime StartDate { get; set; }

		public DateTime EndDate { get; set; }

		public TimeSpan? StartTime { get; set; }

		public TimeSpan? EndTime { get; set; }

		public DaysOfWeek? DaysOfWeek { get; set; }

		public List<string> Banners => _banners;

		public List<string> ExcludeBanners => _excludeBanners;

		public List<long> Kiosks => _kiosks;

		public List<long> ExcludeKiosks => _excludeKiosks;

		public List<string> Markets => _markets;

		public List<string> ExcludeMarkets => _excludeMarkets;

		public Dictionary<AdLocation, MarketingAd> Ads => _ads;

		/// <summary>
		/// Checks in a fixed order: kiosk include, kiosk exclude, banner include, banner exclude,
		/// market include, market exclude, and the first hit decides. An include match returns true
		/// even if a later exclude list would match. For example, with Kiosks {5} and Banners
		/// {"A"}, kiosk 7 with banner "a" misses the kiosk list, then matches the banner list and
		/// returns true.
		/// </summary>
		public bool IsValidIn(long kioskId, string banner, string market)
		{
			var isValidInKiosk = true;

			if (HasKiosksSet)
			{
				// Once any include list is set, the campaign is invalid unless some include list
				// matches later.
				isValidInKiosk = false;
				if (Kiosks.Contains(kioskId))
				{
					return true;
				}
			}

			// The exclude list is checked only after the include list at the same level missed, so
			// a kiosk in both Kiosks and ExcludeKiosks is valid.
			if (HasExcludeKiosksSet && ExcludeKiosks.Contains(kioskId))
			{
				return false;
			}

			if (HasBannersSet)
			{
				isValidInKiosk = false;
				// The comparison uses the current culture and ignores case, so "east" matches
				// "East".
				if (Banners.Contains(banner, StringComparer.CurrentCultureIgnoreCase))
				{
					return true;
				}
			}

			if (HasExcludeBannersSet && ExcludeBanners.Contains(banner, StringComparer.CurrentCultureIgnoreCase))
			{
				return false;
			}

			if (HasMarketsSet)
			{
				isValidInKiosk = false;
				if (Markets.Contains(market, StringComparer.CurrentCultureIgnoreCase))
				{
					return true;
				}
			}

			if (HasExcludeMarketsSet && ExcludeMarkets.Contains(market, StringComparer.CurrentCultureIgnoreCase))
			{
				return false;
			}

			// Reached only when nothing matched: true if no include list is set, otherwise false.
			return isValidInKiosk;
		}

		/// <summary>
		/// Bounds are compared as full DateTime values and both ends count. If EndDate holds
		/// midnight, any later time on that day falls outside the range.
		/// </summary>
		public bool IsActive(DateTime dt)
		{
			if (dt < StartDate || dt > EndDate)
			{
				return false;
			}
			// A null mask or NotSet means every day qualifies.
			if (DaysOfWeek != null && DaysOfWeek != Model.Marketing.DaysOfWeek.NotSet)
			{
				if (!IsDayOfWeek(DaysOfWeek.Value, dt.DayOfWeek))
				{
					return false;
				}
			}
			// The time window applies only when both ends are set.
			if (StartTime != null && EndTime != null)
			{
				// Same-day window, where both ends count.
				if (StartTime <= EndTime)
				{
					if (dt.TimeOfDay < StartTime || dt.TimeOfDay > EndTime)
					{
						return false;
					}
				}
				else
				{
					// Overnight window, for example 22:00 to 06:00. At 23:00 the time is not
					// before the start, so it passes. At 03:00 it is before the start but not
					// after the end, so it passes. At 12:00 it is before the start and after the
					// end, so it is rejected.
					if (dt.TimeOfDay < StartTime)
					{
						if (dt.TimeOfDay > EndTime)
						{
							return false;
						}
					}
				}
			}

			return true;
		}

		/// <summary>
		/// Maps a System.DayOfWeek onto its flag bit. For Monday with mask Monday|Friday (34), 34
		/// &amp; 2 = 2, which is greater than 0, so the result is true.
		/// </summary>
		private bool IsDayOfWeek(DaysOfWeek daysOfWeek, System.DayOfWeek dayOfWeek)
		{
			switch (dayOfWeek)
			{
				case System.DayOfWeek.Sunday:
					return ((daysOfWeek & Model.Marketing.DaysOfWeek.Sunday) > 0);
				case System.DayOfWeek.Monday:
					return ((daysOfWeek & Model.Marketing.DaysOfWeek.Monday) > 0);
				case System.DayOfWeek.Tuesday:
					return ((daysOfWeek & Model.Marketing.DaysOfWeek.Tuesday) > 0);
				case System.DayOfWeek.Wednesday:
					return ((daysOfWeek & Model.Marketing.DaysOfWeek.Wednesday) > 0);
				case System.DayOfWeek.Thursday:
					return ((daysOfWeek & Model.Marketing.DaysOfWeek.Thursday) > 0);
				case System.DayOfWeek.Friday:
					return ((daysOfWeek & Model.Marketing.DaysOfWeek.Friday) > 0);
				case System.DayOfWeek.Saturday:
					return ((daysOfWeek & Model.Marketing.DaysOfWeek.Saturday) > 0);
			}
			return false;
		}

		/// <summary>
		/// These helpers treat a null list and an empty list the same, as not set.
		/// </summary>
		private bool HasKiosksSet => Kiosks != null && Kiosks.Count > 0;

		private bool HasBannersSet => Banners != null && Banners.Count > 0;

		private bool HasMarketsSet => Markets != null && Markets.Count > 0;

		private bool HasExcludeKiosksSet => ExcludeKiosks != null && ExcludeKiosks.Count > 0;

		private bool HasExcludeBannersSet => ExcludeBanners != null && ExcludeBanners.Count > 0;

		private bool HasExcludeMarketsSet => ExcludeMarkets != null && ExcludeMarkets.Count > 0;
	}
}
