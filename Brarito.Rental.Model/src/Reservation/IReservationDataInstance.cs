using System.Collections.Generic;
using Brarito.Rental.Model.Reservation.DataFile;

namespace Brarito.Rental.Model.Reservation
{
    /// <summary>
    /// The saved reservations, one data file each, keyed by reference number.
    /// </summary>
    public interface IReservationDataInstance
    {
        Dictionary<string, IReservationDataFile> DataFiles { get; }

        void LoadAll();

        bool Save(IReservationDataFile reservationDataFile);

        void Delete(IReservationDataFile reservationDataFile);
    }
}
