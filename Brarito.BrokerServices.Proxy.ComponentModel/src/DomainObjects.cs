using Brarito.Rental.Model.Reservation;

namespace Brarito.Services.KioskBrokerServices.KioskShared.DomainObjects
{
    /// <summary>
    /// A title of a reservation as the broker sends it.
    /// </summary>
    public class ReservationTitle3
    {
        public int ItemID { get; set; }
        public long TitleID { get; set; }
        public ReservationTitleType ReservationType { get; set; }
        public decimal Price { get; set; }
        public decimal Discount { get; set; }
        public ReservationDiscountType DiscountType { get; set; }
        public decimal DiscountedPrice { get; set; }
        public int NumberOfCredits { get; set; }
        public int LoyaltyPoints { get; set; }
    }

    /// <summary>
    /// The hashed first six and the last four digits of a reservation's card.
    /// </summary>
    public class ReservationCardHash
    {
        public string CardBinHash { get; set; }
        public string Last4 { get; set; }
    }
}
