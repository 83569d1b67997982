/*
 * Declares the asynchronous transaction calls the kiosk service makes: authorizations for cards,
 * gift cards, pickups and reservations, returns, reservation cancel and expiry, reconciliation,
 * offers and pickup validation. Every call yields its result wrapped in an APIResponse.
 */
using KioskClientService.API.App;
using KioskClientService.API.Services.Transaction.API;
using Microsoft.Extensions.Options;
using System.Net.Http;
using System.Threading.Tasks;

namespace KioskClientService.API.Services.Transaction.API
{
    public interface ITransactionApiClient
    {
        Task<APIResponse<AuthorizeResponse>> Authorize(AuthorizeRequest request);
        Task<APIResponse<ReturnResponse>> Return(ReturnRequest request);
        Task<APIResponse<GCAuthResponse>> GiftCardAuthorize(GCAuthRequest request);
        Task<APIResponse<AuthorizeResponse>> PickupAuthorize(PickupAuthorizeRequest request);
        /// <summary>
        /// Takes the same AuthorizeRequest and returns the same response type as Authorize, so only
        /// the method chosen tells the two calls apart.
        /// </summary>
        Task<APIResponse<AuthorizeResponse>> ReservationAuthorize(AuthorizeRequest request);
        Task<APIResponse<CancelReservationResponse>> CancelReservation(CancelReservationRequest request);
        Task<APIResponse<ExpireReservationResponse>> ExpireReservation(ExpireReservationRequest request);
        Task<APIResponse<ReconcileResponse>> Reconcile(ReconcileRequest request);
        /// <summary>
        /// Returns ReconcileResponse like Reconcile, though it takes its own request type.
        /// </summary>
        Task<APIResponse<ReconcileResponse>> ReservationPickup(ReservationPickupRequest request);
        Task<APIResponse<GetCustomerOffersResponse>> GetCustomerOffers(GetCustomerOffersRequest request);
        Task<APIResponse<PickupValidationResponse>> PickupValidation(PickupValidationRequest request);
        /// <summary>
        /// Unlike the other calls, takes only a barcode string rather than a request object.
        /// </summary>
        Task<APIResponse<ReturnPromoCheckApiResponse>> ReturnPromoCheck(string barcode);
    }
}
