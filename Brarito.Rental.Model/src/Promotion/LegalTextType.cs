/*
 * Which kind of legal or message text an offer shows.
 */
namespace Brarito.Rental.Model.Promotion
{
	public enum LegalTextType
	{
		ExpirationDateLegalText,
		LongLegalText,
		MoneyNeverPaidMessage,
		OfferPurchase,
		ShortLegalText
	}
}
