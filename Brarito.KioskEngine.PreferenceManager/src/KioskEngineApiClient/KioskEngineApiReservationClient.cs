/*
 * Exposes the kiosk engine's reservation endpoints under api/reservation as static methods. Each
 * method asks the service locator for an IHttpService at call time and builds a request from the
 * inherited base URL and an endpoint path. It then awaits SendRequestAsync, which returns an
 * APIResponse typed to that endpoint. The GET calls read service status, reservations and
 * reservable titles. The POST calls create or cancel a reservation and register or unregister with
 * the broker service. Only CreateReservation sends a body; the others pass null content.
 */
using Brarito.Core;
using Brarito.KioskEngine.PreferenceManager.KioskEngineApiClient.Reservation;
using Brarito.Rental.Model.Reservation;
using Brarito.Rental.Model.UpdateClientService.Reservation;
using Brarito.Rental.Services.App;
using System.Net.Http;
using System.Threading.Tasks;

namespace Brarito.KioskEngine.PreferenceManager.KioskEngineApiClient
{
    public class KioskEngineApiReservationClient : KioskEngineApiBaseClient
    {
        /// <summary>
        /// Passed as requestUri next to KioskEngineApiBaseUrl; every method except
        /// CreateReservation appends its own segment to it.
        /// </summary>
        private static readonly string _apiPath = "api/reservation";

        public static async Task<APIResponse<GetReservationServiceStatusResponse>> GetReservationServiceStatus()
        {
            // The service is looked up on every call and not cached, so the IHttpService
            // registered at that moment is the one used.
            var httpService = ServiceLocator.Instance.GetService<IHttpService>();
            var request = httpService.GenerateRequest(
                httpServiceUrl: KioskEngineApiBaseUrl,
                requestUri: _apiPath + "/getreservationservicestatus",
                content: null,
                method: HttpMethod.Get);

            return await httpService.SendRequestAsync<GetReservationServiceStatusResponse>(request);
        }

        public static async Task<APIResponse<GetReservationsResponse>> GetReservations()
        {
            var httpService = ServiceLocator.Instance.GetService<IHttpService>();
            var request = httpService.GenerateRequest(
                httpServiceUrl: KioskEngineApiBaseUrl,
                requestUri: _apiPath + "/getreservations",
                content: null,
                method: HttpMethod.Get);

            return await httpService.SendRequestAsync<GetReservationsResponse>(request);
        }

        public static async Task<APIResponse<GetReservableTitlesResponse>> GetReservableTitles()
        {
            var httpService = ServiceLocator.Instance.GetService<IHttpService>();
            var request = httpService.GenerateRequest(
                httpServiceUrl: KioskEngineApiBaseUrl,
                requestUri: _apiPath + "/getreservabletitles",
                content: null,
                method: HttpMethod.Get);

            return await httpService.SendRequestAsync<GetReservableTitlesResponse>(request);
        }

        public static async Task<APIResponse<CreateReservationResponse>> CreateReservation(ReservationRequest reservationRequest)
        {
            var httpService = ServiceLocator.Instance.GetService<IHttpService>();
            // Posts to the bare api/reservation path and sends the ReservationRequest as the
            // request content.
            var request = httpService.GenerateRequest(
                httpServiceUrl: KioskEngineApiBaseUrl,
                requestUri: _apiPath ?? "",
                content: reservationRequest,
                method: HttpMethod.Post);

            return await httpService.SendRequestAsync<CreateReservationResponse>(request);
        }

        public static async Task<APIResponse<CancelReservationResponse>> CancelReservations(string referenceNumber)
        {
            var httpService = ServiceLocator.Instance.GetService<IHttpService>();
            // The reference number goes in the query string and there is no body. For example, a
            // reference number of "ABC" gives
            // api/reservation/cancelreservation?referenceNumber=ABC.
            var request = httpService.GenerateRequest(
                httpServiceUrl: KioskEngineApiBaseUrl,
                requestUri: _apiPath + "/cancelreservation?referenceNumber=" + referenceNumber,
                content: null,
                method: HttpMethod.Post);

            return await httpService.SendRequestAsync<CancelReservationResponse>(request);
        }

        public static async Task<APIResponse<RegisterWithBrokerServiceResponse>> RegisterWithBrokerService()
        {
            var httpService = ServiceLocator.Instance.GetService<IHttpService>();
            // Uses POST even though no content is sent, the same as UnregisterFromBrokerService
            // below.
            var request = httpService.GenerateRequest(
                httpServiceUrl: KioskEngineApiBaseUrl,
                requestUri: _apiPath + "/registerwithbrokerservice",
                content: null,
                method: HttpMethod.Post);

            return await httpService.SendRequestAsync<RegisterWithBrokerServiceResponse>(request);
        }

        public static async Task<APIResponse<UnregisterFromBrokerServiceResponse>> UnregisterFromBrokerService()
        {
            var httpService = ServiceLocator.Instance.GetService<IHttpService>();
            var request = httpService.GenerateRequest(
                httpServiceUrl: KioskEngineApiBaseUrl,
                requestUri: _apiPath + "/unregisterfrombrokerservice",
                content: null,
                method: HttpMethod.Post);

            return await httpService.SendRequestAsync<UnregisterFromBrokerServiceResponse>(request);
        }
    }
}
