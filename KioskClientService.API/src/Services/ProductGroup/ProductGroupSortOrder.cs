/*
 * Persistable product group sort order filled from an inventory API result. CopyFrom replaces the
 * current entries and numbers them in source order.
 */
using KioskClientService.API.Services.App;
using System.Collections.Generic;

namespace KioskClientService.API.Services.ProductGroup
{
    public class ProductGroupSortOrder : IPersistentData
    {
        /// <summary>
        /// Starting with an empty list lets CopyFrom call Clear without a null check.
        /// </summary>
        public ProductGroupSortOrder()
        {
            SortOrders = new List<SortOrder>();
        }

        public int SortOrderType { get; set; }
        public List<SortOrder> SortOrders { get; set; }

        public void CopyFrom(Inventory.API.GetProductGroupSortOrder pgo)
        {
            SortOrderType = pgo.ProductGroupSortOrderType;
            SortOrders.Clear();
            // Positions are 1-based and follow the source order, so three groups become 1, 2 and
            // 3; ForecastedRents is copied but does not affect the order.
            var position = 1;
            pgo.ProductGroupSortOrders.ForEach(x => SortOrders.Add(new SortOrder()
                {
                    ProductGroupId = x.ProductGroupId,
                    ForecastedRents = x.ForecastedRents,
                    Position = position++
                })
            );
        }
    }

    public class SortOrder
    {
        public int ProductGroupId { get; set; }
        public int ForecastedRents { get; set; }
        public int Position { get; set; }
    }
}
