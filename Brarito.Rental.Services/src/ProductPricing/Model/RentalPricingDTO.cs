/*
 * Converts pricing records into smaller transfer objects that keep only the price identifier,
 * amounts and, for rentals, attributes. FromRentalPricing, FromDefaultRentalPricing and
 * FromPurchasePricing each map one record type, while CreateFromDefaultRentalPricing builds a
 * rental DTO from a default-rental DTO and fills the fields that the default form lacks.
 * RentalPricingDTO also answers flag queries on its Attributes value.
 */
namespace ProductPricing.Model
{
    public class RentalPricingDTO
    {
        public long ProductPriceId { get;set;}
        public short? Attributes { get;set;}
        public decimal InitialNight { get;set;}
        public int InitialDays { get;set;}
        public decimal ExtraNight { get;set;}
        public int NonReturnDays { get;set;}
        public decimal NonReturnPrice { get;set;}
        public decimal ExpirePrice { get;set;}
        public decimal DefaultInitialNight { get;set;}
        public decimal DefaultExtraNight { get;set;}

        /// <summary>
        /// The defaults are copied from rp.DefaultInitialNight and rp.DefaultExtraNight, so the
        /// result keeps the record's effective and default prices apart.
        /// </summary>
        public static RentalPricingDTO FromRentalPricing(RentalPricing rp)
        {
            // Dates, day and time limits, and the level and location fields are dropped; only the
            // identifier, amounts and attribute flags travel on.
            return new RentalPricingDTO
                {
                    ProductPriceId = rp.ProductPriceId,
                    InitialNight = rp.InitialNight,
                    InitialDays = rp.InitialDays,
                    ExtraNight = rp.ExtraNight,
                    NonReturnDays = rp.NonReturnDays,
                    NonReturnPrice = rp.NonReturnPrice,
                    ExpirePrice = rp.ExpirePrice,
                    DefaultInitialNight = rp.DefaultInitialNight,
                    DefaultExtraNight = rp.DefaultExtraNight,
                    Attributes = rp.Attributes
                };
        }

        /// <summary>
        /// DefaultRentalPricingDTO has no InitialDays or Attributes, so InitialDays is fixed at 1
        /// and Attributes stays null, which makes HasAttribute return false for every flag. The
        /// defaults are set equal to the effective prices, so an InitialNight of 2.50 appears in
        /// both InitialNight and DefaultInitialNight.
        /// </summary>
        public static RentalPricingDTO CreateFromDefaultRentalPricing(DefaultRentalPricingDTO rp)
        {
            return new RentalPricingDTO
                {
                    ProductPriceId = rp.ProductPriceId,
                    InitialNight = rp.InitialNight,
                    InitialDays = 1,
                    ExtraNight = rp.ExtraNight,
                    NonReturnDays = rp.NonReturnDays,
                    NonReturnPrice = rp.NonReturnPrice,
                    ExpirePrice = rp.ExpirePrice,
                    DefaultInitialNight = rp.InitialNight,
                    DefaultExtraNight = rp.ExtraNight
                };
        }

        /// <summary>
        /// Returns true if this pricing has the specified pricing attribute
        /// </summary>
        /// <param name="pa">pricing attribute to look for</param>
        /// <returns>True, if this pricing contains the specified pa</returns>
        public bool HasAttribute( PricingAttributes pa )
        {
            // With no attribute value, every query answers false, even one for an empty flag set.
            if(!this.Attributes.HasValue){return false;}

            // True only when every bit of pa is set. For example, Attributes 6 with pa 2 gives 6 &
            // 2 = 2, which is true, while pa 3 gives 6 & 3 = 2 ≠ 3, which is false; pa 0 is always
            // true once a value exists.
            return (((PricingAttributes)this.Attributes.Value) & pa) == pa;
        }
    }

    /// <summary>
    /// Carries only the identifier and the four amounts; InitialDays, dates and location data are
    /// not kept.
    /// </summary>
    public class DefaultRentalPricingDTO
    {
        public long ProductPriceId { get;set;}
        public decimal InitialNight { get;set;}
        public decimal ExtraNight { get;set;}
        public int NonReturnDays { get;set;}
        public decimal NonReturnPrice { get;set;}
        public decimal ExpirePrice { get;set;}

        public static DefaultRentalPricingDTO FromDefaultRentalPricing(DefaultRentalPricing drp)
        {
            return new DefaultRentalPricingDTO
            {
                ProductPriceId = drp.ProductPriceId,

                InitialNight = drp.InitialNight,
                ExtraNight = drp.ExtraNight,
                NonReturnDays = drp.NonReturnDays,
                NonReturnPrice = drp.NonReturnPrice,
                ExpirePrice = drp.ExpirePrice,
            };
        }
    }

    /// <summary>
    /// Reduces a purchase record to its price identifier and amount.
    /// </summary>
    public class PurchasePricingDTO
    {
        public long ProductPriceId { get;set;}
        public decimal PurchasePrice { get;set;}

        public static PurchasePricingDTO FromPurchasePricing(PurchasePricing pp)
        {
            return new PurchasePricingDTO
                {
                    ProductPriceId = pp.ProductPriceId,
                    PurchasePrice=pp.PurchasePrice
                };
        }
    }
}
