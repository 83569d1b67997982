namespace ProductPricing.Model
{
    /// <summary>
    /// The price location types.
    /// </summary>
    public enum PriceLocationType
    {
        /// <summary>
        /// An invalid type.
        /// </summary>
        None,
        /// <summary>
        /// The global pricing for all Kiosks.
        /// </summary>
        All,
        /// <summary>
        /// A single kiosk.
        /// </summary>
        Kiosk,
        /// <summary>
        /// A marketbanner of one or more kiosks.
        /// </summary>
        Banner,
        /// <summary>
        /// A market of one or more kiosks.
        /// </summary>
        Market,
        /// <summary>
        /// A state of one or more kiosks.
        /// </summary>
        State
    }
}
