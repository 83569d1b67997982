using Brarito.Core;
using Brarito.Rental.Model;
using Brarito.Rental.Model.DataService;

namespace Brarito.Rental.Services.KioskClientService
{
    /// <summary>
    /// Base class for all KioskClientService service Implementations.
    /// </summary>
    public class BaseKioskClientService : BaseClientService
    {
        /// <summary>
        /// Null when no IConfiguration service is registered.
        /// </summary>
        protected string KioskClientServiceBaseUrl => ServiceLocator.Instance.GetService<IConfiguration>()?.KioskClientServiceBaseUrl;
    }
}
