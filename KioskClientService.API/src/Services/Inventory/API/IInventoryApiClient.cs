/*
 * Declares the client for the remote inventory API. It covers merchandizing orders filtered by
 * date and optional type, merchandizing status updates, product group sort order, and inventory
 * sync, disc action and disc fraud calls.
 */
using KioskClientService.API.App;
using KioskClientService.API.Services.Inventory.Models;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace KioskClientService.API.Services.Inventory.API
{
    public interface IInventoryApiClient
    {
        Task<APIResponse<MerchandizingOrdersResponse>> GetMerchandizingOrders(DateTime orderDate, MerchandizingOrderType? orderType);

        Task<APIResponse<MerchandStatusUpdateResponse>> UpdateMerchandizingStatuses(List<MerchandStatusUpdate> updates);

        /// <summary>
        /// The merchandizing and sort order calls wrap their results in APIResponse, while the
        /// three inventory calls return InventoryResponse directly.
        /// </summary>
        Task<APIResponse<GetProductGroupSortOrder>> GetProductGroupOrder(int productGroupOrderType);
        Task<InventoryResponse> Sync(InventorySnapshotRequest request);
        Task<InventoryResponse> DiscAction(DiscActionRequest request);
        Task<InventoryResponse> DiscFraud(DiscFraudRequest request);
    }
}
