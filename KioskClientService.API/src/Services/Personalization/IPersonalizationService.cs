/*
 * An empty interface that declares no members for implementers to provide.
 */
namespace KioskClientService.API.Services.Personalization
{
    public interface IPersonalizationService
    {
    }
}
