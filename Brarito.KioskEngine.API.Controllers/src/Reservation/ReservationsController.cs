/*
 * Exposes the kiosk's reservation functions as Web API endpoints, each of which resolves an
 * IReservationService from ServiceLocator.Instance, runs one service call and returns the
 * resulting response object as JSON. Every action follows the same path: start a stopwatch, create
 * a default response, look up the service and await the call inside Task.Run, then build the HTTP
 * reply from the response's own StatusCode. If the lookup returns null, the default response is
 * filled with an InternalServerError status and an error entry instead. The read and create/cancel
 * actions record the elapsed time on the response; the broker register and unregister actions use
 * integer status codes and do not.
 */
using System;
using System.Diagnostics;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using System.Web.Http;
using Brarito.KioskEngine.ComponentModel;
using Brarito.Rental.Model;
using Brarito.Rental.Model.Reservation;
using Brarito.Rental.Model.UpdateClientService.Reservation;
using Brarito.Core;
using Error = Brarito.Rental.Model.Error;
using Swashbuckle.Swagger.Annotations;

namespace Brarito.KioskEngine.API.Controllers.Reservation
{
    /// <summary>
    /// the api controller for 'Reservation' functions/services
    /// </summary>
	public class ReservationsController : ApiController
    {

        /// <summary>
        /// Returns the service's status report, with the HTTP status taken from whatever StatusCode
        /// the service put on its response.
        /// </summary>
        [HttpGet]
        [Route("api/reservation/getreservationservicestatus")]
        [SwaggerResponse(HttpStatusCode.OK, Type = typeof(GetReservationServiceStatusResponse))]
        [SwaggerResponse(HttpStatusCode.InternalServerError)]
        public async Task<HttpResponseMessage> GetReservationServiceStatus()
        {
            // Started before the lookup, so the reported time covers both the service lookup and
            // the service call.
            var watch = Stopwatch.StartNew();

            // Replaced by the service's response when the lookup succeeds; it reaches the client
            // unchanged only on the lookup-failure path.
            var response = new GetReservationServiceStatusResponse();

            // The lambda runs on a thread-pool thread, and the action awaits it, so response is
            // read below only after the lambda has either replaced it or filled in the error.
            await Task.Run(async () =>
            {
                var reservationService = ServiceLocator.Instance.GetService<IReservationService>();
                // Null means no IReservationService is registered with the locator; the client
                // then gets 500 with an "Unable to find ReservationService." error rather than an
                // exception.
                if (reservationService != null)
                {
                    response = await reservationService.GetReservationServiceStatus();
                }
                else
                {
                    response.StatusCode = HttpStatusCode.InternalServerError;
                    response.Errors.Add(new ResponseError() { Code = HttpStatusCode.InternalServerError.ToString(), Message = "Unable to find ReservationService." });
                }
            });

            // ElapsedMilliseconds is a long and is narrowed to int? for SetResponseTime; it is
            // read after the await, so it includes the service call.
            response?.SetResponseTime((int?)watch?.ElapsedMilliseconds);

            // Because the status comes from the body, a service response carrying NotFound yields
            // HTTP 404 with that same body serialized by the JSON formatter.
            return this.Request.CreateResponse(response.StatusCode, response, this.Configuration.Formatters.JsonFormatter);
        }

        /// <summary>
        /// Lists reservations through the same lookup, fallback, timing and reply steps as the
        /// status endpoint.
        /// </summary>
        [HttpGet]
        [Route("api/reservation/getreservations")]
        [SwaggerResponse(HttpStatusCode.OK, Type = typeof(GetReservationsResponse))]
        [SwaggerResponse(HttpStatusCode.NotFound, Description="No reservations found.", Type = typeof(ApiServiceBaseResponse<object>))]
        [SwaggerResponse(HttpStatusCode.InternalServerError)]
        public async Task<HttpResponseMessage> GetReservations()
        {
            var watch = Stopwatch.StartNew();

            var response = new GetReservationsResponse();

            await Task.Run(async () =>
            {
                var reservationService = ServiceLocator.Instance.GetService<IReservationService>();
                if (reservationService != null)
                {
                    response = await reservationService.GetReservations();
                }
                else
                {
                    response.StatusCode = HttpStatusCode.InternalServerError;
                    response.Errors.Add(new ResponseError() { Code = HttpStatusCode.InternalServerError.ToString(), Message = "Unable to find ReservationService." });
                }
            });

            response?.SetResponseTime((int?)watch?.ElapsedMilliseconds);

            return this.Request.CreateResponse(response.StatusCode, response, this.Configuration.Formatters.JsonFormatter);
        }

