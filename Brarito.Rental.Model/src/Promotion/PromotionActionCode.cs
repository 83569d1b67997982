/*
 * Promo validation action codes; Default, listed first, is an unset field's value.
 */
namespace Brarito.Rental.Model
{
	public enum PromotionActionCode
	{
		Default,
		Accepted,
		ActivePromoWithPromoPrice,
		AddToCart,
		Loyalty,
		PostOffer,
		PreOffer,
		Purchase,
		Remove,
		Rental,
		ReturnOffer
	}
}
