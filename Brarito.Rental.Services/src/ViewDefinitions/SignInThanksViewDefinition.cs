/*
 * Registers the sign-in thank-you screen with the kiosk engine. The constructor fills the
 * BaseViewDefinition members, and explicit IViewDefinition getters return them. Entering the view
 * passes the frame's parameter to ConfigureView, and leaving it calls LeaveView.
 */
using Brarito.KioskEngine.ComponentModel;
using Brarito.KioskEngine.Environment;
using Brarito.Rental.Services.Controllers;
using Brarito.Rental.UI.Views;

namespace Brarito.Rental.Services.ViewDefinitions
{
    /// <summary>
    /// The attribute's view name and the constructor's ViewName are the same literal; editing one
    /// alone makes them disagree.
    /// </summary>
    [ViewDefinition(ViewName = "sign_in_thanks_view")]
    public class SignInThanksViewDefinition : BaseViewDefinition, IViewDefinition
    {
        public SignInThanksViewDefinition()
        {
            ViewName = "sign_in_thanks_view";
            ActiveFlag = true;
            ControlName = "SignInThanksView";
            // Neither ?. nor as throws: a null frame, or a parameter that is not
            // SignInThanksViewParameters, reaches ConfigureView as null.
            OnEnter = viewFrameInstance => SignInThanksViewController.ConfigureView(viewFrameInstance?.Parameter as SignInThanksViewParameters);
            // LeaveView takes no arguments, so the frame passed on leaving is ignored.
            OnLeave = viewFrameInstance => SignInThanksViewController.LeaveView();
        }

        /// <summary>
        /// Explicit getters, reachable only through an IViewDefinition reference, each return the
        /// matching base member.
        /// </summary>
        string IViewDefinition.ViewName
        {
            get
            {
                return ViewName;
            }
        }

        bool IViewDefinition.ActiveFlag
        {
            get
            {
                return ActiveFlag;
            }
        }

        /// <summary>
        /// IsStartOverView, IsMaintenanceModeView and Clear are never assigned in the constructor,
        /// so they report BaseViewDefinition's values.
        /// </summary>
        bool IViewDefinition.IsStartOverView
        {
            get
            {
                return IsStartOverView;
            }
        }

        bool IViewDefinition.IsMaintenanceModeView
        {
            get
            {
                return IsMaintenanceModeView;
            }
        }

        string IViewDefinition.ControlName
        {
            get
            {
                return ControlName;
            }
        }

        System.Action<IViewFrameInstance> IViewDefinition.OnEnter
        {
            get
            {
                return OnEnter;
            }
        }

        System.Action<IViewFrameInstance> IViewDefinition.OnLeave
        {
            get
            {
                return OnLeave;
            }
        }

        bool IViewDefinition.Clear
        {
            get
            {
                return Clear;
            }
        }
    }
}
