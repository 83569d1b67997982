namespace Brarito.Rental.Model.Promotion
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
