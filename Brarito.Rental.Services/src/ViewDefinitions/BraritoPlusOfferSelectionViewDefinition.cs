/*
 * Registers the offer selection screen with the kiosk engine. The constructor fills the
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
    [ViewDefinition(ViewName = "brarito_plus_offer_selection_view")]
    public class BraritoPlusOfferSelectionViewDefinition : BaseViewDefinition, IViewDefinition
    {
        public BraritoPlusOfferSelectionViewDefinition()
        {
            ViewName = "brarito_plus_offer_selection_view";
            ActiveFlag = true;
            ControlName = "BraritoPlusOfferSelectionView";
            // The frame instance is ignored, so any parameter supplied when navigating here has no
            // effect on how the view is configured.
            OnEnter = viewFrameInstance => BraritoPlusOfferSelectionViewController.ConfigureView();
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
