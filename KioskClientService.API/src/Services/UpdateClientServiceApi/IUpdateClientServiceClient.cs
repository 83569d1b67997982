/*
 * Fetches record changes for a DataUpdateRequest, wrapped in an APIResponse; callers must give T
 * explicitly, since no parameter lets it be inferred.
 */
using KioskClientService.API.Services.ProfileData;
using KioskClientService.API.App;
using System.Threading.Tasks;

namespace KioskClientService.API.Services.UpdateClientServiceApi
{
    public interface IUpdateClientServiceClient
    {
        Task<APIResponse<GetRecordChangesResponse>> GetRecordChanges<T>(DataUpdateRequest request);
    }
}
