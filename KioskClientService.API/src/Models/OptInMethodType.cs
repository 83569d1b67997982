/*
 * How a customer opts in. Numbering starts at 1, so the default 0 names no member.
 */
namespace KioskClientService.API.Models
{
    public enum OptInMethodType
    {
        EmailAddress = 1,
        PhoneNumber = 2
    }
}
