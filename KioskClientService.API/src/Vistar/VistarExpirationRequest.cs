/*
 * Carries the Vistar expiration URL to be called.
 */
namespace KioskClientService.API.Vistar
{
    public class VistarExpirationRequest
    {
        public string ExpirationUrl { get; set; }
    }
}
