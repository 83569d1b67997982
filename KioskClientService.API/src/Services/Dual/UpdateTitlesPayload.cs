/*
 * Request body for refreshing selected titles on one partner kiosk. Both the kiosk id and a
 * non-empty title list are validated before use, and Scrub hands the whole object to ToJson.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using KioskClientService.API.App;
using KioskClientService.API.Validation;

namespace KioskClientService.API.Services.Dual
{
    public class UpdateTitlesPayload : IMessageScrub
    {
        [Required]
        [NotDefault]
        public long DualKioskId { get; set; }

        [Required]
        [NotEmptyEnumerable]
        public List<long> TitleIds { get; set; } = new List<long>();

        public object Scrub()
        {
            return this.ToJson();
        }
    }
}
