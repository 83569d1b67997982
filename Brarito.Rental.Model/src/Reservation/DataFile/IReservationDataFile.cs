/*
 * A stored reservation record, exposing the name it is stored under.
 */
namespace Brarito.Rental.Model.Reservation.DataFile
{
    public interface IReservationDataFile
    {
        string FileName { get; }
    }
}
