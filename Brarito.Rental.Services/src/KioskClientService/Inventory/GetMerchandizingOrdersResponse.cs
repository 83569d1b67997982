/*
 * Response type carrying a list of merchandizing orders, plus the common fields it inherits from
 * BaseResponse.
 */
using System.Collections.Generic;
using Brarito.Rental.Model;
using Brarito.Rental.Model.KioskClientService.Inventory;

namespace Brarito.Rental.Services.KioskClientService.Inventory
{
    public class GetMerchandizingOrdersResponse : BaseResponse, IGetMerchandizingOrdersResponse
    {
        public List<MerchandizingOrder> MerchandizingOrders { get; set; }
    }
}
