/*
 * Bundles a subscription product with the action to run on continue.
 */
using Brarito.Rental.Model.KioskProduct;
using System;

namespace Brarito.Rental.Services.Controllers
{
    public class SubscriptionSignUpConfirmationViewParameters
    {
        public System.Action ContinueAction { get; set; }
        public ISubscriptionProduct SubscriptionProduct { get; set; }
    }
}
