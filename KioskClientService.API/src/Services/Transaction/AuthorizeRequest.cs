/*
 * Authorization request that adds optional authorization fields to the base card-and-cart request
 * and can produce a masked JSON copy of itself.
 */
using System;
using KioskClientService.API.App;
using KioskClientService.API.Services.Logging;
using Newtonsoft.Json;
namespace KioskClientService.API.Services.Transaction
{
    public class AuthorizeRequest : BaseAuthorizeRequest
    {
        public bool? AuthAcceptFlag { get; set; }
        public int? AuthRuleId { get; set; }
        public decimal? AuthAmount { get; set; }
        public bool? SkipAuthRule { get; set; }

        public override object Scrub()
        {
            try
            {
                // Round-trips through JSON so ScrubData masks a fresh instance and this request
                // keeps its real card data. A null result returns null, and any exception returns
                // its text instead of throwing.
                var request = JsonConvert.DeserializeObject<AuthorizeRequest>(this.ToJson());
                request?.ScrubData();
                return request != null ? request.ToJsonIndented() : null;
            }
            catch (Exception e)
            {
                return $"Exception in AuthorizeResult.{nameof(Scrub)}: { e}";
            }
        }

        public override void ScrubData()
        {
            base.ScrubData();
        }
    }
}
