/*
 * Loads and returns the instance that holds the saved reservation files.
 */
namespace Brarito.Rental.Model.Reservation
{
    public interface IReservationData
    {
        IReservationDataInstance LoadData();
    }
}
