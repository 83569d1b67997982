/*
 * Posts a kiosk client lifecycle event to the kiosk data service; the enum lists the start and
 * stop stages that are reported.
 */
using System.Threading.Tasks;
using KioskClientService.API.App;

namespace KioskClientService.API.Services.Analytics.KioskDataService
{
    public enum KioskClientEvent
    {
        ServiceStarted,
        ServiceStarting,
        ServiceStopped,
        ServiceStopping,
    }

    public interface IKioskDataServiceClient
    {
        Task<APIResponse<AnalyticsResponse>> PostKioskClientEvent(KioskClientEventRequest request);
    }
}
