namespace ProductPricing.Model
{
    /// <summary>
    /// Minor orders how pricing is applied.
    /// </summary>
    public enum PricingSources
    {
        /// <summary>
        /// The default go to pricing.
        /// </summary>
        DefaultRentalPricing = 1,
        /// <summary>
        /// Purchase batch pricing.
        /// </summary>
        PurchaseBatch = 2,
        /// <summary>
        /// Campaign pricing capture.
        /// </summary>
        Campaign = 3
    }
}
