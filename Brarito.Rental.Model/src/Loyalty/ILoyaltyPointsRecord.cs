/*
 * Points one product earns or needs, whether to redeem them, and whether redemption is possible at
 * all.
 */
namespace Brarito.Rental.Model.Loyalty
{
	public interface ILoyaltyPointsRecord
	{
		int ? PointsToBeEarned { get; set; }
		int ? PointsToRedeem { get; set; }
		bool ToBeRedeemed { get; set; }
		bool CanRedeem { get; }
		void Clone(ILoyaltyPointsRecord source);
	}
}
