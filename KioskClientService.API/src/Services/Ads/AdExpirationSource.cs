/*
 * Which side triggered an ad expiration: the controller or the client service.
 */
namespace KioskClientService.API.Services.Ads
{
    public enum AdExpirationSource
    {
        Controller,
        ClientService,
    }
}
