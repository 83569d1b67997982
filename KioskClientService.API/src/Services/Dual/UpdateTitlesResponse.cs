/*
 * Result of a title update, holding the counts returned by the proxy API keyed by title id.
 */
using KioskClientService.API.App;
using System.Collections.Generic;

namespace KioskClientService.API.Services.Dual
{
    public class UpdateTitlesResponse : ApiBaseResponse
    {
        public Dictionary<long, int> TitlesCount { get; set; } = new Dictionary<long, int>();

        public override object Scrub()
        {
            return this.ToJson();
        }
    }
}
