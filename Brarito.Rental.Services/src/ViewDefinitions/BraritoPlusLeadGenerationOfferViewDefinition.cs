/*
 * Registers the lead generation offer screen with the kiosk engine. The constructor fills the
 * BaseViewDefinition members, and explicit IViewDefinition getters return those values to the
 * engine. Entering the view hands the frame's parameter to the controller's configure call, and
 * leaving it runs the controller's leave call.
 */
using Brarito.KioskEngine.ComponentModel;
using Brarito.KioskEngine.Environment;
using Brarito.Rental.Services.Controllers;
using Brarito.Rental.UI.Views;

namespace Brarito.Rental.Services.ViewDefinitions
{
    /// <summary>
    /// The attribute's view name and the one assigned in the constructor are the same literal;
    /// changing only one makes the attribute and IViewDefinition.ViewName disagree.
    /// </summary>
    [ViewDefinition(ViewName = "brarito_plus_lead_generation_offer_view")]
    public class BraritoPlusLeadGenerationOfferViewDefinition : BaseViewDefinition, IViewDefinition
    {
        public BraritoPlusLeadGenerationOfferViewDefinition()
        {
            ViewName = "brarito_plus_lead_generation_offer_view";
            ActiveFlag = true;
            ControlName = "BraritoPlusLeadGenerationOfferView";
            // Neither ?. nor as throws: a null frame, or a parameter of another type, reaches the
            // controller as a null argument.
            OnEnter = viewFrameInstance => BraritoPlusLeadGenerationOfferViewController.ConfigureBraritoPlusLeadGenerationOfferView(viewFrameInstance?.Parameter as BraritoPlusLeadGenerationOfferViewParameters);
            OnLeave = viewFrameInstance => BraritoPlusLeadGenerationOfferViewController.LeaveBraritoPlusLeadGenerationOfferView();
        }

        /// <summary>
        /// Each explicit getter below is reachable only through an IViewDefinition reference and
        /// returns the matching base member unchanged.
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
        /// so they report whatever BaseViewDefinition holds.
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
