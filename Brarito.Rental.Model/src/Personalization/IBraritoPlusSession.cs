/*
 * A customer's Brarito+ subscription in the session; active status and return time are computed,
 * not set.
 */
using System;

namespace Brarito.Rental.Model.Personalization
{
	public interface IBraritoPlusSession
	{
		long SubscriptionId { get; set; }
		IBraritoPlusPlanInfo BraritoPlusPlanInfo { get; set; }
		bool HasActiveSubscription { get; }
		TimeSpan RentalReturnTime { get; }
	}
}
