/*
 * Marks the configuration job as a Coravel invocable and adds no members.
 */
using Coravel.Invocable;

namespace KioskClientService.API.Services.Configuration
{
    public interface IConfigurationJob : IInvocable
    {
    }
}
