/*
 * A reservation's id, reference number, hashed card id and the details that go with it.
 */
using System;

namespace Brarito.Rental.Model.Reservation
{
    public interface IReservation
    {
        string HashedCardId { get; set; }

        Guid Id { get; set; }

        string ReferenceNumber { get; set; }

        IReservationDetails ReservationDetails { get; set; }
    }
}
