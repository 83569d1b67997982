/*
 * Asks the update client service, asynchronously, for any pending configuration changes.
 */
using System.Threading.Tasks;

namespace Brarito.Rental.Model.UpdateClientService.Configuration
{
    public interface IUpdateClientServiceConfiguration
    {
        Task<GetConfigurationChangesResponse> GetConfigurationChanges();
    }
}
