using System;

namespace KioskClientService.API.Services.Inventory
{
    /// <summary>
    /// A status change for one disc, keyed by barcode, sent upstream in a batch.
    /// </summary>
    public class MerchandStatusUpdate
    {
        /// <summary>
        /// Corlation Guid to track step by step updates
        /// </summary>
        public Guid? MessageId { get; set; }

        /// <summary>
        /// Datetime div to be used when thin date is UTC time based
        /// </summary>
        public DateTime? ThinDateUTC { get; set; }

        public long? ThinReasonCode { get; set; }

        /// <summary>
        /// merchand status
        /// </summary>
        public long? MerchandStatus { get; set; }

        /// <summary>
        /// The barcode identifies the disc; failed updates come back listed by this value.
        /// </summary>
        public string Barcode { get; set; }

        /// <summary>
        /// update timestamp of thin update.
        /// </summary>
        public DateTime UpdateDateTimeUTC { get; set; } 

    }
}
