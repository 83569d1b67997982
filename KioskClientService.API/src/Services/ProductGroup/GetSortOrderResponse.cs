/*
 * Holds a product group sort order as a response that is marked successful when constructed.
 * CopyFrom fills it from the inventory API's sort order, giving each entry a position, and Scrub
 * gives only a summary of it for logging.
 */
using Newtonsoft.Json;
using KioskClientService.API.App;
using KioskClientService.API.Services.Inventory.API;

namespace KioskClientService.API.Services.ProductGroup
{
    public class GetSortOrderResponse : BaseResponse, IMessageScrub
    {
        public GetSortOrderResponse() : base(200)
        {
            Success = true;
        }

        public ProductGroupSortOrder ProductGroupSortOrder { get; set; }

        public override object Scrub()
        {
            // Logs only the type and the count rather than the full list.
            return new { this.ProductGroupSortOrder.SortOrderType, this.ProductGroupSortOrder.SortOrders.Count };
        }

        public void CopyFrom(GetProductGroupSortOrder pgo)
        {
            // The container is created only when absent, so an existing one is reused.
            if (this.ProductGroupSortOrder == null)
            {
                this.ProductGroupSortOrder = new ProductGroupSortOrder();
            }
            this.ProductGroupSortOrder.SortOrderType = pgo.ProductGroupSortOrderType;
            // Clearing first makes a repeated CopyFrom replace the earlier entries rather than
            // append to them.
            this.ProductGroupSortOrder.SortOrders.Clear();
            int position = 1;
            // Positions follow the order the API returned, starting at 1.
            pgo.ProductGroupSortOrders.ForEach(x => { this.ProductGroupSortOrder.SortOrders.Add(new SortOrder { ProductGroupId = x.ProductGroupId, ForecastedRents = x.ForecastedRents, Position = position++ }); });
        }
    }
}
