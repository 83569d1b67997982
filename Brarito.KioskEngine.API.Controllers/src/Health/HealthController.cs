/*
 * Two POST endpoints that forward the store number to the health service, one as a ping and one as
 * an alert with fixed text. Each resolves the health and store services from the service locator
 * inside Task.Run and returns its response object directly. Web API therefore serializes it with
 * its default success status, and any 500 appears only in the body's StatusCode field.
 */
using Brarito.Core;
using Brarito.Rental.Model;
using Brarito.Rental.Model.Health;
using Swashbuckle.Swagger.Annotations;
using System;
using System.Diagnostics;
using System.Net;
using System.Threading.Tasks;
using System.Web.Http;

namespace Brarito.KioskEngine.API.Controllers.Health
{
    
    public class HealthController : ApiController
    {
        /// <summary>
        /// Issue a Ping to the customer health service.
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        [Route("api/health/ping")]
        [SwaggerResponse(HttpStatusCode.OK, Description = "Ping sent", Type = typeof(HealthPingResponse))]
        [SwaggerResponse(HttpStatusCode.InternalServerError, Description = "Internal system error", Type = typeof(HealthPingResponse))]
        public async Task<HealthPingResponse> SendPing()
        {
            var sw = Stopwatch.StartNew();
            var response = new HealthPingResponse();
            await Task.Run(() =>
            {
                var healthService = ServiceLocator.Instance.GetService<IHealthServices>();
                var storeService = ServiceLocator.Instance.GetService<IStoreServices>();

                // Both services are required; if either one is missing, the error branch runs
                // instead of the ping.
                if (healthService != null && storeService != null)
                {
                    // Nothing from the ping is copied into the response, so a successful call
                    // returns the default response untouched.
                    healthService.Ping(storeService.StoreNumberString);
                }
                else
                {
                    // This sets a field in the body only; it does not change the HTTP status of
                    // the reply.
                    response.StatusCode = 500;
                    response.Errors.Add(new Error { Code = HttpStatusCode.InternalServerError.ToString(), Message = "HealthService is null." });
                }
            });
            return response;
        }

        /// <summary>
        /// Send a timestamped Alert to the SCS system
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        [Route("api/health/alert")]
        [SwaggerResponse(HttpStatusCode.OK, Description = "Alert sent", Type = typeof(HealthAlertResponse))]
        [SwaggerResponse(HttpStatusCode.InternalServerError, Description = "Internal system error", Type = typeof(HealthAlertResponse))]
        public async Task<HealthAlertResponse> SendAlert()
        {
            var sw = Stopwatch.StartNew();
            var response = new HealthAlertResponse();
            await Task.Run(() =>
            {
                var healthService = ServiceLocator.Instance.GetService<IHealthServices>();
                var storeService = ServiceLocator.Instance.GetService<IStoreServices>();

                if (healthService != null && storeService != null)
                {
                    // The alert type, sub-type and message are fixed values, and the timestamp is
                    // local time from DateTime.Now rather than UTC.
                    healthService.SendAlert(
                        storeService.StoreNumberString,
                        "QLM",
                        "TestSubAlertType",
                        "Test Kiosk Alert generated thru the F4 menu",
                        DateTime.Now);
                }
                else
                {
                    response.StatusCode = 500;
                    response.Errors.Add(new Error { Code = HttpStatusCode.InternalServerError.ToString(), Message = "HealthService is null." });
                }
            });
            return response;
        }
    }
}
