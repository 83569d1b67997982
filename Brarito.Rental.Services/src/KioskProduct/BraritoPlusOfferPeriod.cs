/*
 * Holds one offer period's pricing, tax, billing and length values plus its benefit list as
 * settable properties behind IBraritoPlusOfferPeriod.
 */
using System.Collections.Generic;
using Brarito.Rental.Model.KioskProduct;

namespace Brarito.Rental.Services.KioskProduct
{
    public class BraritoPlusOfferPeriod : IBraritoPlusOfferPeriod
    {
        /// <summary>
        /// Starts Benefits empty so callers can add without a null check; the public setter can
        /// still replace it.
        /// </summary>
        public BraritoPlusOfferPeriod()
        {
            Benefits = new List<IBraritoPlusBenefit>();
        }
        public int SequenceNum { get; set; }
        public int PeriodLength { get; set; }
        public bool IsPromoPrice { get; set; }
        public decimal Price { get; set; }
        public decimal TaxRate { get; set; }
        public BraritoPlusBillingPeriod BillingPeriod { get; set; }
        public BraritoPlusPeriodUnit PeriodUnit { get; set; }
        public IList<IBraritoPlusBenefit> Benefits { get; set; }
    }
}
