/*
 * Outcome codes of a points-accrual estimate: offline, or status OK.
 */
namespace Brarito.Rental.Model.Loyalty
{
	public enum EstimateAccrualErrors
	{
		Offline,
		StatusOk
	}
}
