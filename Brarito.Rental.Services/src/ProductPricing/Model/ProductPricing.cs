/*
 * Defines three dated pricing records: rental, default rental and purchase. Each carries a start
 * date and an optional end date, optional day and time limits, location fields with a rank, and
 * price amounts. RentalPricing has every default rental field plus DefaultInitialNight and
 * DefaultExtraNight, and CopyFrom fills a RentalPricing from a DefaultRentalPricing so that both
 * price pairs start out equal. Each type offers a shallow Clone, so a copy's value fields can be
 * adjusted without touching the original.
 */
using System;

namespace ProductPricing.Model
{
    /// <summary>
    /// Rental price record that keeps its effective nightly prices and the default ones side by
    /// side, so the effective prices can be changed while the defaults stay readable.
    /// </summary>
    public class RentalPricing :  IRentalPricing, IPricing
    {
        public long PricingId { get;set;}
        public long ProductPriceId { get;set;}
        public DateTime StartDate { get;set;}
        public DateTime? EndDate { get;set;}
        /// <summary>
        /// Flag bits that RentalPricingDTO.HasAttribute reads after casting them to
        /// PricingAttributes; null means no flag is set.
        /// </summary>
        public short? Attributes { get;set;}
        public byte? DaysOfWeek { get;set;}
        public TimeSpan? StartTime { get;set;}
        public TimeSpan? EndTime { get;set;}
        public PriceLevelType PriceLevelType { get;set;}
        public string PriceLevelTypeValue { get;set;}
        public PriceLocationType PriceLocationType { get;set;}
        public string PriceLocationTypeValue { get;set;}
        public int LocationRank { get;set;}
        public decimal InitialNight { get;set;}
        public int InitialDays { get;set;}
        public decimal ExtraNight { get;set;}
        public int NonReturnDays { get;set;}
	    public decimal NonReturnPrice { get;set;}
        public decimal ExpirePrice { get;set;}
        /// <summary>
        /// In the shown code this and DefaultExtraNight are set only by CopyFrom, from the source's
        /// InitialNight and ExtraNight.
        /// </summary>
        public decimal DefaultInitialNight { get;set;}
        public decimal DefaultExtraNight { get;set;}

        /// <summary>
        /// MemberwiseClone makes a shallow copy: value-type and nullable fields are duplicated, and
        /// reference-typed properties such as the strings point to the same objects, which is
        /// harmless for immutable strings.
        /// </summary>
        public RentalPricing Clone()
        {
            return (RentalPricing) MemberwiseClone();
        }

        /// <summary>
        /// Copies all nineteen fields of the default record one to one, then also stores its night
        /// prices as the defaults. For example, drp.InitialNight 3.99 gives both InitialNight and
        /// DefaultInitialNight 3.99, and a later change to InitialNight leaves DefaultInitialNight
        /// at 3.99.
        /// </summary>
        public void CopyFrom(DefaultRentalPricing drp)
        {
            this.PricingId = drp.PricingId;
            this.ProductPriceId = drp.ProductPriceId;
            this.StartDate = drp.StartDate;
            this.EndDate = drp.EndDate;
            this.Attributes = drp.Attributes;
            this.DaysOfWeek = drp.DaysOfWeek;
            this.StartTime = drp.StartTime;
            this.EndTime = drp.EndTime;
            this.PriceLevelType = drp.PriceLevelType;
            this.PriceLevelTypeValue = drp.PriceLevelTypeValue;
            this.PriceLocationType = drp.PriceLocationType;
            this.PriceLocationTypeValue = drp.PriceLocationTypeValue;
            this.LocationRank = drp.LocationRank;
            this.InitialNight = drp.InitialNight;
            this.InitialDays = drp.InitialDays;
            this.ExtraNight = drp.ExtraNight;
            this.NonReturnDays = drp.NonReturnDays;
            this.NonReturnPrice = drp.NonReturnPrice;
            this.ExpirePrice = drp.ExpirePrice;
            this.DefaultInitialNight = drp.InitialNight;
            this.DefaultExtraNight = drp.ExtraNight;
        }
    }

    /// <summary>
    /// Has the same fields as RentalPricing except the two Default* prices, which is why it can be
    /// the source for RentalPricing.CopyFrom.
    /// </summary>
    public class DefaultRentalPricing :  IRentalPricing, IPricing
    {
        public long PricingId { get; set; }
        public long ProductPriceId { get; set; }
        public DateTime StartDate { get; set; }
        public DateTime? EndDate { get; set; }
        public short? Attributes { get; set; }
        public byte? DaysOfWeek { get; set; }
        public TimeSpan? StartTime { get; set; }
        public TimeSpan? EndTime { get; set; }
        public PriceLevelType PriceLevelType { get; set; }
        public string PriceLevelTypeValue { get; set; }
        public PriceLocationType PriceLocationType { get; set; }
        public string PriceLocationTypeValue { get; set; }
        public int LocationRank { get; set; }
        public decimal InitialNight { get; set; }
        public int InitialDays { get; set; }
        public decimal ExtraNight { get; set; }
        public int NonReturnDays { get; set; }
        public decimal NonReturnPrice { get; set; }
        public decimal ExpirePrice { get; set; }

        public DefaultRentalPricing Clone()
        {
            return (DefaultRentalPricing)MemberwiseClone();
        }
    }

    /// <summary>
    /// Purchase record with one PurchasePrice, an added ProductId, and no price level or attribute
    /// fields.
    /// </summary>
    public class PurchasePricing : IPurchasePricing, IPricing
    {
        public long PricingId { get; set; }
        public long ProductPriceId { get; set; }
        public DateTime StartDate { get; set; }
        public DateTime? EndDate { get; set; }
        public long ProductId { get; set; }
        public PriceLocationType PriceLocationType { get; set; }
        public string PriceLocationTypeValue { get; set; }
        public int LocationRank { get; set; }
        public byte? DaysOfWeek { get; set; }
        public TimeSpan? StartTime { get; set; }
        public TimeSpan? EndTime { get; set; }
        public decimal PurchasePrice { get; set; }

        public PurchasePricing Clone()
        {
            return (PurchasePricing)MemberwiseClone();
        }
    }
}
