namespace ProductPricing.Model
{
    /// <summary>
    /// Rental pricing information.
    /// </summary>
    public interface IRentalPricing : IPricing 
    {
        /// <summary>
        /// The rental attributes.
        /// </summary>
        short? Attributes { get; set; }

        /// <summary>
        /// The price level type.
        /// </summary>
        PriceLevelType PriceLevelType { get; set; }

        /// <summary>
        /// The value associated with the price level type.
        /// </summary>
        string PriceLevelTypeValue { get; set; }

        /// <summary>
        /// The price.
        /// </summary>
        decimal InitialNight { get; set; }

        /// <summary>
        /// The days per initial night.
        /// </summary>
        int InitialDays { get; set; }
    }
} 
