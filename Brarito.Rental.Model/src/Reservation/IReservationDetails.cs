/*
 * Everything recorded for one reservation: customer contact, which promotions and payment modes
 * apply, the money figures from subtotal through tax to grand total, the pricing set, and the
 * cards, history titles and reserved titles it covers.
 */
using System;
using System.Collections.Generic;
using Brarito.Rental.Model.Pricing;

namespace Brarito.Rental.Model.Reservation
{
    public interface IReservationDetails
    {
        string ReferenceNumber { get; set; }

        int ReservationVersion { get; set; }

        DateTime TransactionDate { get; set; }

        string CustomerNumber { get; set; }

        string EmailAddress { get; set; }

        string ZipCode { get; set; }

        string PromoCode { get; set; }

        bool AppliedHiveOnlinePromo { get; set; }

        bool AppliedTitleMarketing { get; set; }

        bool AuthorizeAtPickup { get; set; }

        bool IsGiftCard { get; set; }

        bool IsLoyaltyRedemption { get; set; }

        bool IsMultiDiscVend { get; set; }

        bool IsMultiNightPrice { get; set; }

        decimal HiveOnlinePromoDiscount { get; set; }

        decimal DefaultServiceFee { get; set; }

        decimal ActualServiceFee { get; set; }

        decimal SubTotal { get; set; }

        decimal DiscountedSubTotal { get; set; }

        decimal Tax { get; set; }

        decimal TaxRate { get; set; }

        decimal GrandTotal { get; set; }

        IPricingSet PricingSet { get; set; }

        /// <summary>
        /// The four lists are get-only, so callers fill them in place rather than replacing them;
        /// ReservationDetails starts each one as an empty list.
        /// </summary>
        List<string> CreditCardIds { get; }

        List<string> GiftCardIds { get; }

        List<int> HistoryTitleIds { get; }

        List<IReservedTitle> ReservedTitles { get; }
    }
}
