/*
 * Contract for posting one kiosk client event to the kiosk data service and getting an analytics
 * response back.
 */
using KioskClientService.API.App;
using KioskClientService.API.Services.Analytics.KioskDataService;

namespace KioskClientService.API.Services.Analytics
{
    public interface IKioskDataServiceClient
    {
        System.Threading.Tasks.Task<APIResponse<AnalyticsResponse>> PostKioskClientEvent(KioskClientEventRequest request);

    }
}
