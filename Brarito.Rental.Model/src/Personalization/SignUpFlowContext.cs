/*
 * The point in the kiosk where a sign-up flow was started.
 */
namespace Brarito.Rental.Model.Personalization
{
	public enum SignUpFlowContext
	{
		AccountLink,
		BraritoPlusPinUpdate,
		MarketingPerks1,
		MarketingPerks2,
		Nav,
		Navigation,
		NewMemberWorkflow,
		NonBypassWorkFlow,
		Payment,
		Perks,
		PurchaseFlow,
		TxnFlow,
		Upsell
	}
}