        /// <summary>
        /// Lists reservable titles through the same lookup, fallback, timing and reply steps as the
        /// status endpoint.
        /// </summary>
        [HttpGet]
        [Route("api/reservation/getreservabletitles")]
        [SwaggerResponse(HttpStatusCode.OK, Type = typeof(GetReservableTitlesResponse))]
        [SwaggerResponse(HttpStatusCode.NotFound, Description = "No reservable titles found.", Type = typeof(ApiServiceBaseResponse<object>))]
        [SwaggerResponse(HttpStatusCode.InternalServerError)]
        public async Task<HttpResponseMessage> GetReservableTitles()
        {
            var watch = Stopwatch.StartNew();

            var response = new GetReservableTitlesResponse();

            await Task.Run(async () =>
            {
                var reservationService = ServiceLocator.Instance.GetService<IReservationService>();
                if (reservationService != null)
                {
                    response = await reservationService.GetReservableTitles();
                }
                else
                {
                    response.StatusCode = HttpStatusCode.InternalServerError;
                    response.Errors.Add(new ResponseError() { Code = HttpStatusCode.InternalServerError.ToString(), Message = "Unable to find ReservationService." });
                }
            });

            response?.SetResponseTime((int?)watch?.ElapsedMilliseconds);

            return this.Request.CreateResponse(response.StatusCode, response, this.Configuration.Formatters.JsonFormatter);
        }

        /// <summary>
        /// Web API binds the complex ReservationRequest from the request body and passes it to the
        /// service unchanged; the controller performs no validation, so BadRequest or NotFound
        /// reaches the client only if the returned response carries that status.
        /// </summary>
        [HttpPost]
        [Route("api/reservation")]
        [SwaggerResponse(HttpStatusCode.OK, Description = "Reservation created", Type = typeof(CreateReservationResponse))]
        [SwaggerResponse(HttpStatusCode.NotFound, Description = "Requested title(s) not available. Reservation not created.", Type = typeof(ApiServiceBaseResponse<object>))]
        [SwaggerResponse(HttpStatusCode.BadRequest, Description="Invalid Request. Reservation not created.", Type = typeof(ApiServiceBaseResponse<object>))]
		[SwaggerResponse(HttpStatusCode.InternalServerError, Description = "Internal server error. Reservation not created.", Type = typeof(ApiServiceBaseResponse<object>))]
        public async Task<HttpResponseMessage> CreateReservation(ReservationRequest reservationRequest)
        {
            var watch = Stopwatch.StartNew();

            var response = new CreateReservationResponse();

            await Task.Run(async () =>
            {
                var reservationService = ServiceLocator.Instance.GetService<IReservationService>();
                if (reservationService != null)
                {
                    response = await reservationService.CreateReservation(reservationRequest);
                }
                else
                {
                    response.StatusCode = HttpStatusCode.InternalServerError;
                    response.Errors.Add(new ResponseError() { Code = HttpStatusCode.InternalServerError.ToString(), Message = "Unable to find ReservationService." });
                }
            });

            response?.SetResponseTime((int?)watch?.ElapsedMilliseconds);

            return this.Request.CreateResponse(response.StatusCode, response, this.Configuration.Formatters.JsonFormatter);
        }

        /// <summary>
        /// referenceNumber is a simple type, so Web API binds it from the query string by default
        /// and passes it straight to the service.
        /// </summary>
        [HttpPost]
        [Route("api/reservation/cancelreservation")]
        [SwaggerResponse(HttpStatusCode.OK, Description = "Reservation cancelled", Type = typeof(CancelReservationResponse))]
        [SwaggerResponse(HttpStatusCode.NotFound, Description = "Reservation not found", Type = typeof(CancelReservationResponse))]
        [SwaggerResponse(HttpStatusCode.InternalServerError, Description = "Internal system error", Type = typeof(CancelReservationResponse))]
        [SwaggerResponse(HttpStatusCode.ServiceUnavailable, Description = "Reservation service is not enabled", Type = typeof(CancelReservationResponse))]
        public async Task<HttpResponseMessage> CancelReservation(string referenceNumber)
        {
            var watch = Stopwatch.StartNew();

            // Success starts false so the fallback reply states plainly that nothing was
            // cancelled; a found service supplies its own response and flag.
            var response = new CancelReservationResponse() { Success = false };

            await Task.Run(async () =>
            {
                var reservationService = ServiceLocator.Instance.GetService<IReservationService>();
                if (reservationService != null)
                {
                    response = await reservationService.CancelReservation(referenceNumber);
                }
                else
                {
                    response.StatusCode = HttpStatusCode.InternalServerError;
                    response.Errors.Add(new ResponseError() { Code = HttpStatusCode.InternalServerError.ToString(), Message = "Unable to find ReservationService." });
                }
            });

            response?.SetResponseTime((int?)watch?.ElapsedMilliseconds);

            return this.Request.CreateResponse(response.StatusCode, response, this.Configuration.Formatters.JsonFormatter);
        }

