/*
 * Exposes two kiosk-health HTTP endpoints that look up the ping service from the shared
 * ServiceLocator on each request. A POST triggers a ping and returns the service's own
 * PingResponse, and a GET reports the service's interval and enabled flag. Both do the lookup
 * inside Task.Run and fall back to a default result when no service is registered.
 */
namespace Brarito.KioskEngine.API.Controllers.KioskHealth
{
  using Brarito.Core;
  using Brarito.REDS.Framework;
  using Brarito.Rental.Model.KioskHealth;
  using Brarito.Rental.Model.UpdateClientService.KioskHealth;
  using Swashbuckle.Swagger.Annotations;
  using System.Net;
  using System.Web.Http;
  using System.Threading.Tasks;
  using System.Diagnostics;
  using Brarito.Rental.Model;

  public class KioskHealthController : ApiController
    {
        [HttpPost]
        [Route("api/kioskhealth/ping")]
        [SwaggerResponse(System.Net.HttpStatusCode.OK, Description = "Ping sent", Type = typeof(PingResponse))]
        [SwaggerResponse(System.Net.HttpStatusCode.InternalServerError, Description = "Internal system error", Type = typeof(PingResponse))]
        public async Task<PingResponse> SendPing()
        {
            Stopwatch timer = Stopwatch.StartNew();
            PingResponse response = new PingResponse();

            // Task.Run unwraps the async lambda, so this await lasts until the service's SendPing
            // completes and response holds its result before being returned.
            await Task.Run(async () =>
            {
                var pingService = ServiceLocator.Instance.GetService<IPingService>();
                if (pingService != null)
                {
                    response = await pingService.SendPing();
                }
                else
                {
                    // With no registered service, the failure is reported through the body's
                    // StatusCode and Errors fields instead of by throwing.
                    response.StatusCode = 500;
                    response.Errors.Add(new Error
                    {
                        Code = System.Net.HttpStatusCode.InternalServerError.ToString(),
                        Message = "PingService is null."
                    });
                }
            });

            return response;
        }

        [HttpGet]
        [Route("api/kioskhealth/getpingserviceinfo")]
        [SwaggerResponse(System.Net.HttpStatusCode.OK, Description = "Success", Type = typeof(PingServiceInfo))]
        [SwaggerResponse(System.Net.HttpStatusCode.InternalServerError, Description = "Internal system error", Type = typeof(PingServiceInfo))]
        public async Task<PingServiceInfo> GetPingServiceInfo()
        {
            LogHelper.Instance.Log("KioskHealthController.GetPingServiceInfo");
            PingServiceInfo response = null;

            await Task.Run(() =>
            {
                var pingService = ServiceLocator.Instance.GetService<IPingService>();
                // A missing service yields PingInterval 0 and Enabled false, which a caller cannot
                // tell apart from a registered but disabled service with a zero interval.
                response = new PingServiceInfo
                {
                    PingInterval = pingService?.PingInterval ?? 0,
                    Enabled = pingService?.Enabled ?? false
                };
            });

            return response;
        }
    }
}
