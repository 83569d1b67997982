/*
 * Registers and unregisters the kiosk with the broker in the update client service. Both methods
 * build a POST with the request object as the body, add app-name and activity id headers, send it
 * through the locator's IHttpService, and reduce the reply to a status code and a success flag.
 * They differ in where the app name comes from: registration reads the ProductName macro, while
 * unregistration takes it from the request.
 */
using Newtonsoft.Json;
using Brarito.Core;
using Brarito.KioskEngine.ComponentModel;
using Brarito.Rental.Model.UpdateClientService.Reservation;
using Brarito.Rental.Services.App;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace Brarito.Rental.Services.UpdateClientService.Reservation
{
    public class UpdateClientServiceReservation : BaseUpdateClientService, IUpdateClientServiceReservation
    {
        private const string _apiPath = "api/Broker";

        public async Task<IRegisterWithBrokerServiceResponse> RegisterWithBrokerService(
            IRegisterWithBrokerServiceRequest registerWithBrokerServiceRequest)
        {
            LogHelper.Instance.Log("UpdateClientServiceReservation.RegisterWithBrokerService");
            // The macro service must be registered in the locator; its ProductName entry supplies
            // the app-name header instead of any field of the request.
            var macroService = ServiceLocator.Instance.GetService<IMacroService>();
            IHttpService httpService = ServiceLocator.Instance.GetService<IHttpService>();
            HttpRequestMessage httpRequestMessage = httpService.GenerateRequest(UpdateClientServiceBaseUrl, "api/Broker/Register", (object) registerWithBrokerServiceRequest, HttpMethod.Post, new List<Header>()
        {
          new Header("app-name", (object) macroService["ProductName"]),
          new Header("x-brarito-activityid", (object) registerWithBrokerServiceRequest?.MessageId.ToString())
        });
            
            // Registration passes 20000 as the second argument, where unregistration passes null.
            var response = await httpService.SendRequestAsync<HttpResponseMessage>(httpRequestMessage, new int?(20000), "RegisterWithBrokerService", "c:\\build\\Brarito.Rental.Services\\UpdateClientService\\Reservation\\UpdateClientServiceReservation.cs", (object) registerWithBrokerServiceRequest, true, true);

            // A null response yields the default status code and falls back to false.
            return new RegisterWithBrokerServiceResponse()
            {
                StatusCode = response != null ? (int) response.StatusCode : default(int),
                Success = response?.IsSuccessStatusCode ?? false
            };
        }

        public async Task<IUnregisterFromBrokerServiceResponse> UnregisterFromBrokerService(
            IUnregisterFromBrokerServiceRequest unregisterFromBrokerServiceRequest)
        {
            LogHelper.Instance.Log("UpdateClientServiceReservation.UnregisterFromBrokerService");
            IHttpService httpService = ServiceLocator.Instance.GetService<IHttpService>();
            // The headers are read from the request through null-conditional access, so a null
            // request gives null header values rather than throwing at this step.
            var httpRequestMessage = httpService.GenerateRequest(UpdateClientServiceBaseUrl, "api/Broker/UnRegister", (object) unregisterFromBrokerServiceRequest, HttpMethod.Post, new List<Header>()
        {
          new Header("app-name", (object) unregisterFromBrokerServiceRequest?.AppName),
          new Header("x-brarito-activityid", (object) unregisterFromBrokerServiceRequest?.MessageId.ToString())
        });
            var response = await httpService.SendRequestAsync<HttpResponseMessage>(httpRequestMessage, null, "UnregisterFromBrokerService", "c:\\build\\Brarito.Rental.Services\\UpdateClientService\\Reservation\\UpdateClientServiceReservation.cs", (object) unregisterFromBrokerServiceRequest, true, true);

            // Uses the same mapping as registration: a missing response gives StatusCode 0 and
            // Success false.
            return new UnregisterFromBrokerServiceResponse()
            {
                StatusCode = response != null ? (int) response.StatusCode : default(int),
                Success = response?.IsSuccessStatusCode ?? false
            };
        }
    }
}
