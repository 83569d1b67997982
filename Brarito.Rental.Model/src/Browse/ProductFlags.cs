/*
 * The flags a product tile can carry; ProductFlagCollection builds one entry per member, None
 * included.
 */
namespace Brarito.Rental.Model.Browse
{
	public enum ProductFlags
	{
		None,
		Category,
		FlashDeal,
		LoyaltyPick,
		NewInGames,
		NewInStore,
		NewToIndustry,
		NotAvailable,
		OutOfStock,
		Points,
		PointsCannotRedeem,
		Sweepstakes,
		TrendingNow
	}
}
