/*
 * Client that posts data update requests to the update client service and returns its record
 * changes.
 */
using System.Net.Http;
using System.Threading.Tasks;
using KioskClientService.API.App;
using KioskClientService.API.Services.ProfileData;
using Microsoft.Extensions.Options;
using Serilog;

namespace KioskClientService.API.Services.UpdateClientServiceApi
{
    public class UpdateClientServiceClient : IUpdateClientServiceClient
    {
        private readonly IHttpService _httpService;
        private readonly AppSettings _appSettings;

        public UpdateClientServiceClient(IHttpService httpService, IApplicationSettings applicationSettings)
        {
            _httpService = httpService;
            // The AppSettings object is captured here, and each later request reads
            // UpdateClientServiceUrl from it.
            _appSettings = applicationSettings.AppSettings;
        }

        public async Task<APIResponse<GetRecordChangesResponse>> GetRecordChanges<T>(DataUpdateRequest request)
        {
            // POSTs the request to api/dataupdate/changes under UpdateClientServiceUrl and returns
            // the wrapped response unchanged.
            var response = await _httpService.SendRequest<GetRecordChangesResponse>(_appSettings.UpdateClientServiceUrl,
                "api/dataupdate/changes", request, HttpMethod.Post, null, true);
            return response;
        }
    }
}
