using System;

namespace ProductPricing.Model
{
    /// <summary>
    /// Price attributes.
    /// </summary>
    [Flags]
    public enum PricingAttributes : short
    {
        /// <summary>
        /// An indicator that a price is a test and should be displayed as such.
        /// </summary>
        PriceTest = 1
    }
}
