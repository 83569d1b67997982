/*
 * Answer to a promo code lookup: where it was checked (stand-alone or online, server, store),
 * whether it succeeded, its response, amount and intent, rent and get quantities with their
 * formats, campaign titles, product type and format ids, action code, full-discount flag and a
 * default promo.
 */
using System.Collections.Generic;

namespace Brarito.Rental.Model.Promotion
{
	public interface IPromoCodeValidationResult
	{
		bool IsStandAlone { get; set; }
		bool IsOnline { get; set; }
		string ServerName { get; set; }
		bool Success { get; set; }
		string StoreNumber { get; set; }
		string PromoCode { get; set; }
		string Response { get; set; }
		decimal Amount { get; set; }
		PromotionIntentCode IntentCode { get; set; }
		int RentQuantity { get; set; }
		PromotionRentFormat RentFormat { get; set; }
		int GetQuantity { get; set; }
		PromotionGetFormat GetFormat { get; set; }
		ICampaignTitles CampaignTitles { get; set; }
		int? ProductTypeId { get; set; }
		List<int> FormatIds { get; set; }
		PromotionActionCode ActionCode { get; set; }
		bool? AllowFullDiscount { get; set; }
		IDefaultPromo DefaultPromo { get; set; }
	}
}
