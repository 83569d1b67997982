/*
 * A disc return as sent to the kiosk services: a message header (type, id, kiosk, engine and
 * bundle versions), the return date and type, the disc's barcode, deck and slot, and whether its
 * security read failed.
 */
using System;

namespace Brarito.Rental.Model
{
    /// <summary>
    /// A disc return as queued for the kiosk services.
    /// </summary>
    public class ReturnMessage
    {
        public string MessageType { get; set; }

        public Guid MessageId { get; set; }

        public long KioskId { get; set; }

        public string EngineVersion { get; set; }

        public string BundleVersion { get; set; }

        public DateTime ReturnDate { get; set; }

        public ReturnType ReturnType { get; set; }

        public string Barcode { get; set; }

        public int Deck { get; set; }

        public int Slot { get; set; }

        public bool FailedSecurityRead { get; set; }
    }
}
