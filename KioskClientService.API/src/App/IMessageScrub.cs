/*
 * Contract for producing a display form of a message; implementers here return JSON.
 */
namespace KioskClientService.API.App
{
    public interface IMessageScrub
    {
        object Scrub();
    }
}
