using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using KioskClientService.API.App;
using KioskClientService.API.Validation;

namespace KioskClientService.API.Services.Inventory.Models
{
    /// <summary>
    /// Used to determine a count of titles at the kiosk locations
    /// Example:
    /// {
    ///  "MessageId": "e8076993-05a3-4b93-844f-83c84ab6278e",
    ///  "SourceKioskId" : 4020,
    ///  "KioskIds": [4020],
    ///  "TitleIds": [3470]
    /// }
    /// </summary>
    public class KiosksAndTitlesPayload : IMessageScrub
    {
        /// <summary>
        /// NotDefault rejects an all-zero Guid, so a real correlation id is required.
        /// </summary>
        [Required]
        [NotDefault]
        public Guid MessageId { get; set; }

        [Required]
        [NotDefault]
        public long SourceKioskId { get; set; }

        public object Scrub() => this.ToJson();

        /// <summary>
        /// At least one kiosk id is required; TitleIds has no such check and may be empty.
        /// </summary>
        [Required]
        [NotEmptyEnumerable]
        public List<long> KioskIds { get; set; } = new List<long>();

        public List<long> TitleIds { get; set; } = new List<long>();

        
    }
}
