/*
 * Registers the phone-and-PIN view with the kiosk engine and binds it to the PhoneAndPinView
 * control. Its enter and leave events go to static methods of PhoneAndPinViewController, and both
 * receive the frame's parameter cast to PhoneAndPinInfo.
 */
using Brarito.Rental.Services.Controllers;
using Brarito.Rental.UI.Views;

namespace Brarito.Rental.Services.ViewDefinitions
{
    using Brarito.KioskEngine.ComponentModel;
    using Brarito.KioskEngine.Environment;

    /// <summary>Definition object for view</summary>
    [ViewDefinition(ViewName = "phone_and_pin_view")]
    public class PhoneAndPinDefinition : BaseViewDefinition, IViewDefinition
    {
        /// <summary>default ctor</summary>
        public PhoneAndPinDefinition()
        {
            // Kept identical to the name given in the ViewDefinition attribute above.
            this.ViewName = "phone_and_pin_view";
            this.ActiveFlag = true;
            this.ControlName = "PhoneAndPinView";
            // Because of the null-conditional and `as`, a missing frame or a parameter of another
            // type reaches the controller as null instead of throwing here.
            this.OnEnter = viewFrameInstance => PhoneAndPinViewController.ConfigurePhoneAndPinView(viewFrameInstance?.Parameter as PhoneAndPinInfo);
            this.OnLeave = viewFrameInstance => PhoneAndPinViewController.LeavePhoneAndPinView(viewFrameInstance?.Parameter as PhoneAndPinInfo);
        }
    }
}
