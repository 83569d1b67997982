/*
 * Subscription kinds; STARZ and Starz are separate members with different values.
 */
namespace Brarito.Rental.Model.KioskProduct
{
	public enum SubscriptionType
	{
		BraritoPlus,
		STARZ,
		Starz
	}
}
