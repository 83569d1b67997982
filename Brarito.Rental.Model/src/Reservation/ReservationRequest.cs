/*
 * Describes an online reservation request as an interface and a matching class, along with the
 * per-title line, the card hash pair and the title type it uses. The class's list properties have
 * no initializer, so Titles, HistoryTitleIDs, GcIds, CcIds and AlternateCardHashes are null until
 * set, and readers must allow for that, unlike the lists of ReservationDetails, which start empty.
 * Every other member is a plain auto-property with no checks, so totals and per-title figures are
 * carried exactly as the caller sets them.
 */
using System;
using System.Collections.Generic;

namespace Brarito.Rental.Model.Reservation
{
    public interface IReservationRequest
    {
        string CardID { get; set; }
        string Email { get; set; }
        long ReferenceNumber { get; set; }
        DateTime ReserveDate { get; set; }
        bool AppliedHiveOnlinePromotion { get; set; }
        bool AppliedTitleMarketing { get; set; }
        string CustomerNumber { get; set; }
        decimal SubTotal { get; set; }
        decimal DiscountedSubTotal { get; set; }
        decimal Tax { get; set; }
        decimal TaxRate { get; set; }
        decimal GrandTotal { get; set; }
        List<int> HistoryTitleIDs { get; set; }
        decimal HiveOnlinePromotionDiscount { get; set; }
        bool IsMnp { get; set; }
        string PromoCode { get; set; }
        List<ReservationRequestTitle> Titles { get; set; }
        bool IsGc { get; set; }
        List<string> GcIds { get; set; }
        List<string> CcIds { get; set; }
        string Zip { get; set; }
        bool IsMdv { get; set; }
        bool LoyaltyRedemption { get; set; }
        decimal DefaultServiceFeeAmount { get; set; }
        decimal ActualServiceFeeAmount { get; set; }
        bool AuthorizeAtPickup { get; set; }
        /// <summary>
        /// The card used for the reservation; AlternateCardHashes lists other cards in the same
        /// hash form.
        /// </summary>
        ReservationRequestCardHash ReservationCardHash { get; set; }
        List<ReservationRequestCardHash> AlternateCardHashes { get; set; }
    }

    /// <summary>
    /// A reservation made away from the kiosk (online), to be held at this kiosk until pickup.
    /// </summary>
    public class ReservationRequest : IReservationRequest
    {
        public string CardID { get; set; }
        public string Email { get; set; }
        /// <summary>
        /// A long here, while IReservation and IReservationDetails keep ReferenceNumber as a
        /// string, and that string is the store key of a saved reservation file; moving between
        /// them means formatting, so 1234567 becomes "1234567".
        /// </summary>
        public long ReferenceNumber { get; set; }
        public DateTime ReserveDate { get; set; }
        public bool AppliedHiveOnlinePromotion { get; set; }
        public bool AppliedTitleMarketing { get; set; }
        public string CustomerNumber { get; set; }
        public decimal SubTotal { get; set; }
        public decimal DiscountedSubTotal { get; set; }
        public decimal Tax { get; set; }
        public decimal TaxRate { get; set; }
        public decimal GrandTotal { get; set; }
        public List<int> HistoryTitleIDs { get; set; }
        public decimal HiveOnlinePromotionDiscount { get; set; }
        public bool IsMnp { get; set; }
        public string PromoCode { get; set; }
        public List<ReservationRequestTitle> Titles { get; set; }
        public bool IsGc { get; set; }
        public List<string> GcIds { get; set; }
        public List<string> CcIds { get; set; }
        public string Zip { get; set; }
        public bool IsMdv { get; set; }
        public bool LoyaltyRedemption { get; set; }
        public decimal DefaultServiceFeeAmount { get; set; }
        public decimal ActualServiceFeeAmount { get; set; }
        public bool AuthorizeAtPickup { get; set; }
        public ReservationRequestCardHash ReservationCardHash { get; set; }
        public List<ReservationRequestCardHash> AlternateCardHashes { get; set; }
    }

    /// <summary>
    /// One requested title: ItemID is an int while TitleID is a long, and ReservationType reads as
    /// None unless it is set to Rental.
    /// </summary>
    public class ReservationRequestTitle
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
    /// Identifies the paying card without its number: a hash of its first digits and its last four.
    /// </summary>
    public class ReservationRequestCardHash
    {
        public string CardBinHash { get; set; }
        public string Last4 { get; set; }
    }

    /// <summary>
    /// None is listed first, so a ReservationRequestTitle whose ReservationType is never set reads
    /// as None.
    /// </summary>
    public enum ReservationTitleType
    {
        None,
        Rental
    }
}
