/*
 * Details of a Brarito+ subscription plan: id, tier, status and end date. HasSubscriptionEnded has
 * no setter, so implementations compute it rather than store it.
 */
using System;
using Brarito.Rental.Model.KioskClientService.Subscriptions;

namespace Brarito.Rental.Model.Personalization
{
	public interface IBraritoPlusPlanInfo
	{
		string PlanId { get; set; }
		BraritoPlusSubscriptionTier SubscriptionTier { get; set; }
		SubscriptionPlanStatus SubscriptionStatus { get; set; }
		bool IsEarnPointsFor1ExtraNightAvailable { get; set; }
		DateTime? SubscriptionEndDate { get; set; }
		bool HasSubscriptionEnded { get; }
	}
}
