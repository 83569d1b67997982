/*
 * Request body naming the partner kiosk to refresh; Scrub hands the whole object to ToJson.
 */
using KioskClientService.API.App;
using KioskClientService.API.Validation;
using System.ComponentModel.DataAnnotations;

namespace KioskClientService.API.Services.Dual
{
    public class RefreshPayload : IMessageScrub
    {
        /// <summary>
        /// Required alone cannot reject a missing long, which binds as 0, so NotDefault is applied
        /// alongside it.
        /// </summary>
        [Required]
        [NotDefault]
        public long DualKioskId { get; set; }

        public object Scrub()
        {
            return this.ToJson();
        }
    }
}
