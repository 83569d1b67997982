/*
 * Holds the signed-in customer's subscription state: the plan ids they may take up, and the
 * subscriptions they already hold, each with an end date, a status and per-benefit usage counts.
 * SubscriptionData creates both lists empty and exposes them through getters only, so callers fill
 * them in place with Add and never replace them. HasActiveStarzSubscription and
 * IsEligibleForSubscription are worked out again from those lists on every read, so they always
 * reflect what has been added so far.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Brarito.Rental.Model.Personalization
{
	/// <summary>
	/// The signed-in customer's subscriptions and the plans offered to them.
	/// </summary>
	public interface ISubscriptionData
	{
		string TempPassword { get; set; }
		bool SubscriptionServiceIsDown { get; set; }
		List<string> EligibleSubscriptionPlanIds { get; }
		List<IExistingSubscription> ExistingSubscriptions { get; }
		bool HasActiveStarzSubscription { get; }
		bool IsEligibleForSubscription(string subscriptionPlanId);
	}

	public class SubscriptionData : ISubscriptionData
	{
		public string TempPassword { get; set; }
		public bool SubscriptionServiceIsDown { get; set; }
		/// <summary>
		/// Never null. A plan id added twice changes no eligibility answer.
		/// </summary>
		public List<string> EligibleSubscriptionPlanIds { get; } = new List<string>();
		public List<IExistingSubscription> ExistingSubscriptions { get; } = new List<IExistingSubscription>();

		/// <summary>
		/// True when a STARZ subscription (ids STARZ_OFFER_n) has not ended.
		/// </summary>
		public bool HasActiveStarzSubscription => ExistingSubscriptions.Any(x => !x.HasSubscriptionEnded && x.SubscriptionId != null && x.SubscriptionId.StartsWith("STARZ", StringComparison.OrdinalIgnoreCase));

		public bool IsEligibleForSubscription(string subscriptionPlanId)
		{
			// A null id is answered false before the lookup. The match is exact and
			// case-sensitive, so "Plan1" does not match "PLAN1".
			return subscriptionPlanId != null && EligibleSubscriptionPlanIds.Contains(subscriptionPlanId);
		}
	}

	public interface IExistingSubscription
	{
		long CustomerSubscriptionId { get; set; }
		string SubscriptionId { get; set; }
		string SubscriptionPlanId { get; set; }
		long CampaignId { get; set; }
		DateTime? EndDate { get; set; }
		string SubscriptionTier { get; set; }
		SubscriptionPlanStatus Status { get; set; }
		BenefitUsageList BenefitUsages { get; set; }
		/// <summary>
		/// Implementations decide this from the end date; ExistingSubscription treats a missing end
		/// date as not ended.
		/// </summary>
		bool HasSubscriptionEnded { get; }
	}

	public class ExistingSubscription : IExistingSubscription
	{
		public long CustomerSubscriptionId { get; set; }
		public string SubscriptionId { get; set; }
		public string SubscriptionPlanId { get; set; }
		public long CampaignId { get; set; }
		public DateTime? EndDate { get; set; }
		public string SubscriptionTier { get; set; }
		public SubscriptionPlanStatus Status { get; set; }
		public BenefitUsageList BenefitUsages { get; set; }

		/// <summary>
		/// True once the end date has passed; compared in UTC as the plan info does; without an end date it runs on.
		/// </summary>
		public bool HasSubscriptionEnded => EndDate.HasValue && EndDate.Value < DateTime.UtcNow;
	}

	public class BenefitUsage
	{
		public string BenefitId { get; set; }
		/// <summary>
		/// Issued and Used are plain counts for one benefit; no limit ties one to the other here.
		/// </summary>
		public int Issued { get; set; }
		public int Used { get; set; }
	}

	public class BenefitUsageList : List<BenefitUsage>
	{
	}
}
