/*
 * Picks, from registered IAdService instances, the first whose runtime type is exactly T.
 */
using System.Collections.Generic;
using System.Linq;

namespace KioskClientService.API.Ads
{
    public static class AdServiceExtensions
    {
        /// <summary>
        /// Subclasses of T don't match; returns null when nothing matches.
        /// </summary>
        public static IAdService GetImplementation<T>(this IEnumerable<IAdService> services) =>
            services.FirstOrDefault(service => service.GetType() == typeof(T));
    }
}
