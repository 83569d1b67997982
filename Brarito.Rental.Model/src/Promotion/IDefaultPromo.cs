/*
 * A promo code with its intent code and an optional amount.
 */
namespace Brarito.Rental.Model
{
	public interface IDefaultPromo
	{
		string PromoCode { get; set; }
		string PromotionIntentCode { get; set; }
		double? Amount { get; set; }
	}
}
