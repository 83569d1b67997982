/*
 * Data holder for one Starz offer period, with price, tax rate, billing unit and a benefit list
 * that starts empty rather than null.
 */
using System.Collections.Generic;
using Brarito.Rental.Model.KioskProduct;

namespace Brarito.Rental.Services.KioskProduct
{
    public class StarzOfferPeriod : IStarzOfferPeriod
    {
        public StarzOfferPeriod()
        {
            Benefits = new List<IStarzBenefit>();
        }

        public int SequenceNum { get; set; }
        public int PeriodLength { get; set; }
        public bool IsPromoPrice { get; set; }
        public decimal Price { get; set; }
        /// <summary>
        /// The custom format keeps at most two decimals and no trailing zeros, so 9.5 gives "9.5"
        /// and 10 gives "10".
        /// </summary>
        public string PriceText { get { return Price.ToString("#.##"); } }
        public decimal TaxRate { get; set; }
        public StarzBillingPeriod BillingPeriod { get; set; }
        public StarzPeriodUnit PeriodUnit { get; set; }
        public IList<IStarzBenefit> Benefits { get; set; }
    }
}
