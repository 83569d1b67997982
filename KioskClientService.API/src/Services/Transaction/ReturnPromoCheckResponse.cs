using KioskClientService.API.App;
using System;
using System.Collections.Generic;

namespace KioskClientService.API.Services.Transaction
{
	public class ReturnPromoCheckResponse: ApiBaseResponse
	{
	    public PromotionInfo Promotion { get; set; }
		/// <summary>
		/// For the legacy watchkio app to ignore the BirthDateCollection errors(V006, SC-100) if this is the last disc to be returned
		/// </summary>
		public bool IsLastDisc { get; set; }

		/// <summary>
		/// Holds no card or e-mail data, so the indented JSON is logged as it is.
		/// </summary>
		public override object Scrub()
        {
            return this.ToJsonIndented();
        }
	}

    /// <summary>
    /// Original ReturnPromoCheckResponse v1 version, taking in multiple Disc barcodes in the request
    /// </summary>
    public class ReturnPromoCheckApiResponse: ReturnPromoCheckResponse
    {
        /// <summary>
        /// Returned Discs if they’ve already been returned
        /// </summary>
        public List<DiscReturnStatus> Discs { get; set; }
		
    }

    /// <summary>
    /// Tells the caller whether each barcode from the request has already been returned.
    /// </summary>
    public class DiscReturnStatus
    {
        public string Barcode { get; set; }
        public bool IsReturned { get; set; }
    }

    public class PromotionInfo
    {
        /// <summary>
        /// Returned Promo Code Prefix concatenated with the InputCode (ex: SC6 + 123456789)
        /// </summary>
        public string PromoCode { get; set; }
        public ReturnPromoType PromoType { get; set; }
        /// <summary>
        /// Nullable, so a promotion may carry no amount.
        /// </summary>
        public decimal? Amount { get; set; }
        public DateTime ExpirationDate { get; set; }
  
    }
}
