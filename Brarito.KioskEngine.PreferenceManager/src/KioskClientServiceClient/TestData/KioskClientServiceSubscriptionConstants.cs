/*
 * Groups string identifiers for subscriptions and for one subscription benefit into nested
 * classes, for use as compile-time constants.
 */
namespace Brarito.KioskEngine.PreferenceManager.KioskClientServiceClient.TestData
{
	public class KioskClientServiceSubscriptionConstants
	{
		public class SubscriptionIds
		{
			public const string BraritoPlusSubscriptionId = "RBPLUS";
			public const string StarzSubscriptionId = "STARZ";
		}

		public class SubscriptionBenefits
		{
			public const string BraritoPlusExtraNightCoverageId = "EXT_NGHT_1500";
		}
	}
}
