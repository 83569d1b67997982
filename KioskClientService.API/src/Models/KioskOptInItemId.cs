/*
 * Customer answer to an opt-in prompt: No is 0, Yes is 1, Timeout is 2.
 */
namespace KioskClientService.API.Models
{
    public enum KioskOptInItemId
    {
        No,
        Yes,
        Timeout
    }
}
