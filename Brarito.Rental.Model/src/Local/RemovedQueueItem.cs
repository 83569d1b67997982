/*
 * Record of a removed queue item: hash id, barcode and status, all strings.
 */
namespace Brarito.Rental.Model.Local
{
    public class RemovedQueueItem
    {
        public string HashId { get; set; }

        public string Barcode { get; set; }

        public string Status { get; set; }
    }
}
