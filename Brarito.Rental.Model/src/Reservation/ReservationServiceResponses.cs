using System;
using System.Collections.Generic;
using Brarito.KioskEngine.ComponentModel;
using Brarito.Rental.Model.KioskProduct;

namespace Brarito.Rental.Model.Reservation
{
    public class GetReservationServiceStatusResponse : ApiServiceBaseResponse<ReservationServiceStatus>
    {
    }

    public class GetReservableTitlesResponse : ApiServiceBaseResponse<List<ReservableTitle>>
    {
    }

    public class CancelReservationResponse : ApiServiceBaseResponse<object>
    {
    }

    /// <summary>
    /// Whether this kiosk takes online reservations, and the settings they depend on.
    /// </summary>
    public class ReservationServiceStatus
    {
        public bool IsRegisteredWithBrokerService { get; set; }

        public DateTime? BrokerServiceRegistrationDateTime { get; set; }

        public bool AuthorizeAtPickup { get; set; }

        public bool GiftCardsEnabled { get; set; }

        public bool RecommendationOnPickupEnabled { get; set; }

        public string KioskEngineVersion { get; set; }
    }

    /// <summary>
    /// A title the kiosk can hold for an online reservation, with its stock and prices.
    /// </summary>
    public class ReservableTitle
    {
        public long ProductId { get; set; }

        public TitleType TitleType { get; set; }

        public TitleFamily TitleFamily { get; set; }

        public string LongName { get; set; }

        public int BarcodeCount { get; set; }

        public decimal PurchasePrice { get; set; }

        public decimal OneNightRentalPrice { get; set; }
    }
}

namespace Brarito.Rental.Model
{
    using Brarito.Rental.Model.Reservation;

    // The engine API's reservation list and create responses, beside the rental model rather than with the
    // reservation types, so that the preference manager's own response classes of these names (029) stay apart.
    public class GetReservationsResponse : ApiServiceBaseResponse<List<IReservation>>
    {
    }

    public class CreateReservationResponse : ApiServiceBaseResponse<IReservationRequestResult>
    {
    }
}
