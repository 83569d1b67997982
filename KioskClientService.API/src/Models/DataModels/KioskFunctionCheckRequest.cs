/*
 * Result of a kiosk function check: when it was made, the user name, and a text outcome for each
 * hardware or driver test. Scrub returns the full object as indented JSON.
 */
using System;
using KioskClientService.API.App;

namespace KioskClientService.API.Models.DataModels
{
    /// <inheritdoc />
    public class KioskFunctionCheckRequest : KioskBaseRequest
    {
        public DateTime CreatedOn { get; set; }

        public string CreatedOnLocal { get; set; }

        /// <summary>
        /// ReportTime is kept apart from CreatedOn. Both are DateTime values, while CreatedOnLocal
        /// is kept as a string.
        /// </summary>
        public DateTime ReportTime { get; set; }

        public string UserName { get; set; }

        public string InitTest { get; set; }

        public string TrackTest { get; set; }

        public string VendDoor { get; set; }

        public string VerticalSlot { get; set; }

        public string CameraDriver { get; set; }

        public string SnapDecode { get; set; }

        public string TouchScreenDriver { get; set; }

        /// <inheritdoc />
        public override object Scrub()
        {
            return this.ToJsonIndented();
        }
    }
}
