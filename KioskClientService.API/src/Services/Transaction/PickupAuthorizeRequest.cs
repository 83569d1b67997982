/*
 * Authorization request for a pickup, adding the reservation reference number and whether the cart
 * was modified.
 */
using KioskClientService.API.App;

namespace KioskClientService.API.Services.Transaction
{
    public class PickupAuthorizeRequest : AuthorizeRequest
    {
        public long ReferenceNumber { get; set; }

        public bool CartWasModified { get; set; }
    }
}
