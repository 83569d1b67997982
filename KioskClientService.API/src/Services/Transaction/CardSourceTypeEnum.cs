namespace KioskClientService.API.Services.Transaction
{
    /// <summary>
    /// Represents card source type.
    /// </summary>
    public enum CardSourceTypeEnum
    {
        /// <summary>
        /// Unknown card source.
        /// </summary>
        Unknown = 0,

        /// <summary>
        /// Swipe card source.
        /// </summary>
        Swipe = 1,

        /// <summary>
        /// EMV Chip with Contact card source.
        /// </summary>
        EMVContact = 2,

        /// <summary>
        /// Quick Chip card source.
        /// </summary>
        QuickChip = 3,

        /// <summary>
        /// MSD Contactless card source.
        /// </summary>
        MSDContactless = 4,

        /// <summary>
        /// EMV Contactless card Source.
        /// </summary>
        EMVContactless = 5,

        /// <summary>
        /// Mobile card source.
        /// </summary>
        Mobile = 6,
    }
}
