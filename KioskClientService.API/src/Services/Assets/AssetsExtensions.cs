/*
 * Registers the assets service and gathers the assets referenced by start screens.
 */
using KioskClientService.API.Services.Campaigns;
using KioskClientService.API.Services.ProxyApi;
using Microsoft.Extensions.DependencyInjection;
using System.Collections.Generic;
using System.Linq;

namespace KioskClientService.API.Services.Assets
{
    public static class AssetsExtensions
    {
        /// <summary>
        /// Registered as scoped, so each scope gets its own AssetsService and its folder check.
        /// </summary>
        public static IServiceCollection AddAssetsService(this IServiceCollection services)
        {
            return services.AddScoped<IAssetsService, AssetsService>();
        }

        /// <summary>
        /// Builds the whole set eagerly. For each screen, every StartAsset control's non-null Asset
        /// is added to a HashSet, so assets that Asset equality treats as equal appear once.
        /// </summary>
        internal static IEnumerable<Asset> GetAssets(this IEnumerable<StartScreenDetails> details)
        {
            var result = new HashSet<Asset>();

            foreach (StartScreenDetails detail in details)
            {
                var startAssetControls = detail.Controls.Where(c => c.ControlType == ControlType.StartAsset);
                foreach (var startAssetControl in startAssetControls)
                {
                    if ((startAssetControl as StartAssetControl).Asset != null)
                    {
                        result.Add((startAssetControl as StartAssetControl).Asset);
                    }
                }
            }

            return result;
        }
    }
}
