/*
 * Result of an in-stock check: the requested title ids that the cache holds with a positive
 * quantity.
 */
using KioskClientService.API.App;
using System.Collections.Generic;

namespace KioskClientService.API.Services.Dual
{
    public class InStockInOtherResponse : ApiBaseResponse
    {
        public List<long> InStock = new List<long>();

        public override object Scrub()
        {
            return this.ToJson();
        }
    }
}
