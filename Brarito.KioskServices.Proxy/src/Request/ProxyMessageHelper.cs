using System;
using Brarito.KioskEngine.ComponentModel;
using Brarito.Rental.Model;
using Brarito.Rental.Model.KioskClientService.Transactions;
using Brarito.Rental.Model.Promotion;
using Brarito.Rental.Model.ShoppingCart;
using Brarito.Rental.Services;
using Brarito.Rental.Services.KioskClientService.Transactions;

namespace Brarito.KioskServices.Proxy.Request
{
    /// <summary>
    /// The card, cart and time-zone parts of the merchant services' messages: the same as the rental checkout's
    /// messages to the kiosk client service (033), which builds them.
    /// </summary>
    public static class ProxyMessageHelper
    {
        public static CreditCard GetCreditCardData(IShoppingSession session, bool includeTrack2)
        {
            return KioskClientServiceTransaction.GetCreditCardData(session, includeTrack2);
        }

        public static MessageShoppingCart CreateShoppingCart(Guid sessionId)
        {
            return ShoppingCartMessageHelper.CreateShoppingCart(sessionId);
        }

        public static MessageShoppingCart CreateShoppingCart(string sessionId)
        {
            return CreateShoppingCart(new Guid(sessionId));
        }

        /// <summary>
        /// The cart of a reconcile.
        /// </summary>
        public static MessageShoppingCart CreateShoppingCart(IRentalShoppingCart cart, IPromotion promotion)
        {
            return ShoppingCartMessageHelper.CreateShoppingCart(cart, promotion, false);
        }

        public static string CalcUtcOffset(DateTime now)
        {
            return KioskClientServiceTransaction.CalcUtcOffset(now);
        }
    }
}
