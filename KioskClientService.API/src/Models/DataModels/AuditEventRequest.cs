/*
 * Audit entry sent as a kiosk data request. Scrub returns indented JSON of its own fields plus the
 * inherited message and kiosk ids.
 */
using System;
using KioskClientService.API.App;

namespace KioskClientService.API.Models.DataModels
{
    /// <inheritdoc />
    public class AuditEventRequest : KioskBaseRequest
    {
        public DateTime LogDate { get; set; }

        public string CreatedOnLocal { get; set; }

        public string EventType { get; set; }

        public string Username { get; set; }

        public string Message { get; set; }

        public string Source { get; set; }

        /// <inheritdoc />
        public override object Scrub()
        {
            // An anonymous object is serialised instead of this one. Username is the only value
            // changed, by the string extension called with 1, 1. SendToTable is not included.
            return new
            {
                this.MessageId,
                this.KioskId,
                this.LogDate,
                this.CreatedOnLocal,
                this.EventType,
                Username = this.Username.ObfuscateStringData(1, 1), 
                this.Message,
                this.Source
            }.ToJsonIndented();
        }
    }
}
