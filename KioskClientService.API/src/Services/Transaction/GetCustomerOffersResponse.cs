/*
 * Holds an offer lookup response, plus a converter that turns it into an equivalent response whose
 * offer expiration dates are plain DateTime values. ConvertExpirationDates copies the top-level
 * fields, then maps each stored and new offer through ConvertCustomerOffer. That method copies
 * every field and reduces ExpirationDate from DateTimeOffset to its clock time without the offset.
 * Collections inside offers are passed by reference, so original and converted offers share the
 * same lists. Both response types return their full JSON from Scrub without masking.
 */
using System;
using System.Collections.Generic;
using KioskClientService.API.App;

namespace KioskClientService.API.Services.Transaction
{
    /// <summary>
    /// Response listing the customer's stored offers and newly issued offers, with account, profile
    /// and email details.
    /// </summary>
    public class GetCustomerOffersResponse : BaseResponse
    {
        /// <summary>
        /// Only the default constructor marks Success true; the status-code one leaves the base
        /// default.
        /// </summary>
        public GetCustomerOffersResponse() : base(200)
        {
            Success = true;
        }

        public GetCustomerOffersResponse(int statusCode) : base(statusCode)
        {
        }

        public override object Scrub()
        {
            return this.ToJsonIndented();
        }

        public string AccountNumber { get; set; }
        public string CustomerProfileNumber { get; set; }
        public string EmailAddress { get; set; }
        public List<CustomerOffer> StoredOffers { get; set; }
        public List<CustomerOffer> NewOffers { get; set; }
    }

    /// <summary>
    /// One offer as received, with title, format and product filters. The four filter lists start
    /// empty, so a new offer has no null filters unless something assigns null.
    /// </summary>
    public class CustomerOffer
    {
        public long OfferId { get; set; }
        public DateTimeOffset? ExpirationDate { get; set; }
        public string PromotionCode { get; set; }
        public ICollection<long> IncludeTitleIds { get; set; } = new List<long>();
        public ICollection<long> ExcludeTitleIds { get; set; } = new List<long>();
        public TimeSpan? ExcludeIfWithinBraritoReleaseDate { get; set; }
        public decimal DiscountAmount { get; set; }
        public string DiscountType { get; set; }
        public string ProductType { get; set; }
        public List<int> IncludeFormatIds { get; set; } = new List<int>();
        public List<int> ExcludeFormatIds { get; set; } = new List<int>();
        public string OfferScopeType { get; set; }
        public string CustomerSegmentType { get; set; }
        public long? StoredOfferId { get; set; }
        public List<OfferProduct> OfferProducts { get; set; }
        public string OfferDiscountCode { get; set; }
        public long CampaignId { get; set; }
        public DateTime? RedeemedDateTime { get; set; }
        public string ActionCode { get; set; }
    }

    /// <summary>
    /// Per-product pricing within an offer; every value except ProductId is optional.
    /// </summary>
    public class OfferProduct
    {
        public long ProductId { get; set; }
        public byte? NumberOfNights { get; set; }
        public decimal? DiscountedPrice { get; set; }
        public decimal? TotalDiscountAmount { get; set; }
    }

    /// <summary>
    /// Same shape as GetCustomerOffersResponse, except that its offers use ConvertedCustomerOffer.
    /// </summary>
    public class ConvertedGetCustomerOffersResponse : BaseResponse
    {
        public ConvertedGetCustomerOffersResponse() : base(200)
        {
            Success = true;
        }

        public ConvertedGetCustomerOffersResponse(int statusCode) : base(statusCode)
        {
        }

        public override object Scrub()
        {
            return this.ToJsonIndented();
        }

        public string AccountNumber { get; set; }
        public string CustomerProfileNumber { get; set; }
        public string EmailAddress { get; set; }
        public List<ConvertedCustomerOffer> StoredOffers { get; set; }
        public List<ConvertedCustomerOffer> NewOffers { get; set; }
    }

