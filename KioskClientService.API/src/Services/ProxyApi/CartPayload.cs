/*
 * Request body carrying a kiosk's shopping cart for one customer. It is checked by data
 * annotations and written to logs through Scrub.
 */
using System;
using System.ComponentModel.DataAnnotations;
using KioskClientService.API.App;
using KioskClientService.API.Services.Transaction;
using KioskClientService.API.Validation;

namespace KioskClientService.API.Services.ProxyApi
{
    public class CartPayload:API.App.IMessageScrub
    {
        [NotDefault]
        public Guid MessageId { get; set; }
        [Range(1, int.MaxValue, ErrorMessage = "{0} is not within the valid range of {1} and {2}")]
        public long KioskId { get; set; }
        /// <summary>
        /// RegularExpressionAttribute must match the whole value, so only all-digit strings pass. A
        /// null or empty value also passes.
        /// </summary>
        [RegularExpression("([0-9]+)")]
        public string CustomerProfileNumber { get; set; }
        /// <summary>
        /// This property has no setter and is recomputed from local time on every read, so
        /// serialization records the moment it runs.
        /// </summary>
        public DateTime RentDate => DateTime.Now;
        public ShoppingCart ShoppingCart { get; set; } = new ShoppingCart();
        public object Scrub()
        {
            return this.ToJsonIndented();
        }
    }
}
