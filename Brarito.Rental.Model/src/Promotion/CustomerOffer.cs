using System;
using System.Collections.Generic;
using Brarito.Rental.Model.KioskProduct;

namespace Brarito.Rental.Model.Promotion
{
	/// <summary>
	/// An offer made to the customer, for the cart, the session or a later visit.
	/// </summary>
	public class CustomerOffer
	{
		public long OfferId { get; set; }
		public long CampaignId { get; set; }
		public long? StoredOfferId { get; set; }
		public string PromotionCode { get; set; }
		public string OfferDiscountCode { get; set; }
		public OfferDiscountType DiscountType { get; set; }
		public decimal Amount { get; set; }
		public DateTime? ExpirationDate { get; set; }
		public OfferScopeType OfferScopeType { get; set; }
		public CustomerSegmentType CustomerSegmentType { get; set; }
		public ActionCode ActionCode { get; set; }
		public LegalTextType LegalTextType { get; set; }
		public TitleFamily? TitleFamily { get; set; }
		/// <summary>
		/// Format ids the offer is limited to, or excluded from when IncludeFormats is false.
		/// </summary>
		public List<int> FormatIds { get; set; }
		public bool IncludeFormats { get; set; }
		public bool IncludeTitles { get; set; }
		public List<OfferProduct> OfferProducts { get; set; }
		public List<ITitleProduct> ApplicableProducts { get; set; }
		public ITitleProduct TargetProductInCart { get; set; }
	}

	public class OfferProduct
	{
		public long ProductId { get; set; }
		public byte? NumberOfNights { get; set; }
		public decimal? DiscountedPrice { get; set; }
		public decimal? TotalDiscountAmount { get; set; }
	}
}
