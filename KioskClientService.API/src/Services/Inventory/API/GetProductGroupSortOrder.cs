/*
 * Holds the product group sort order returned by the inventory API: a sort type and a list of
 * group ids with forecasted rents. Scrub returns a JSON string with only the type and the list
 * count, not the entries.
 */
using KioskClientService.API.App;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace KioskClientService.API.Services.Inventory.API
{
    public class GetProductGroupSortOrder : IMessageScrub
    {
        public GetProductGroupSortOrder()
        {
        }

        public int ProductGroupSortOrderType { get; set; }
        public List<ProductGroupSortOrder> ProductGroupSortOrders { get; set; }

        public object Scrub()
        {
            return JsonConvert.SerializeObject(new {ProductGroupSortOrderType, Count = ProductGroupSortOrders.Count});
        }
    }

    public class ProductGroupSortOrder
    {
        public int ProductGroupId { get; set; }
        public int ForecastedRents { get; set; }
    }

}
