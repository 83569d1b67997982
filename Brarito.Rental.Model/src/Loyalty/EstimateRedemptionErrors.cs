/*
 * Outcome codes of a redemption-points estimate: offline, or status OK.
 */
namespace Brarito.Rental.Model.Loyalty
{
	public enum EstimateRedemptionErrors
	{
		Offline,
		StatusOk
	}
}
