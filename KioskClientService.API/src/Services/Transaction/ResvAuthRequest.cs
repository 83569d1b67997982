/*
 * Authorization request extended with a text reference number.
 */
namespace KioskClientService.API.Services.Transaction
{
    public class ResvAuthRequest : AuthorizeRequest
    {
        public string ReferenceNumber { get; set; }
    }
}
