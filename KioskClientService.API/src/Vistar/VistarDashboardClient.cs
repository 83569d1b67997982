/*
 * Calls a Vistar dashboard API at the base URL given to the constructor, going through the
 * injected IHttpService. Authenticate posts credentials to "session", and GetAllVenues reads
 * "venue/". Both return the APIResponse from SendRequest as it comes, without checking its status,
 * so callers must inspect it.
 */
using KioskClientService.API.App;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace KioskClientService.API.Vistar
{
    public class VistarDashboardClient : IVistarDashboardClient
    {
        private readonly IHttpService _httpService;
        private readonly string _serviceUrl;
        private ILogger<VistarDashboardClient> _logger;
        public VistarDashboardClient(IHttpService httpService, ILogger<VistarDashboardClient> logger, string serviceUrl)
        {
            this._httpService = httpService;
            this._serviceUrl = serviceUrl;
            this._logger = logger;
        }

        public async Task<APIResponse<VistarAuthenticateResponse>> Authenticate(string email, string password)
        {
            var request = new VistarAuthenticateRequest
            {
                email = email,
                password = password
            };

            // The credentials go in a POST body. The two trailing arguments are passed to
            // SendRequest exactly as shown.
            var response = await this._httpService.SendRequest<VistarAuthenticateResponse>(_serviceUrl, "session", request, HttpMethod.Post, null, true);

            return response;
        }

        public async Task<APIResponse<List<object>>> GetAllVenues()
        {
            // GET with no body. Venues come back as untyped objects, so callers must read the
            // fields themselves.
            var response = await this._httpService.SendRequest<List<object>>(_serviceUrl, "venue/", null, HttpMethod.Get, null, true);
            return response;
        }


    }
}
