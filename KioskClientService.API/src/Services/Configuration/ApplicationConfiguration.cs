/*
 * Supplies fixed ad locations to preload, as one general list and as lists keyed by view name.
 * Each property builds a new collection on every read, so a caller that changes the result does
 * not affect later reads.
 */
using System.Collections.Generic;

namespace KioskClientService.API.Services.Configuration
{
    using Ads = KioskClientService.API.Ads;

    public class ApplicationConfiguration : IApplicationConfiguration
    {
        public List<Ads.AdLocation> AdsToPreload
        {
            get
            {
                return new List<Ads.AdLocation>()
                {
                    Ads.AdLocation.TitleDetail,
                    Ads.AdLocation.Welcome
                };
            }
        }

        /// <summary>
        /// Only two view names have entries, and keys use the default case-sensitive string
        /// comparison, so a view name in any other casing finds nothing.
        /// </summary>
        public Dictionary<string, List<Ads.AdLocation>> AdsToPreloadByView
        {
            get
            {
                return new Dictionary<string, List<Ads.AdLocation>>()
                {
                    { "zip_code_view", new List<Ads.AdLocation>(){ Ads.AdLocation.TALRONOR } },
                    { "talronor_view", new List<Ads.AdLocation>(){ Ads.AdLocation.Vending } }
                };
            }
        }
    }
}
