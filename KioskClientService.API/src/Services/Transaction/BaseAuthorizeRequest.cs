/*
 * Common authorization request fields: transaction date, card, cart and customer profile number.
 */
using System;
using KioskClientService.API.App;

namespace KioskClientService.API.Services.Transaction
{
    public class BaseAuthorizeRequest : MessageBase
    {
        public DateTime TransactionDate { get; set; }
        public CreditCard CreditCard { get; set; }
        public ShoppingCart ShoppingCart { get; set; }
        public string CustomerProfileNumber { get; set; }

        public override void ScrubData()
        {
            base.ScrubData();
            // Null-conditional, so requests without a card skip masking; the card is masked in
            // place.
            CreditCard?.ScrubData();
        }
    }
}
