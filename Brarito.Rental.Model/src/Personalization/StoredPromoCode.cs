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
		int CampaignId { get; set; }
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
		public int CampaignId { get; set; }
		public string CampaignName { get; set; }
		public string UsageDescription { get; set; }
		public string RedemptionTypeDescription { get; set; }
		public DateTime? ExpirationDate { get; set; }
		public string ExpirationText { get; set; }
		public int? DaysUntilExpiration { get; set; }
	}

	public class StoredPromoCodeCollection : List<IStoredPromoCode>
	{
		/// <summary>
		/// The stored promo codes of a Brarito+ promo campaign (one the data service knows by the code's campaign).
		/// </summary>
		public List<IStoredPromoCode> GetBraritoPlusPromos()
		{
			var dataService = Brarito.Core.ServiceLocator.Instance.GetService<DataService.IDataService>();
			return FindAll(code => dataService?.GetBraritoPlusPromoCampaign(code.CampaignId) != null);
		}
	}
}