		/// <summary>
		/// Asks the service to unregister from the broker, always giving ManualRequest as the
		/// reason; unlike the endpoints above, this response has an integer StatusCode and no
		/// response time is set.
		/// </summary>
		[HttpPost]
		[Route("api/reservation/unregisterfrombrokerservice")]
		[SwaggerResponse(HttpStatusCode.OK, Description = "Unregister successful", Type = typeof(UnregisterFromBrokerServiceResponse))]
		[SwaggerResponse(HttpStatusCode.Conflict, Description = "Unable to unregister because of conflicting condition.", Type = typeof(UnregisterFromBrokerServiceResponse))]
		[SwaggerResponse(HttpStatusCode.InternalServerError, Description = "Internal system error", Type = typeof(UnregisterFromBrokerServiceResponse))]
		public async Task<HttpResponseMessage> UnregisterFromBrokerService()
		{
			Stopwatch watch = Stopwatch.StartNew();

			// Typed as the interface so the service's IUnregisterFromBrokerServiceResponse result
			// can replace the default object.
			IUnregisterFromBrokerServiceResponse response = new UnregisterFromBrokerServiceResponse() { Success = false };

			await Task.Run(async () =>
			{
				var reservationService = ServiceLocator.Instance.GetService<IReservationService>();
				if (reservationService != null)
				{
					response = await reservationService.UnRegisterFromAWSBrokerServiceAsync(UnRegisterFromBrokerServiceReason.ManualRequest);
				}
				else
				{
					// This response type stores the status as an int; 500 is the numeric value of
					// InternalServerError and is cast back when the reply is built.
					response.StatusCode = 500;
					response.Errors.Add(new Error() { Code = HttpStatusCode.InternalServerError.ToString(), Message = "Unable to find ReservationService." });
				}
			});

            // The cast maps the stored integer to the enum, e.g. 409 becomes Conflict and 500
            // becomes InternalServerError.
            return Request.CreateResponse((HttpStatusCode)response.StatusCode, response, Configuration.Formatters.JsonFormatter);
		}

		/// <summary>
		/// Asks the service to register with the broker; it follows the same integer-status pattern
		/// as the unregister endpoint and also sets no response time.
		/// </summary>
		[HttpPost]
		[Route("api/reservation/registerwithbrokerservice")]
		[SwaggerResponse(HttpStatusCode.OK, Description = "Register successful", Type = typeof(RegisterWithBrokerServiceResponse))]
		[SwaggerResponse(HttpStatusCode.Conflict, Description = "Unable to register because of conflicting condition.", Type = typeof(RegisterWithBrokerServiceResponse))]
		[SwaggerResponse(HttpStatusCode.InternalServerError, Description = "Internal system error", Type = typeof(RegisterWithBrokerServiceResponse))]
		public async Task<HttpResponseMessage> RegisterWithBrokerService()
		{
			Stopwatch watch = Stopwatch.StartNew();

			// Success starts false, so the fallback reply reports failure; a found service returns
			// its own response object.
			IRegisterWithBrokerServiceResponse response = new RegisterWithBrokerServiceResponse() { Success = false };

			await Task.Run(async () =>
			{
				var reservationService = ServiceLocator.Instance.GetService<IReservationService>();
				if (reservationService != null)
				{
					// The service's IRegisterWithBrokerServiceResponse replaces the default, so
					// its Success, StatusCode and Errors are what the client sees.
					response = await reservationService.RegisterWithAWSBrokerServiceAsync();
				}
				else
				{
					response.StatusCode = 500;
					response.Errors.Add(new Error() { Code = HttpStatusCode.InternalServerError.ToString(), Message = "Unable to find ReservationService." });
				}
			});

            // As in the unregister endpoint, the integer status is cast to HttpStatusCode, so 200
            // gives OK and 409 gives Conflict.
            return Request.CreateResponse((HttpStatusCode)response.StatusCode, response, Configuration.Formatters.JsonFormatter);
		}
	
    }
}
