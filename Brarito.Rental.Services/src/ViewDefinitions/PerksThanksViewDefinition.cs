/*
 * Registers the perks thank-you screen with the kiosk engine. The constructor fills the
 * BaseViewDefinition members, and explicit IViewDefinition getters return them. On entry, the
 * frame's parameter is read as PerksThanksInfo and passed to the controller's ConfigureView.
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
    [ViewDefinition(ViewName = "perks_thanks_view")]
    public class PerksThanksViewDefinition : BaseViewDefinition, IViewDefinition
    {
        public PerksThanksViewDefinition()
        {
            ViewName = "perks_thanks_view";
            ActiveFlag = true;
            ControlName = "PerksThanksView";
            // Neither ?. nor as throws: a null frame, or a parameter that is not PerksThanksInfo,
            // reaches ConfigureView as null.
            OnEnter = viewFrameInstance => PerksThanksViewController.ConfigureView(viewFrameInstance?.Parameter as PerksThanksInfo);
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
