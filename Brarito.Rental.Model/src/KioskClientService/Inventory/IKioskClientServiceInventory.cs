/*
 * Declares the merchandizing-order calls: fetching current orders, sending status updates, and
 * replaying queued updates from a raw byte payload. Title counting across kiosks comes in a
 * blocking and a Task form.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Brarito.Rental.Model.KioskClientService.Inventory
{
    public partial interface IKioskClientServiceInventory
    {
        IGetMerchandizingOrdersResponse GetCurrentMerchandizingOrders();

        IUpdateMerchandizingStatusResponse SendMerchandizingStatusUpdates(List<MerchStatusUpdate> updates);

        IDictionary<string, object> ProcessQueuedMerchandStatusUpdates(byte[] payload);

        IKioskTitlesCountResponse KioskTitlesCount(long sourceKioskId, List<long> kioskIds, List<long> titleIds);

        Task<IKioskTitlesCountResponse> KioskTitlesCountAsync(long sourceKioskId, List<long> kioskIds, List<long> titleIds);
    }
}
