namespace Brarito.Rental.Model.Promotion
{
	public interface IDefaultPromo
	{
		string PromoCode { get; set; }
		string PromotionIntentCode { get; set; }
		double? Amount { get; set; }
	}
}
