using System;
using System.Collections.Generic;

namespace Brarito.Rental.Model.Personalization
{
	/// <summary>
	/// A promo code stored on the customer's account.
	/// </summary>
	public interface IStoredPromoCode
	{
		string PromoCode { get; set; }
		long? CampaignId { get; set; }
		string CampaignName { get; set; }
		string UsageDescription { get; set; }
		string RedemptionTypeDescription { get; set; }
		DateTime? ExpirationDate { get; set; }
		string ExpirationText { get; set; }
		int? DaysUntilExpiration { get; set; }
	}

	public class StoredPromoCode : IStoredPromoCode
	{
		public string PromoCode { get; set; }
		public long? CampaignId { get; set; }
		public string CampaignName { get; set; }
		public string UsageDescription { get; set; }
		public string RedemptionTypeDescription { get; set; }
		public DateTime? ExpirationDate { get; set; }
		public string ExpirationText { get; set; }
		public int? DaysUntilExpiration { get; set; }
	}

	public class StoredPromoCodeCollection : List<IStoredPromoCode>
	{
	}
}
