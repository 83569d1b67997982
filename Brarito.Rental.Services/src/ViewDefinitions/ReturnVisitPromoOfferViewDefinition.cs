/*
 * Registers the return visit promo offer screen with the kiosk engine. The constructor fills the
 * BaseViewDefinition members, and explicit IViewDefinition getters return them. Entering the view
 * passes the frame's parameter to the controller's configure call, and leaving it runs the
 * controller's leave call.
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
    [ViewDefinition(ViewName = "return_visit_promo_offer_view")]
    public class ReturnVisitPromoOfferViewDefinition : BaseViewDefinition, IViewDefinition
    {
        public ReturnVisitPromoOfferViewDefinition()
        {
            ViewName = "return_visit_promo_offer_view";
            ActiveFlag = true;
            ControlName = "ReturnVisitPromoOfferView";
            // Neither ?. nor as throws: a null frame, or a parameter of another type, reaches the
            // controller as a null argument.
            OnEnter = viewFrameInstance => ReturnVisitPromoOfferViewController.ConfigureReturnVisitPromoOfferView(viewFrameInstance?.Parameter as ReturnVisitPromoOfferViewParameters);
            // The leave handler ignores the frame and takes no arguments.
            OnLeave = viewFrameInstance => ReturnVisitPromoOfferViewController.LeaveReturnVisitPromoOfferView();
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
