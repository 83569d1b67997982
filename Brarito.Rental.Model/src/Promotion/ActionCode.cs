/*
 * The two action kinds a customer offer can carry.
 */
namespace Brarito.Rental.Model.Promotion
{
	public enum ActionCode
	{
		MoneyOffPurchase,
		PreOffer
	}
}
