/*
 * Supplies derived client services with a base URL read from the located IConfiguration on every
 * access, or null when none is registered.
 */
namespace Brarito.Rental.Services.UpdateClientService
{
    using Brarito.Core;
    using Brarito.Rental.Model;
    using Brarito.Rental.Services.KioskClientService;

    public class BaseUpdateClientService : BaseClientService
    {
        protected string UpdateClientServiceBaseUrl => ServiceLocator.Instance.GetService<IConfiguration>()?.UpdateClientServiceBaseUrl;
    }
}
