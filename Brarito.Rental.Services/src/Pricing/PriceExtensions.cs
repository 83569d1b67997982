/*
 * Extension methods that convert between pricing-service types and the kiosk pricing model: a
 * title type becomes a price level, and a purchase or rental price becomes an IPricingRecord. Each
 * conversion builds a new record with ProductPricingId set to 1, and any field it does not copy
 * keeps its default.
 */
using ProductPricing.Model;
using Brarito.Rental.Model.KioskProduct;
using Brarito.Rental.Model.Pricing;

namespace Brarito.Rental.Services.Pricing
{
    public static class PriceExtensions
    {
        public static PriceLevelType ToPriceLevelType(this TitleType titleType)
        {
            // DVD, BluRay and FourKuhd map one to one; any other type becomes Games when its
            // family is Game, and None otherwise.
            if (titleType == TitleType.DVD) return PriceLevelType.Dvd;
            if (titleType == TitleType.BluRay) return PriceLevelType.Bluray;
            if (titleType == TitleType.FourKuhd) return PriceLevelType.FourKUHD;

            return titleType.GetTitleFamily() == TitleFamily.Game ? PriceLevelType.Games : PriceLevelType.None;
        }

        /// <summary>
        /// Only Purchase, the family and the type are set, so rental fields such as InitialNight
        /// stay zero.
        /// </summary>
        public static IPricingRecord ToPricingRecord(this ProductPurchasePrice price, TitleFamily titleFamily, TitleType titleType)
        {
            return new PricingRecord
            {
                Purchase = price.PurchasePrice,
                TitleFamily = titleFamily,
                TitleType = titleType,
                ProductPricingId = 1
            };
        }

        /// <summary>
        /// PromoValue is copied from InitialNight and Purchase is set to zero, so a rental record
        /// carries no purchase price.
        /// </summary>
        public static IPricingRecord ToPricingRecord(this ProductRentalPrice price, TitleFamily titleFamily, TitleType titleType)
        {
            return new PricingRecord
            {
                InitialDays = price.InitialDays,
                InitialNight = price.InitialNight,
                ExtraNight = price.ExtraNight,
                DefaultInitialNightPrice = price.DefaultInitialNight,
                DefaultExtraNightPrice = price.DefaultExtraNight,
                NonReturnDays = price.NonReturnDays,
                ExpirationPrice = price.ExpirePrice,
                NonReturn = price.NonReturnPrice,
                PromoValue = price.InitialNight,
                Purchase = decimal.Zero,
                TitleFamily = titleFamily,
                TitleType = titleType,
                ProductPricingId = 1
            };
        }
    }
}
