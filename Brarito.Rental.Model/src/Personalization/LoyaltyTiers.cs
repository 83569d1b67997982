/*
 * Loyalty tier of a session; None is the zero default.
 */
namespace Brarito.Rental.Model.Personalization
{
	public enum LoyaltyTiers
	{
		None,
		Basic,
		Standard
	}
}
