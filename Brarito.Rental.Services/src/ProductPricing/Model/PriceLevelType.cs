namespace ProductPricing.Model
{
    /// <summary>
    /// The price level types.
    /// </summary>
    public enum PriceLevelType
    {   
        /// <summary>
        /// Unknown type.
        /// </summary>
        None = 0,
        /// <summary>
        /// Movies and games.
        /// </summary>
        Title = 1,
        /// <summary>
        /// Movies.
        /// </summary>
        Dvd = 2,
        /// <summary>
        /// Blu-ray.
        /// </summary>
        Bluray = 3,
        /// <summary>
        /// Games.
        /// </summary>
        Games = 4,
         /// <summary>
        /// DigitalCodes.
        /// </summary>
        DigitalCode = 5,
         /// <summary>
        /// FourKUHD
        /// </summary>
        FourKUHD = 6
    }
}
