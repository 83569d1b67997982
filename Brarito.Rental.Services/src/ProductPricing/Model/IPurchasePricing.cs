namespace ProductPricing.Model
{
    /// <summary>
    /// Purchase pricing information.
    /// </summary>
    public interface IPurchasePricing : IPricing
    {
        /// <summary>
        /// The ProductID because sometimes we need to skip the ProductPrice, i.e. Games.
        /// </summary>
        long ProductId { get; set; }

        /// <summary>
        /// The price.
        /// </summary>
        decimal PurchasePrice { get; set; }
    }
} 
