/*
 * Declares the inventory service layer. It fetches all current merchandizing orders, updates their
 * statuses, passes on sync, disc action and disc fraud requests, and counts titles across kiosks.
 * Unlike IInventoryApiClient, its order query takes no date or type.
 */
using KioskClientService.API.Services.Inventory.Models;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading.Tasks;

namespace KioskClientService.API.Services.Inventory
{
    public interface IInventoryService
    {
        Task<GetMerchandizingOrdersResponse> GetAllCurrentMerchandizingOrders();

        Task<UpdateMerchandizingStatusResponse> UpdateMerchandizingStatus(List<MerchandStatusUpdate> updates);
        Task<InventoryResponse> Sync(InventorySnapshotRequest request);
        Task<InventoryResponse> DiscAction(DiscActionRequest request);
        Task<InventoryResponse> DiscFraud(DiscFraudRequest request);
        Task<KioskTitlesCountResponse> KioskTitlesCount(KiosksAndTitlesPayload payload);
    }

    /// <summary>
    /// StringEnumConverter makes Json.NET write and read these values by name, such as "Fill",
    /// instead of the number 2. Numbering starts at 1, so the default value 0 has no named member.
    /// </summary>
    [JsonConverter(typeof(StringEnumConverter))]
    public enum MerchandizingOrderType
    {
        [Description("RebalancingExtract")]
        RebalancingExtract = 1,

        [Description("Fill")]
        Fill = 2,

        [Description("ThinningExtract")]
        ThinningExtract = 3
    }

    
}
