/*
 * Holds the merchandizing orders list deserialized from the inventory API. Scrub returns full JSON
 * only for a single order; for any other count, including zero, it returns a count string such as
 * "5 orders found".
 */
using KioskClientService.API.App;
using KioskClientService.API.Services.Inventory.Models;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace KioskClientService.API.Services.Inventory.API
{
    public class MerchandizingOrdersResponse : List<MerchandizingOrder>, IMessageScrub
    {
        public MerchandizingOrdersResponse()
        {

        }

        /// <summary>
        /// A null list gives an empty response instead of throwing.
        /// </summary>
        public MerchandizingOrdersResponse(List<MerchandizingOrder> orders)
        {
            if (orders != null)
            {
                this.AddRange(orders);
            }
        }

        public object Scrub()
        {
            return this.Count == 1 ? JsonConvert.SerializeObject(this) : $"{this.Count} orders found";

        }
    }
}
