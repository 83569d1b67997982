/*
 * Login request for a kiosk, either by name and password or by NT authentication.
 */
using KioskClientService.API.App;

namespace KioskClientService.API.Models.KioskModels
{
    public class KioskAuthenticateRequest : IMessageScrub
    {           
        public string Username { get; set; }

        public string Password { get; set; }

        public long KioskId { get; set; }

        public bool UseNtAuthentication { get; set; }

        /// <inheritdoc />
        public object Scrub()
        {
            // Password is left out entirely. Username is transformed by the string extension
            // called with 1, 1 before the anonymous object is serialised.
            return new
            {
                Username = this.Username.ObfuscateStringData(1, 1), 
                this.KioskId,
                this.UseNtAuthentication

            }.ToJsonIndented();
        }
    }
}
