/*
 * Defaults to status 200 and carries the orders for the kiosk. Scrub returns full JSON only for
 * exactly one order; a null list reports "0 orders found", and other sizes report their count.
 */
using System.Collections.Generic;
using KioskClientService.API.App;
using Microsoft.AspNetCore.Http;

namespace KioskClientService.API.Services.Inventory
{
    public class GetMerchandizingOrdersResponse : BaseResponse, IMessageScrub
    {
        public GetMerchandizingOrdersResponse() : base(StatusCodes.Status200OK)
        {
            
        }

        public GetMerchandizingOrdersResponse(int statusCode) : base(statusCode)
        {
        }

        public List<MerchandizingOrder> MerchandizingOrders { get; set; }

        public override object Scrub()
        {
            return MerchandizingOrders?.Count == 1 ? this.ToJson() : $"{MerchandizingOrders?.Count ?? 0} orders found";
        }
    }
}
