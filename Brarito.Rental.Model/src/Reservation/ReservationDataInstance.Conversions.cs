/*
 * Converts between a reservation and its version-two data file by copying Id, HashedCardId,
 * ReferenceNumber and ReservationDetails in each direction. Details are copied by reference, so
 * both objects share one details instance. Because the file's FileName is its ReferenceNumber, the
 * reference number copied here becomes the store key under which the file is saved and deleted.
 */
using Brarito.Rental.Model.Reservation.DataFile;

namespace Brarito.Rental.Model.Reservation
{
    public partial class ReservationDataInstance
    {
        /// <summary>
        /// Between a reservation and the data file it is saved as; the file is named by the
        /// reference number.
        /// </summary>
        public static class Conversions
        {
            public static IReservation ConvertToReservation(ReservationDataFile_V002 reservationDataFile)
            {
                return new Reservation
                {
                    Id = reservationDataFile.Id,
                    HashedCardId = reservationDataFile.HashedCardId,
                    ReferenceNumber = reservationDataFile.ReferenceNumber,
                    ReservationDetails = reservationDataFile.ReservationDetails
                };
            }

            public static IReservationDataFile ConvertToReservationDataFile(IReservation reservation)
            {
                return new ReservationDataFile_V002
                {
                    Id = reservation.Id,
                    HashedCardId = reservation.HashedCardId,
                    ReferenceNumber = reservation.ReferenceNumber,
                    ReservationDetails = reservation.ReservationDetails
                };
            }
        }
    }
}
