/*
 * Status of a Brarito+ plan; Unknown is the zero default.
 */
namespace Brarito.Rental.Model.Personalization
{
	public enum SubscriptionPlanStatus
	{
		Unknown,
		Active
	}
}
