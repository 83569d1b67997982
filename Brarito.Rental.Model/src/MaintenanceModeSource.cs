/*
 * The cause recorded for maintenance mode: card reader, integrity check, Hal2, inventory sync or
 * minutes-service failures.
 */
namespace Brarito.Rental.Model
{
    public enum MaintenanceModeSource
    {
        None,
        CardReader,
        IntegrityCheck,
        Hal2,
        InventorySync,
        MinutesServiceReadFailed,
        MinutesRentalFullAccessCodeNotFound,
        MinutesRentalCheckInAccessCodeNotFound
    }
}
