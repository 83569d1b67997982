using System.Threading.Tasks;
using KioskClientService.API.App;

namespace KioskClientService.API.Services.Campaigns
{
    
    /// <summary>
    /// Campaigns are containers for different content: Titles, ad assets, and ads. 
    /// A campaign is used to configure what time a kiosk displays this content.
    /// </summary>
    public interface ICampaignService
    {
        /// <summary>
        /// Request new campaigns if the timeout cache has been exceeded
        /// </summary>
        /// <returns></returns>
        Task<ApiBaseResponse> RefreshIfNeeded();

        /// <summary>
        /// Request new campaigns
        /// </summary>
        /// <returns></returns>
        Task<ApiBaseResponse> Refresh();

        /// <summary>
        /// Fetches the in-cart campaign content.
        /// </summary>
        Task<GetInCartResponse> GetInCart();

        /// <summary>
        /// Fetches the start screen content.
        /// </summary>
        Task<GetStartScreenResponse> GetStartScreen();
    }
}
