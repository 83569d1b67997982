using Brarito.KioskEngine.ComponentModel;

namespace Brarito.Rental.Model.UpdateClientService.Configuration
{
    public interface IGetConfigurationChangesResponse
    {
    }

    /// <summary>
    /// The update client service's answer to a request for pending configuration changes.
    /// </summary>
    public class GetConfigurationChangesResponse : ApiServiceBaseResponse<IGetConfigurationChangesResponse>
    {
    }
}
