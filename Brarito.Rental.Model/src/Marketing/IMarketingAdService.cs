using System;
using Brarito.Rental.Model.Ads;

namespace Brarito.Rental.Model.Marketing
{
	/// <summary>
	/// Bit flags, so days combine with OR. For example, Saturday|Sunday is 65, and NotSet (0) means
	/// no day filter.
	/// </summary>
	[Flags]
	public enum DaysOfWeek : int
	{
		NotSet = 0,
		Sunday = 1,
		Monday = 2,
		Tuesday = 4,
		Wednesday = 8,
		Thursday = 16,
		Friday = 32,
		Saturday = 64
	}

	/// <summary>
	/// Campaign lifecycle for ads: load, then activate, then poll for a change of the active
	/// campaign.
	/// </summary>
	public interface IMarketingAdService : IAdService
	{
		/// <summary>
		/// Checks for the active campaign. Returns true if different.
		/// </summary>
		bool CheckForNewActiveCampaign();
		/// <summary>
		///	Filters and sorts the ads from the campaigns.
		/// </summary>
		void ActivateCampaigns();
		/// <summary>
		///	Loads the marketing ad campaigns.
		/// </summary>
		void LoadCampaigns();
    }
}
