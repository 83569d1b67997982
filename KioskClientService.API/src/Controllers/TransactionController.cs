/*
 * Exposes transaction endpoints under api/Transaction. Each action forwards the request body to
 * ITransactionService and turns the result into an HTTP reply. The authorize-style actions wrap
 * whatever the service returns in a 200 OK. The reservation, reconcile, pickup and return actions
 * first pass the request's MessageId and the live HttpRequest to CheckAndReplay, which uses
 * IHttpQueueService to queue the request for another attempt or finalize it. They then relay the
 * upstream status with the parsed body or an empty one. Offers, pickup validation and promo check
 * skip the queue.
 */
using System;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using KioskClientService.API.Services.Transaction;
using KioskClientService.API.Services.HttpQueue;
using KioskClientService.API.App;

namespace KioskClientService.API.Controllers
{
    [ApiController]
    [Route("api/[controller]")]
    public class TransactionController : ControllerBase
    {
        private readonly ILogger<TransactionController> _logger;
        private readonly ITransactionService _transactionService;
        /// <summary>
        /// The queue passed to CheckAndReplay; only the replay-aware actions use it.
        /// </summary>
        private readonly IHttpQueueService _httpQueueService;

        public TransactionController(
            ILogger<TransactionController> logger,
            ITransactionService transactionService,
             IHttpQueueService httpQueueService
        )
        {
            _logger = logger;
            _transactionService = transactionService;
            _httpQueueService = httpQueueService;
        }

        [Route("Authorize")]
        [HttpPost]
        [ProducesResponseType(typeof(ReturnResponse), 200)]
        [ProducesResponseType(400)]
        [ProducesResponseType(500)]
        public async Task<ActionResult<AuthorizeResponse>> Authorize(AuthorizeRequest request)
        {
            var response = await _transactionService.Authorize(request);
            // Always answers 200 with the service result as the body, even if that result
            // describes a failure, and does no replay tracking.
            return new OkObjectResult(response);
        }

        [Route("GiftCardAuthorize")]
        [HttpPost]
        [ProducesResponseType(typeof(ReturnResponse), 200)]
        [ProducesResponseType(400)]
        [ProducesResponseType(500)]
        public async Task<ActionResult<GCAuthResponse>> GiftCardAuthorize(GCAuthRequest request)
        {
            var response = await _transactionService.GiftCardAuthorize(request);
            // Same pattern as Authorize: 200 with the service result and no replay tracking.
            return new OkObjectResult(response);
        }

        [Route("PickupAuthorize")]
        [HttpPost]
        [ProducesResponseType(typeof(ReturnResponse), 200)]
        [ProducesResponseType(400)]
        [ProducesResponseType(500)]
        public async Task<ActionResult<AuthorizeResponse>> PickupAuthorize(PickupAuthorizeRequest request)
        {
            var response = await _transactionService.PickupAuthorize(request);
            // Same pattern as Authorize.
            return new OkObjectResult(response);
        }

        [Route("ReservationAuthorize")]
        [HttpPost]
        [ProducesResponseType(typeof(ReturnResponse), 200)]
        [ProducesResponseType(400)]
        [ProducesResponseType(500)]
        public async Task<ActionResult<AuthorizeResponse>> ReservationAuthorize(ResvAuthRequest request)
        {
            var response = await _transactionService.ReservationAuthorize(request);
            // Same pattern as Authorize.
            return new OkObjectResult(response);
        }

        [Route("CancelReservation")]
        [HttpPost]
        [ProducesResponseType(typeof(ReturnResponse), 200)]
        [ProducesResponseType(400)]
        [ProducesResponseType(500)]
        public async Task<ActionResult<BaseResponse>> CancelReservation(CancelReservationRequest request)
        {
            var response = await _transactionService.CancelReservation(request);
            // Runs before the reply is built, so the request is queued or finalized whatever
            // status goes back to the caller.
            response.CheckAndReplay(request.MessageId, ControllerContext.HttpContext.Request, _httpQueueService);
            if (response.Response == null)
                return new ObjectResult(null) { StatusCode = (int)response.StatusCode };
            // Passing the upstream status means a failure status reaches the client along with the
            // body.
            return response.Response.ToObjectResult((int)response.StatusCode);
        }

