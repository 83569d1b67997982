/*
 * Plain data shapes for marketing ad campaigns: a container with a list of AdCampaign. Each
 * AdCampaign carries the same schedule and targeting fields as MarketingAdCampaign, but holds its
 * ads as a list of Ad instead of a dictionary by location.
 */
using System.Collections.Generic;

namespace Brarito.Rental.Model.Marketing
{
	public class MarketingAdData
	{
		public List<AdCampaign> MarketingAdCampaigns
		{
			get;
			set;
		}
	}
	public class AdCampaign
	{
		public System.Guid Id
		{
			get;
			set;
		}
		public string Name
		{
			get;
			set;
		}
		public System.DateTime StartDate
		{
			get;
			set;
		}
		public System.DateTime EndDate
		{
			get;
			set;
		}
		public System.TimeSpan? StartTime
		{
			get;
			set;
		}
		public System.TimeSpan? EndTime
		{
			get;
			set;
		}
		public DaysOfWeek? DaysOfWeek
		{
			get;
			set;
		}
		/// <summary>
		/// Unlike in MarketingAdCampaign, these lists have setters and no initializer, so they are
		/// null until assigned.
		/// </summary>
		public List<string> Banners
		{
			get;
			set;
		}
		public List<string> ExcludeBanners
		{
			get;
			set;
		}
		public List<long> Kiosks
		{
			get;
			set;
		}
		public List<long> ExcludeKiosks
		{
			get;
			set;
		}
		public List<string> Markets
		{
			get;
			set;
		}
		public List<string> ExcludeMarkets
		{
			get;
			set;
		}
		public List<Ad> Ads
		{
			get;
			set;
		}
	}
}
