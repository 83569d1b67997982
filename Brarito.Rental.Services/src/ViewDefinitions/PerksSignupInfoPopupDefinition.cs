/*
 * Registers the perks sign-up info popup with the kiosk engine. The constructor fills the
 * BaseViewDefinition members, and explicit IViewDefinition getters return them. Entering the view
 * calls the controller's parameterless ConfigureView.
 */
using Brarito.KioskEngine.ComponentModel;
using Brarito.KioskEngine.Environment;
using Brarito.Rental.Services.Controllers;

namespace Brarito.Rental.Services.ViewDefinitions
{
    /// <summary>
    /// The attribute's view name and the constructor's ViewName are the same literal; editing one
    /// alone makes them disagree.
    /// </summary>
    [ViewDefinition(ViewName = "perks_signup_info_popup_view")]
    public class PerksSignupInfoPopupDefinition : BaseViewDefinition, IViewDefinition
    {
        public PerksSignupInfoPopupDefinition()
        {
            ViewName = "perks_signup_info_popup_view";
            ActiveFlag = true;
            // Clear is set explicitly rather than left to BaseViewDefinition, so
            // IViewDefinition.Clear reports false for this view.
            Clear = false;
            ControlName = "PerksSignUpInfoPopupView";
            // The frame instance is ignored, so any parameter supplied when opening the popup has
            // no effect on its configuration.
            OnEnter = viewFrameInstance => PerksSignUpInfoPopupViewController.ConfigureView();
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

        /// <summary>
        /// OnLeave is never assigned in the constructor, so this returns whatever
        /// BaseViewDefinition holds.
        /// </summary>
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
