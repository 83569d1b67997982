/*
 * Holds one loaded set of pricing data: kiosk pricing plus the default rental, rental and purchase
 * price lists, with a version timestamp.
 */
using System;
using System.Collections.Generic;
using ProductPricing.Model;

namespace Brarito.Rental.Services.Pricing
{
    public class PricingDataInstance : IPricingDataInstance
    {
        public PricingDataInstance()
        { 
            // The version starts at a fixed early time until one is set.
            VersionTimeStamp = new DateTime(2000, 1, 1);
        }

        public DateTime VersionTimeStamp { get; set; }
        public GetKioskPricing KioskPricing { get; set; }
        public List<DefaultRentalPricing> DefaultRentalPricing { get; set; }
        public List<RentalPricing> RentalPricing { get; set; }
        public List<PurchasePricing> PurchasePricing { get; set; }
    }
}
