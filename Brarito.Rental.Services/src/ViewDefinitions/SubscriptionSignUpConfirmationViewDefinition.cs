/*
 * Registers the subscription sign-up confirmation view, binds it to the
 * SubscriptionSignUpConfirmationView control, and configures it on entry from the frame's
 * parameter.
 */
using Brarito.KioskEngine.ComponentModel;
using Brarito.KioskEngine.Environment;
using Brarito.Rental.Services.Controllers;

namespace Brarito.Rental.Services.ViewDefinitions
{
    /// <summary>Definition object for view</summary>
    [ViewDefinition(ViewName = "subscription_sign_up_confirmation_view")]
    public class SubscriptionSignUpConfirmationViewDefinition : BaseViewDefinition, IViewDefinition
    {
        /// <summary>default ctor</summary>
        public SubscriptionSignUpConfirmationViewDefinition()
        {
            this.ViewName = "subscription_sign_up_confirmation_view";
            this.ActiveFlag = true;
            this.ControlName = "SubscriptionSignUpConfirmationView";
            // Parameter is read without a null check, so the frame must be non-null; `as` turns a
            // parameter of any other type into null. No OnLeave handler is assigned.
            this.OnEnter = viewFrameInstance => SubscriptionSignUpConfirmationViewController.ConfigureSubscriptionSignUpConfirmationView(viewFrameInstance.Parameter as SubscriptionSignUpConfirmationViewParameters);
        }
    }
}
