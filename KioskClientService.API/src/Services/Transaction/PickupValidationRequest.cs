/*
 * Validates one or more reservation references together with a card, and ScrubData masks that card
 * in place when present.
 */
using System.Collections.Generic;

namespace KioskClientService.API.Services.Transaction
{
    public class PickupValidationRequest : MessageBase
    {
        public List<long> ReferenceNumbers { get; set; } = new List<long>();

        public CreditCard CreditCard { get; set; }

        public override void ScrubData()
        {
            base.ScrubData();
            CreditCard?.ScrubData();
        }
    }
}
