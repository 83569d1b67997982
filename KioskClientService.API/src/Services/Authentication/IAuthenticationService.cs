using System.Threading.Tasks;
using KioskClientService.API.Models.KioskModels;

namespace KioskClientService.API.Services.Authentication
{
    /// <summary>
    /// Authenticates store assoc login to domain
    /// </summary>
    public interface IAuthenticationService
    {
        /// <summary>
        /// The request carries the password; log it only through Scrub.
        /// </summary>
        Task<KioskAuthenticateResponse> Authenticate(KioskAuthenticateRequest request);
    }
}
