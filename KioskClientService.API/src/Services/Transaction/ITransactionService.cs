/*
 * Declares kiosk transaction operations: authorization for standard, gift card, pickup and
 * reservation flows, returns, reservation cancel, expire and pickup, reconciliation, customer
 * offers, pickup validation and return promo checks.
 */
using KioskClientService.API.App;
using KioskClientService.API.Services.Promotion;
using System.Threading.Tasks;

namespace KioskClientService.API.Services.Transaction
{
    public interface ITransactionService
    {
        /// <summary>
        /// The four authorize calls and ReturnPromoCheck return their responses directly, and every
        /// other call wraps its result in APIResponse.
        /// </summary>
        Task<AuthorizeResponse> Authorize(AuthorizeRequest request);
        Task<APIResponse<ReturnResponse>> Return(ReturnRequest request);
        Task<GCAuthResponse> GiftCardAuthorize(GCAuthRequest request);
        Task<AuthorizeResponse> PickupAuthorize(PickupAuthorizeRequest request);
        Task<AuthorizeResponse> ReservationAuthorize(ResvAuthRequest request);
        Task<APIResponse<CancelReservationResponse>> CancelReservation(CancelReservationRequest request);
        Task<APIResponse<ExpireReservationResponse>> ExpireReservation(ExpireReservationRequest request);
        Task<APIResponse<ReconcileResponse>> Reconcile(ReconcileRequest request);
        /// <summary>
        /// ReservationPickup returns the same ReconcileResponse type as Reconcile.
        /// </summary>
        Task<APIResponse<ReconcileResponse>> ReservationPickup(ReservationPickupRequest request);
        Task<APIResponse<GetCustomerOffersResponse>> GetCustomerOffers(GetCustomerOffersRequest request);
        Task<APIResponse<PickupValidationResponse>> PickupValidation(PickupValidationRequest request);
        Task<ReturnPromoCheckResponse> ReturnPromoCheck(string barcode);

    }
}
