/*
 * Declares an asynchronous dashboard client that authenticates with email and password and lists
 * venues as untyped objects wrapped in APIResponse.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using KioskClientService.API.App;

namespace KioskClientService.API.Vistar
{
    public interface IVistarDashboardClient
    {
        Task<APIResponse<VistarAuthenticateResponse>> Authenticate(string email, string password);
        Task<APIResponse<List<object>>> GetAllVenues();
    }
}
