/*
 * Holds a list of MerchStatusUpdate entries. Scrub returns full JSON only when there is exactly
 * one entry and otherwise returns a count, such as "3 orders found" or "0 orders found".
 */
using System.Collections.Generic;
using KioskClientService.API.App;
using Newtonsoft.Json;

namespace KioskClientService.API.Services.Inventory.API
{
    public class MerchandStatusUpdateRequest: List<MerchStatusUpdate>, IMessageScrub
    {
        public MerchandStatusUpdateRequest()
        {
        }

        /// <summary>
        /// A null sequence leaves the list empty instead of throwing.
        /// </summary>
        public MerchandStatusUpdateRequest(IEnumerable<MerchStatusUpdate> list)
        {
            if (list != null)
            {
                this.AddRange(list);
            }
        }

        public object Scrub()
        {
            return this.Count == 1 ? JsonConvert.SerializeObject(this) : $"{this.Count} orders found";
        }
    }
}
