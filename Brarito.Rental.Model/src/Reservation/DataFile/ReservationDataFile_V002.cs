using System;

namespace Brarito.Rental.Model.Reservation.DataFile
{
    /// <summary>
    /// A saved reservation. The file store writes interface-typed members with their concrete type,
    /// so the details read back as they were saved.
    /// </summary>
    public class ReservationDataFile_V002 : IReservationDataFile
    {
        public string FileName => ReferenceNumber;

        public Guid Id { get; set; }

        public string HashedCardId { get; set; }

        public string ReferenceNumber { get; set; }

        public IReservationDetails ReservationDetails { get; set; }
    }
}
