/*
 * Kiosk version payload mapping names to version strings. Scrub returns the full object as
 * indented JSON.
 */
using System;
using System.Collections.Generic;
using KioskClientService.API.App;

namespace KioskClientService.API.Models.DataModels
{
    /// <inheritdoc />
    public class KioskVersionRequest : KioskBaseRequest
    {
        public DateTime CreatedOn { get; set; }

        public string CreatedOnLocal { get; set; }

        /// <summary>
        /// Left null unless a caller or deserialisation sets it.
        /// </summary>
        public IDictionary<string, string> Versions { get; set; }

        /// <inheritdoc />
        public override object Scrub()
        {
            return this.ToJsonIndented();
        }
    }
}
