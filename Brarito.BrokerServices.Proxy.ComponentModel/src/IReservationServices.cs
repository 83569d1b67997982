using System;
using System.Collections.Generic;
using Brarito.Services.KioskBrokerServices.KioskShared.DomainObjects;

namespace Brarito.BrokerServices.Proxy.ComponentModel
{
    /// <summary>
    /// The kiosk's reservation services at the broker, found in ServiceLocator.
    /// </summary>
    public interface IReservationServices
    {
        bool CanSwitch();
        void Reset();

        /// <summary>
        /// Registers the kiosk's store with the broker: its prices, and the callbacks that create and cancel a
        /// reservation on the kiosk when the broker asks.
        /// </summary>
        void Register(string storeId, IDictionary<string, IDictionary<string, IDictionary<string, decimal>>> prices, CreateReservationCallback createReservation, CancelReservationCallback cancelReservation);

        IReservationResult NewReservationResult();
        IReservedItem NewReservedItem();
        ILocalCancelReservationResult NewCancelReservationResult();
    }

    /// <summary>
    /// The broker's request to reserve titles on the kiosk.
    /// </summary>
    public delegate IReservationResult CreateReservationCallback(
        string cardId, string email, long referenceNumber, DateTime reserveDate, IDictionary<string, List<int>> productsToReserve,
        bool appliedCredit, bool appliedHiveOnlinePromotion, bool appliedTitleMarketing, string customerNumber,
        decimal discountedSubTotal, decimal grandTotal, List<int> historyTitleIDs, decimal hiveOnlinePromotionDiscount,
        bool isMultiNightPricing, int numberOfCreditsRemaining, string promoCode, decimal subTotal, decimal tax,
        List<ReservationTitle3> reservationTitles, bool isGc, List<string> gcIds, List<string> ccIds, decimal taxRate,
        string zip, bool isMdv, bool isLoyaltyRedemption, decimal defaultServiceFee, decimal actualServiceFee,
        bool authorizeAtPickup, ReservationCardHash cardHashData, List<ReservationCardHash> alternateCardHashes);

    /// <summary>
    /// The broker's request to cancel a reservation on the kiosk (and on the server when cancelOnServer).
    /// </summary>
    public delegate ILocalCancelReservationResult CancelReservationCallback(long referenceNumber, bool cancelOnServer = true);

    public interface IReservationResult
    {
        bool Success { get; set; }
        string ErrorMessage { get; set; }
        List<IReservedItem> Items { get; set; }
    }

    public interface IReservedItem
    {
        string Barcode { get; set; }
        int ProductId { get; set; }
    }

    public interface ILocalCancelReservationResult
    {
        bool Success { get; set; }
    }
}
