/*
 * Gift card authorization request with exactly the members and masking of AuthorizeRequest.
 */
namespace KioskClientService.API.Services.Transaction
{
    public class GCAuthRequest : AuthorizeRequest
    {
       
    }
}
