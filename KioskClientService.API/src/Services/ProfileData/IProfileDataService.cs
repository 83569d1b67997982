/*
 * Declares profile data operations: trigger or schedule a product data update, add products by id,
 * fetch the data instance (optionally reloaded from files), and check for pending updates.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace KioskClientService.API.Services.ProfileData
{
    public interface IProfileDataService
    {
        Task<TriggerProductDataUpdateResponse> TriggerProductDataUpdate();

        Task ExecuteScheduledDataUpdateIfNeeded();

        Task<AddDataRecordResponse<Product>> AddProducts(List<long> productIds);

        Task<GetProfileDataInstanceResponse> GetProfileDataInstance(bool refreshFromFiles = false);

        GetProfileDataInstancePendingUpdateResponse HasPendingUpdates();
    }
}
