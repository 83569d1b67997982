/*
 * Authorization response that also carries a gift card summary.
 */
using KioskClientService.API.Services.HttpQueue;

namespace KioskClientService.API.Services.Transaction
{
    public class GCAuthResponse : AuthorizeResponse
    {
        public GiftCardSummary GiftCardSummary { get; set; }

        /// <summary>
        /// Chains to the base 200 constructor and starts with a summary whose Exists is true.
        /// </summary>
        public GCAuthResponse()
        {
            GiftCardSummary = new GiftCardSummary();            
        }
    }
}
