/*
 * One disc's merchandizing status change, keyed by barcode. The thin fields are nullable, but
 * UpdateDateTimeUTC is not, so an unset value reads as DateTime.MinValue.
 */
using System;

namespace Brarito.Rental.Model.KioskClientService.Inventory
{
    public class MerchStatusUpdate
    {
        public DateTime? ThinDateUTC { get; set; }

        public long? ThinReasonCode { get; set; }

        public long? MerchandStatus { get; set; }

        public string Barcode { get; set; }

        public DateTime UpdateDateTimeUTC { get; set; }
    }
}
