/*
 * Kinds of opt-in the kiosk can record, including accepted, declined and ignored marketing
 * opt-ins.
 */
namespace Brarito.Rental.Model.Personalization
{
	public enum KioskOptInItemId
	{
		Accepted_Marketing_Opt_In,
		AvodLeadGenerationOffer,
		BraritoPlusLeadGeneration,
		Declined_Marketing_Opt_In,
		Ignored_Marketing_Opt_In,
		RBXMarketing,
		RBXMarketingTextClub
	}
}