        [Route("ExpireReservation")]
        [HttpPost]
        [ProducesResponseType(typeof(ReturnResponse), 200)]
        [ProducesResponseType(400)]
        [ProducesResponseType(500)]
        public async Task<ActionResult<BaseResponse>> ExpireReservation(ExpireReservationRequest request)
        {
            var response = await _transactionService.ExpireReservation(request);
            // Same replay-then-relay sequence as CancelReservation.
            response.CheckAndReplay(request.MessageId, ControllerContext.HttpContext.Request, _httpQueueService);
            if (response.Response == null)
                return new ObjectResult(null) { StatusCode = (int)response.StatusCode };
            return response.Response.ToObjectResult((int)response.StatusCode);
        }

        [Route("Reconcile")]
        [HttpPost]
        [ProducesResponseType(typeof(ReconcileResponse), 200)]
        [ProducesResponseType(400)]
        [ProducesResponseType(500)]
        public async Task<ActionResult<BaseResponse>> Reconcile(ReconcileRequest request)
        {
            var response = await _transactionService.Reconcile(request);
            // Same replay-then-relay sequence as CancelReservation.
            response.CheckAndReplay(request.MessageId, ControllerContext.HttpContext.Request, _httpQueueService);
            if (response.Response == null)
                return new ObjectResult(null) { StatusCode = (int)response.StatusCode };
            return response.Response.ToObjectResult((int)response.StatusCode);
        }

        [Route("ReservationPickup")]
        [HttpPost]
        [ProducesResponseType(typeof(ReconcileResponse), 200)]
        [ProducesResponseType(400)]
        [ProducesResponseType(500)]
        public async Task<ActionResult<BaseResponse>> ReservationPickup(ReservationPickupRequest request)
        {
            var response = await _transactionService.ReservationPickup(request);
            // Same replay-then-relay sequence as CancelReservation.
            response.CheckAndReplay(request.MessageId, ControllerContext.HttpContext.Request, _httpQueueService);
            if (response.Response == null)
                return new ObjectResult(null) { StatusCode = (int)response.StatusCode };
            return response.Response.ToObjectResult((int)response.StatusCode);
        }

        [Route("Return")]
        [HttpPost]
        [ProducesResponseType(typeof(ReturnResponse), 200)]
        [ProducesResponseType(401)]
        [ProducesResponseType(404)]
        [ProducesResponseType(500)]
        public async Task<ActionResult<ReturnResponse>> Return(ReturnRequest request)
        {
            var response = await _transactionService.Return(request);
            // Same replay step as CancelReservation, run before the reply is built.
            response.CheckAndReplay(request.MessageId, ControllerContext.HttpContext.Request, _httpQueueService);
            if (response.Response == null)
                return new ObjectResult(null) { StatusCode = (int)response.StatusCode };
            // Unlike the other replay-aware actions, no status argument is passed here, so the
            // upstream status code is not handed to ToObjectResult.
            return response.Response.ToObjectResult();
        }

        [Route("GetCustomerOffers")]
        [HttpPost]
        [ProducesResponseType(typeof(ConvertedGetCustomerOffersResponse), 200)]
        [ProducesResponseType(400)]
        [ProducesResponseType(500)]
        public async Task<ActionResult<ConvertedGetCustomerOffersResponse>> GetCustomerOffers(GetCustomerOffersRequest request)
        {
            var response = await _transactionService.GetCustomerOffers(request);
            // ConvertExpirationDates runs on Response only when the back end body was parsed.
            if (response.Response == null)
                return new ObjectResult(null) { StatusCode = (int)response.StatusCode };
            // The upstream status is kept on the converted body.
            return response.Response.ConvertExpirationDates().ToObjectResult((int)response.StatusCode);
        }

        [Route("ValidatePickup")]
        [HttpPost]
        [ProducesResponseType(typeof(PickupValidationResponse), 200)]
        [ProducesResponseType(400)]
        [ProducesResponseType(500)]
        public async Task<ActionResult<PickupValidationResponse>> ValidatePickup(PickupValidationRequest request)
        {
            var response = await _transactionService.PickupValidation(request);
            // No CheckAndReplay here: validation is never queued or finalized.
            if (response.Response == null)
                return new ObjectResult(null) { StatusCode = (int)response.StatusCode };
            // Built without the upstream status argument.
            return response.Response.ToObjectResult();
        }

        [Route("return/{barcode}/promocheck")]
        [HttpGet]
        [ProducesResponseType(typeof(ReturnPromoCheckResponse), 200)]
        [ProducesResponseType(typeof(ReturnPromoCheckResponse), 500)]
        public async Task<ActionResult<ReturnPromoCheckResponse>> ReturnPromoCheck(string barcode)
        {
            var response = await _transactionService.ReturnPromoCheck(barcode);
            // The service result is turned into a reply through its own ToObjectResult, with no
            // null check or replay tracking.
            return response.ToObjectResult();
        }
    }
}
