/*
 * Registers the sign-in view and binds it to the SignInView control. Entry passes the frame's
 * parameter to SignInViewController as SignInViewParameters, and leave calls LeaveView without
 * arguments.
 */
using Brarito.KioskEngine.ComponentModel;
using Brarito.KioskEngine.Environment;
using Brarito.Rental.Services.Controllers;

namespace Brarito.Rental.Services.ViewDefinitions
{
    /// <summary>Definition object for view</summary>
    [ViewDefinition(ViewName = "sign_in_view")]
    public class SignInViewDefinition : BaseViewDefinition, IViewDefinition
    {
        /// <summary>default ctor</summary>
        public SignInViewDefinition()
        {
            this.ViewName = "sign_in_view";
            this.ActiveFlag = true;
            this.ControlName = "SignInView";
            // The frame is dereferenced directly, so a non-null frame is expected. A parameter of
            // another type still arrives as null through `as`.
            this.OnEnter = viewFrameInstance => SignInViewController.ConfigureSignInView(viewFrameInstance.Parameter as SignInViewParameters);
            this.OnLeave = viewFrameInstance => SignInViewController.LeaveView();
        }
    }
}
