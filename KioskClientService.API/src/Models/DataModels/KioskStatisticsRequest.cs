/*
 * Kiosk statistics payload carrying named string values. Scrub serialises every field, the map
 * included, as indented JSON.
 */
using System;
using System.Collections.Generic;
using KioskClientService.API.App;

namespace KioskClientService.API.Models.DataModels
{
    /// <inheritdoc />
    public class KioskStatisticsRequest : KioskBaseRequest
    {
        public DateTime CreatedOn { get; set; }

        public string CreatedOnLocal { get; set; }

        /// <summary>
        /// Nothing here assigns it, so it is null until set.
        /// </summary>
        public IDictionary<string, string> Statistics { get; set; }

        /// <inheritdoc />
        public override object Scrub()
        {
            return this.ToJsonIndented();
        }
    }
}