    public static class GetCustomerOffersResponseExtensions
    {
        /// <summary>
        /// The initializer runs after the default constructor, so the copied Success and StatusCode
        /// replace its true and 200. Other base members keep the new object's defaults.
        /// </summary>
        public static ConvertedGetCustomerOffersResponse ConvertExpirationDates(this GetCustomerOffersResponse response)
        {
            var convertedResponse = new ConvertedGetCustomerOffersResponse
            {
                Success = response.Success,
                StatusCode = response.StatusCode,
                AccountNumber = response.AccountNumber,
                CustomerProfileNumber = response.CustomerProfileNumber,
                EmailAddress = response.EmailAddress
            };

            convertedResponse.StoredOffers = new List<ConvertedCustomerOffer>();

            // Throws NullReferenceException if StoredOffers is null, and NewOffers below behaves
            // the same. An empty list yields an empty converted list, and order is preserved.
            foreach (var offer in response.StoredOffers)
            {
                convertedResponse.StoredOffers.Add(ConvertCustomerOffer(offer));
            }

            convertedResponse.NewOffers = new List<ConvertedCustomerOffer>();
            foreach (var offer in response.NewOffers)
            {
                convertedResponse.NewOffers.Add(ConvertCustomerOffer(offer));
            }

            return convertedResponse;
        }

        /// <summary>
        /// Copies field by field. ExpirationDate keeps the local clock time and drops the offset,
        /// e.g. 18:00 at +02:00 becomes 18:00, not 16:00 UTC, and a missing date stays null. Lists
        /// such as IncludeTitleIds and OfferProducts are shared, not copied, so changing one
        /// offer's list changes the other's.
        /// </summary>
        private static ConvertedCustomerOffer ConvertCustomerOffer(CustomerOffer offer)
        {
            var return1 = new ConvertedCustomerOffer
            {
                OfferId = offer.OfferId,
                ExpirationDate = offer.ExpirationDate?.DateTime,
                PromotionCode = offer.PromotionCode,
                IncludeTitleIds = offer.IncludeTitleIds,
                ExcludeTitleIds = offer.ExcludeTitleIds,
                ExcludeIfWithinBraritoReleaseDate = offer.ExcludeIfWithinBraritoReleaseDate,
                DiscountAmount = offer.DiscountAmount,
                DiscountType = offer.DiscountType,
                ProductType = offer.ProductType,
                IncludeFormatIds = offer.IncludeFormatIds,
                ExcludeFormatIds = offer.ExcludeFormatIds,
                OfferScopeType = offer.OfferScopeType,
                CustomerSegmentType = offer.CustomerSegmentType,
                StoredOfferId = offer.StoredOfferId,
                OfferProducts = offer.OfferProducts,
                OfferDiscountCode = offer.OfferDiscountCode,
                CampaignId = offer.CampaignId,
                RedeemedDateTime = offer.RedeemedDateTime,
                ActionCode = offer.ActionCode
            };
            return return1;
        }
    }

    /// <summary>
    /// Identical to CustomerOffer except for a DateTime expiration. It has no list initializers, so
    /// its lists are exactly those assigned from the source offer.
    /// </summary>
    public class ConvertedCustomerOffer
    {
        public long OfferId { get; set; }
        public DateTime? ExpirationDate { get; set; }
        public string PromotionCode { get; set; }
        public ICollection<long> IncludeTitleIds { get; set; }
        public ICollection<long> ExcludeTitleIds { get; set; }
        public TimeSpan? ExcludeIfWithinBraritoReleaseDate { get; set; }
        public decimal DiscountAmount { get; set; }
        public string DiscountType { get; set; }
        public string ProductType { get; set; }
        public List<int> IncludeFormatIds { get; set; }
        public List<int> ExcludeFormatIds { get; set; }
        public string OfferScopeType { get; set; }
        public string CustomerSegmentType { get; set; }
        public long? StoredOfferId { get; set; }
        public List<OfferProduct> OfferProducts { get; set; }
        public string OfferDiscountCode { get; set; }
        public long CampaignId { get; set; }
        public DateTime? RedeemedDateTime { get; set; }
        public string ActionCode { get; set; }
    }
}
