/*
 * Request body naming the title ids to check against the partner kiosk's cached stock. Its
 * validation attributes require a non-empty list, and Scrub hands the whole object to ToJson.
 */
using KioskClientService.API.App;
using KioskClientService.API.Validation;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace KioskClientService.API.Services.Dual
{
    public class InStockInOtherPayload : IMessageScrub
    {
        [Required]
        [NotEmptyEnumerable]
        public ICollection<long> TitleIds { get; set; } = new List<long>();

        public object Scrub()
        {
            return this.ToJson();
        }
    }
}
