using KioskClientService.API.App;
using System.Collections.Generic;

namespace KioskClientService.API.Services.ProductGroup
{
    /// <summary>
    /// List of product group ids that logs only its count when scrubbed.
    /// </summary>
    public class ScrubbedProductGroupIds : List<long>, IMessageScrub
    {
        /// <summary>
        /// Remove drops only the first match, so a duplicated 0 or 1139 stays in the list.
        /// </summary>
        public void VerifyNoInvalidProductGroupIds()
        {
            Remove(0);    // Special code, do not pass to cache service
            Remove(1139); // Special code do not pass to cache service
        }

        public object Scrub()
        {
            return string.Format("count: {0}", Count);
        }
    }
}
