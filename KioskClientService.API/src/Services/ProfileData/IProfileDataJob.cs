/*
 * Marks the profile data job as a Coravel invocable and adds no members.
 */
using Coravel.Invocable;

namespace KioskClientService.API.Services.ProfileData
{
    public interface IProfileDataJob : IInvocable
    {
    }
}
