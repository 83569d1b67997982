/*
 * One upsell pairing an original and an upsell product, with its group, type and the customer's
 * answer.
 */
namespace Brarito.Rental.Model.ShoppingCart
{
	public interface IUpsellItem
	{
		bool MatchesOrginalOrUpsellProductId(long productId);
		long OriginalProductId { get; set; }
		long UpsellProductId { get; set; }
		UpsellItemOfferResponse OfferResponse { get; set; }
		long ProductGroupId { get; set; }
		UpsellItemType TypeId { get; set; }
	}
}
