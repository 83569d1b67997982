/*
 * Sends a kiosk health ping to the broker endpoint of the update client service as a POST, then
 * turns the reply into a PingResponse and logs that as JSON. The ping object is sent as the
 * request body and also supplies the app-name and activity id headers. The HTTP service is taken
 * from the service locator on each call.
 */
using Newtonsoft.Json;
using Brarito.Core;
using Brarito.KioskEngine.ComponentModel;
using Brarito.Rental.Model.UpdateClientService.KioskHealth;
using Brarito.Rental.Services.App;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace Brarito.Rental.Services.UpdateClientService.KioskHealth
{
    public class UpdateClientServiceKioskHealth : BaseUpdateClientService, IUpdateClientServiceKioskHealth
    {
        private const string _apiPath = "api/Broker";

        public async Task<PingResponse> SendPing(IPingRequest pingRequest)
        {

            LogHelper.Instance.Log("UpdateClientServiceKioskHealth.SendPing");
            IHttpService httpService = ServiceLocator.Instance.GetService<IHttpService>();
            // With a null pingRequest both header values become null, because each
            // null-conditional chain ends before ToString is called.
            HttpRequestMessage httpRequestMessage = httpService.GenerateRequest(UpdateClientServiceBaseUrl, "api/Broker/Ping", (object)pingRequest, HttpMethod.Post, new List<Header>()
        {
          new Header("app-name", (object) pingRequest?.AppName),
          new Header("x-brarito-activityid", (object) pingRequest?.MessageId.ToString())
        });

            //Posting to an async method that hands back http codes.
            var response = await httpService.SendRequestAsync<HttpResponseMessage>(httpRequestMessage, null, "SendPing", "c:\\build\\Brarito.Rental.Services\\UpdateClientService\\KioskHealth\\UpdateClientServiceKioskHealth.cs", (object) pingRequest, true, true);

            // The status enum is cast to its numeric code, so OK becomes 200.
            PingResponse pingResponse = new PingResponse()
            {
                StatusCode = (int) response.StatusCode,
                Success = response.IsSuccessStatusCode,
                HostName = response.HostName
            };
            // The log is written after the response object is built, so it shows the same status,
            // success flag and host name that the caller receives.
            LogHelper.Instance.Log("UpdateClientServiceKioskHealth.SendPing response=" + JsonConvert.SerializeObject((object)pingResponse));
            return pingResponse;
        }
    }
}
