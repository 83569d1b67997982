/*
 * Sends kiosk data of seven kinds; each takes a KioskBaseRequest and returns an APIResponse of
 * KioskDataResponse. The DataClientMethod delegate has that same signature, so any of the send
 * methods can be passed around as one value.
 */
using System.Threading.Tasks;
using KioskClientService.API.App;
using KioskClientService.API.Models.DataModels;

namespace KioskClientService.API.Services.Data
{
    /// <summary>
    /// Matches every IDataClient method, e.g. DataClientMethod m = client.SendVersions;
    /// </summary>
    public delegate Task<APIResponse<KioskDataResponse>> DataClientMethod(KioskBaseRequest request);

    public interface IDataClient
    {
        Task<APIResponse<KioskDataResponse>> SendVersions(KioskBaseRequest request);

        Task<APIResponse<KioskDataResponse>> SendStatistics(KioskBaseRequest request);

        Task<APIResponse<KioskDataResponse>> SendProperties(KioskBaseRequest request);

        Task<APIResponse<KioskDataResponse>> SendKioskAlert(KioskBaseRequest request);

        Task<APIResponse<KioskDataResponse>> SendAuditEvent(KioskBaseRequest request);

        Task<APIResponse<KioskDataResponse>> SendKioskEvents(KioskBaseRequest request);

        Task<APIResponse<KioskDataResponse>> SendKioskFunctionCheck(KioskBaseRequest request);
    }
}
