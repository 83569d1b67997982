/*
 * Kiosk events payload. Scrub serialises an anonymous copy of every field, with KioskEventsData
 * passed through EllipseAt(30) and the rest unchanged.
 */
using System;
using KioskClientService.API.App;

namespace KioskClientService.API.Models.DataModels
{
    /// <inheritdoc />
    public class KioskEventsRequest : KioskBaseRequest
    {
        public DateTime CreatedOn { get; set; }

        public string CreatedOnLocal { get; set; }

        /// <summary>
        /// Raw events text; it is the only field Scrub alters.
        /// </summary>
        public string KioskEventsData { get; set; }

        /// <inheritdoc />
        public override object Scrub()
        {
            return new
            {
                this.CreatedOn, 
                this.CreatedOnLocal,
                KioskEventsData = this.KioskEventsData.EllipseAt(30),
                this.MessageId,
                this.KioskId,
                this.SendToTable
            }.ToJsonIndented();
        }
    }
}
