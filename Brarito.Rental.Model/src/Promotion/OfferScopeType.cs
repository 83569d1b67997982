/*
 * Where an offer applies: cart, session, next visit, stored, vend product.
 */
namespace Brarito.Rental.Model.Promotion
{
	public enum OfferScopeType
	{
		InCart,
		NextVisit,
		Session,
		StoredRedeemable,
		VendProduct
	}
}
