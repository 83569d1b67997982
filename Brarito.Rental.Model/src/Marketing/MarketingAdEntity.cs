/*
 * Defines an impression record for a campaign at one ad location, and a marketing ad that links
 * back to its campaign. MarketingAdImpression copies the campaign's schedule fields and adds an
 * impression window and a count.
 */
using System;
using Brarito.Rental.Model.Ads;
using Brarito.KioskEngine.ComponentModel;
using Brarito.Core;

namespace Brarito.Rental.Model.Marketing
{
	public class MarketingAdImpression
	{
		public Guid CampaignId
		{
			get;
			set;
		}
		public string Name
		{
			get;
			set;
		}
		public DateTime StartDate
		{
			get;
			set;
		}
		public DateTime EndDate
		{
			get;
			set;
		}
		public TimeSpan? StartTime
		{
			get;
			set;
		}
		public TimeSpan? EndTime
		{
			get;
			set;
		}
		/// <summary>
		/// The days-of-week mask is stored here as a plain int.
		/// </summary>
		public int? DaysOfWeek
		{
			get;
			set;
		}
		public DateTime ImpressionStartDate
		{
			get;
			set;
		}
		public DateTime ImpressionEndDate
		{
			get;
			set;
		}
		public int Count
		{
			get;
			set;
		}
		public AdLocation AdLocation
		{
			get;
			set;
		}
	}
	public class MarketingAd : IAd
	{
		public int? MinimumDisplay
		{
			get;
			set;
		}
		public string ImageName
		{
			get;
			set;
		}

		/// <summary>
		/// The image is built again on every read: the bitmap is fetched by ImageName from the
		/// resource bundle service, then converted by the bitmap cache service. A missing bundle
		/// service passes a null bitmap to the converter, and a missing cache service makes the
		/// result null.
		/// </summary>
		public System.Windows.Media.Imaging.BitmapImage Image
		{ get {
				var bitmap = ServiceLocator.Instance.GetService<IResourceBundleService>()?.GetBitmap(ImageName);
				return ServiceLocator.Instance.GetService<IBitmapCacheService>()?.ToBitmapImage(bitmap);
			}
		}

		public MarketingAdCampaign Campaign
		{
			get; set;
		}
	}
}
