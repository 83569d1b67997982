/*
 * Holds a list of campaigns and returns a new list of those that target a given kiosk, banner and
 * market, in their original order.
 */
using System.Collections.Generic;

namespace Brarito.Rental.Model.Marketing
{
	public class MarketingAdCampaignGroup
	{
		private List<MarketingAdCampaign> _marketingAdCampaigns = new List<MarketingAdCampaign>();

		public List<MarketingAdCampaign> MarketingAdCampaigns => _marketingAdCampaigns;

		/// <summary>
		/// Only targeting is checked here; IsActive is not called, so campaigns outside their
		/// schedule are also returned.
		/// </summary>
		public List<MarketingAdCampaign> GetCampaigns(long kioskId, string banner, string market)
		{
			var valid = new List<MarketingAdCampaign>();
			_marketingAdCampaigns.ForEach(item => 
			{
				if(item.IsValidIn(kioskId, banner, market))
				{
					valid.Add(item);
				}
			});
			return valid;
		}
	}
}
