namespace ProductPricing.Model
{
    /// <summary>
    /// Unknown is 0, so an unset value reads as Unknown.
    /// </summary>
    public enum TransactionType
    {
        /// <summary>
        /// Unknown transaction type
        /// </summary>
        Unknown = 0,

        /// <summary>
        /// Rental transaction type
        /// </summary>
        Rental = 1,

        /// <summary>
        /// Purchase transaction type
        /// </summary>
        Purchase = 2
    }
}
