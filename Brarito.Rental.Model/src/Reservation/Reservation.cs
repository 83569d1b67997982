/*
 * Defines the concrete reservation, its details and its reserved titles, each a plain property bag
 * for its interface. Reservation holds only a reference to its details, so a data file built from
 * it through Conversions shares the same details object, and a change made through either one
 * shows in both. ReservationDetails creates its lists at construction, so they are never null on a
 * new instance.
 */
using System;
using System.Collections.Generic;
using Brarito.Rental.Model.Pricing;
using Brarito.Rental.Model.ShoppingCart;

namespace Brarito.Rental.Model.Reservation
{
    public class Reservation : IReservation
    {
        public string HashedCardId { get; set; }

        public Guid Id { get; set; }

        public string ReferenceNumber { get; set; }

        public IReservationDetails ReservationDetails { get; set; }
    }

    /// <summary>
    /// Mirrors IReservationDetails member for member with auto-properties and no checks, so figures
    /// such as SubTotal, Tax and GrandTotal are stored as set rather than computed here.
    /// </summary>
    public class ReservationDetails : IReservationDetails
    {
        public string ReferenceNumber { get; set; }
        public int ReservationVersion { get; set; }
        public DateTime TransactionDate { get; set; }
        public string CustomerNumber { get; set; }
        public string EmailAddress { get; set; }
        public string ZipCode { get; set; }
        public string PromoCode { get; set; }
        public bool AppliedHiveOnlinePromo { get; set; }
        public bool AppliedTitleMarketing { get; set; }
        public bool AuthorizeAtPickup { get; set; }
        public bool IsGiftCard { get; set; }
        public bool IsLoyaltyRedemption { get; set; }
        public bool IsMultiDiscVend { get; set; }
        public bool IsMultiNightPrice { get; set; }
        public decimal HiveOnlinePromoDiscount { get; set; }
        public decimal DefaultServiceFee { get; set; }
        public decimal ActualServiceFee { get; set; }
        public decimal SubTotal { get; set; }
        public decimal DiscountedSubTotal { get; set; }
        public decimal Tax { get; set; }
        public decimal TaxRate { get; set; }
        public decimal GrandTotal { get; set; }
        public IPricingSet PricingSet { get; set; }
        /// <summary>
        /// Get-only with an initializer, so each new ReservationDetails has four empty lists, never
        /// null, and they are filled with Add because a new list cannot be assigned.
        /// </summary>
        public List<string> CreditCardIds { get; } = new List<string>();
        public List<string> GiftCardIds { get; } = new List<string>();
        public List<int> HistoryTitleIds { get; } = new List<int>();
        public List<IReservedTitle> ReservedTitles { get; } = new List<IReservedTitle>();
    }

    public class ReservedTitle : IReservedTitle
    {
        public long TitleId { get; set; }
        public RentalShoppingCartItemAction Action { get; set; }
        public string Barcode { get; set; }
        public decimal Price { get; set; }
        public decimal Discount { get; set; }
        public decimal DiscountedPrice { get; set; }
        public ReservationDiscountType DiscountType { get; set; }
        public int LoyaltyPoints { get; set; }
    }
}
