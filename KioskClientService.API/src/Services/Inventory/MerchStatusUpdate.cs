using System;

namespace KioskClientService.API.Services.Inventory
{
    /// <summary>
    /// The same fields as MerchandStatusUpdate but without a MessageId.
    /// </summary>
    public class MerchStatusUpdate
    {
        /// <summary>
        /// Datetime div to be used when thin date is UTC time based
        /// </summary>
        public DateTime? ThinDateUTC { get; set; }

        public long? ThinReasonCode { get; set; }

        /// <summary>
        /// merchand status
        /// </summary>
        public long? MerchandStatus { get; set; }

        public string Barcode { get; set; }

        /// <summary>
        /// update timestamp of thin update.
        /// </summary>
        public DateTime UpdateDateTimeUTC { get; set; }

    }
}
