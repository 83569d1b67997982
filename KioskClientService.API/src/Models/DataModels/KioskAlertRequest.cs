/*
 * Kiosk alert payload whose Scrub returns the whole object as indented JSON.
 */
using System;
using KioskClientService.API.App;

namespace KioskClientService.API.Models.DataModels
{
    public class KioskAlertRequest : KioskBaseRequest
    {
        private Guid _uniqueId;
        public Guid UniqueId 
        {
            get => _uniqueId;
            // Setting UniqueId, including during deserialisation, also overwrites the inherited
            // MessageId with the same value. Setting MessageId does not change UniqueId.
            set => _uniqueId = MessageId = value;
        }

        public DateTime CreatedOn { get; set; }

        public string CreatedOnLocal { get; set; }

        public int AlertType { get; set; }

        public string SubAlertType { get; set; }

        public string AlertMessage { get; set; }

        /// <inheritdoc />
        public override object Scrub()
        {
            return this.ToJsonIndented();
        }
    }
}
