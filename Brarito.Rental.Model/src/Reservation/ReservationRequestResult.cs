/*
 * Result of a reservation request: its status, an error message, and the items placed, each with
 * an item id, a product id and a barcode.
 */
using System.Collections.Generic;

namespace Brarito.Rental.Model.Reservation
{
    public interface IReservationRequestResult
    {
        ReservationRequestStatus Status { get; set; }

        string ErrorMessage { get; set; }

        List<IReservationRequestResultItem> Items { get; }
    }

    public class ReservationRequestResult : IReservationRequestResult
    {
        public ReservationRequestStatus Status { get; set; }

        public string ErrorMessage { get; set; }

        /// <summary>
        /// Starts empty and cannot be replaced, only added to.
        /// </summary>
        public List<IReservationRequestResultItem> Items { get; } = new List<IReservationRequestResultItem>();
    }

    public interface IReservationRequestResultItem
    {
        int ItemId { get; set; }

        int ProductId { get; set; }

        string Barcode { get; set; }
    }

    public class ReservationRequestResultItem : IReservationRequestResultItem
    {
        public int ItemId { get; set; }

        public int ProductId { get; set; }

        public string Barcode { get; set; }
    }

    /// <summary>
    /// Complete, Invalid and Failed are aliases with the same values as Success, Error and
    /// TitleNotAvailable, so Complete == Success is true, and ToString on such a value may print
    /// either name; None is zero and is the value of an unset Status.
    /// </summary>
    public enum ReservationRequestStatus
    {
        None,
        Success,
        // the names the reservation functions set are those the reservation service answers by
        Complete = Success,
        Error,
        Invalid = Error,
        TitleNotAvailable,
        Failed = TitleNotAvailable,
        Failure
    }
}
