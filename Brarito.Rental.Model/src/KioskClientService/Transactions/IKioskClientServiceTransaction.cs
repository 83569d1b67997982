/*
 * Declares the rental transaction calls: card authorization, reservation pickup and its
 * authorization, returns, cancelling and expiring reservations, pickup validation, reconciliation
 * and return-visit promotion checks. Most come in a callback form taking a RemoteServiceCallback
 * and a Task form returning a typed result. Authorize, ReservationPickup, PickupAuthorize and
 * ReservationAuthorize have only the callback form, and ReturnPromoCheck takes an Action of
 * ReturnVisitPromotionInfo instead. Reservations are named by a long reference number and stores
 * by a store number string. Authorize takes its session id as a Guid, while the other calls take a
 * string.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Brarito.KioskEngine.ComponentModel.KioskServices;

namespace Brarito.Rental.Model.KioskClientService.Transactions
{
    public interface IKioskClientServiceTransaction
    {
        /// <summary>
        /// Authorizes the session's card (or gift card) for its cart; the callback's result carries "AuthorizeResult".
        /// </summary>
        void Authorize(Guid sessionId, AuthorizeType authorizeType, string customerProfileNumber, RemoteServiceCallback completeCallback);

        /// <summary>
        /// Reports the discs of a reservation picked up, by action.
        /// </summary>
        void ReservationPickup(string sessionId, string customerProfileNumber, string emailAddress, long referenceNumber, IDictionary<string, System.Collections.ObjectModel.ReadOnlyCollection<Brarito.BrokerServices.Proxy.ComponentModel.IProductItem>> pickupResults, RemoteServiceCallback callback);

        /// <summary>
        /// cartWasModified tells the authorization whether the reserved cart changed before pickup.
        /// </summary>
        void PickupAuthorize(string sessionId, string customerProfileNumber, long referenceNumber, bool cartWasModified, RemoteServiceCallback completeCallback);

        void ReservationAuthorize(string sessionId, string customerProfileNumber, long referenceNumber, RemoteServiceCallback completeCallback);

        /// <summary>
        /// The return date is passed as a string, and the bin location as an int deck and an int
        /// slot.
        /// </summary>
        void Return(string storeNumber, ReturnType returnType, string barcode, string returnDate, int deck, int slot, bool failedSecurityRead, string fraudFileName, RemoteServiceCallback completeCallback);

        Task<IReturnResult> ReturnAsync(string storeNumber, ReturnType returnType, string barcode, string returnDate, int deck, int slot, bool failedSecurityRead, string fraudFileName);

        void CancelReservation(string storeNumber, long referenceNumber, string reasonCode, RemoteServiceCallback callback);

        Task<ICancelReservationResult> CancelReservationAsync(string storeNumber, long referenceNumber, string reasonCode);

        void ExpireReservation(string storeNumber, long referenceNumber, RemoteServiceCallback callback);

        Task<IExpireReservationResult> ExpireReservationAsync(string storeNumber, long referenceNumber);

        /// <summary>
        /// Validates several reservations in one call, by a list of reference numbers.
        /// </summary>
        void ValidatePickup(string sessionId, List<long> referenceNumbers, RemoteServiceCallback callback);

        Task<IPickupValidationResult> ValidatePickupAsync(string sessionId, List<long> referenceNumbers);

        void Reconcile(string sessionId, string customerProfileNumber, RemoteServiceCallback callback);

        Task<IReconcileResult> ReconcileAsync(string sessionId, string customerProfileNumber);

        void ReturnPromoCheck(string barcode, Action<ReturnVisitPromotionInfo> completeCallback);

        Task<ReturnVisitPromotionInfo> ReturnPromoCheckAsync(string barcode);
    }
}
