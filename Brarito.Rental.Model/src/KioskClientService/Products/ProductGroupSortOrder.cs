using System.Collections.Generic;

namespace Brarito.Rental.Model.KioskClientService.Products
{
    /// <summary>
    /// Product groups in the order the kiosk client service ranks them, with their forecast rents.
    /// </summary>
    public class ProductGroupSortOrder
    {
        public int SortOrderType { get; set; }

        public List<SortOrder> SortOrders { get; set; } = new List<SortOrder>();
    }

    public class SortOrder
    {
        public long ProductGroupId { get; set; }

        public int ForecastedRents { get; set; }

        public int Position { get; set; }
    }
}
