using System.Threading.Tasks;
using KioskClientService.API.App;
using KioskClientService.API.Services.ProxyApi;

namespace KioskClientService.API.Services.CustomerProfile
{
    /// <summary>
    /// Calls to the CustomerProfile API if it is configured.
    /// </summary>
    public interface ICustomerProfileService
    {
        Task<APIResponse<CustomerProfileKioskLoginResponse>> Login(CustomerProfileLoginRequest request);
    }
}
