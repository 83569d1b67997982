namespace Brarito.Rental.Services
{
    /// <summary>
    /// The Desktop View Style Option
    /// </summary>
    public enum DesktopViewStyle
    {
        /// <summary>
        /// 1.25
        /// </summary>
        Large,
        /// <summary>
        /// 1.5
        /// </summary>
        Medium,
        /// <summary>
        /// 2.0
        /// </summary>
        Small,
        /// <summary>
        /// No change on shutdown
        /// </summary>
        NoChange,
    }
}
