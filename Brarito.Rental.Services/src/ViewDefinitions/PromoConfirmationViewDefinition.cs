/*
 * Registers the promo-confirmation screen, bound to the PromoConfirmationView control, with Clear
 * set to false. PromoConfirmationViewController receives the frame's PromoConfirmationInfo on
 * entry and a parameterless call on exit.
 */
using Brarito.KioskEngine.ComponentModel;
using Brarito.KioskEngine.Environment;
using Brarito.Rental.Services.Controllers;
using Brarito.Rental.UI.Views;

namespace Brarito.Rental.Services.ViewDefinitions
{
    [ViewDefinition(ViewName = "promo_confirmation_view")]
    public class PromoConfirmationViewDefinition : BaseViewDefinition, IViewDefinition
    {
        public PromoConfirmationViewDefinition()
        {
            ViewName = "promo_confirmation_view";
            ActiveFlag = true;
            ControlName = "PromoConfirmationView";
            // Set to false explicitly, like the dialog and popup definitions, while
            // apply_promo_view sets it to true.
            Clear = false;
            // A null frame, or a Parameter that is not a PromoConfirmationInfo, reaches the
            // controller as null rather than throwing here.
            OnEnter = viewFrameInstance => PromoConfirmationViewController.ConfigurePromoConfirmationView(viewFrameInstance?.Parameter as PromoConfirmationInfo);
            // The frame is ignored, so leaving needs no parameter.
            OnLeave = viewFrameInstance => PromoConfirmationViewController.LeavePromoConfirmationView();
        }

        string IViewDefinition.ViewName => ViewName;

        bool IViewDefinition.ActiveFlag => ActiveFlag;

        bool IViewDefinition.IsStartOverView => IsStartOverView;

        bool IViewDefinition.IsMaintenanceModeView => IsMaintenanceModeView;

        string IViewDefinition.ControlName => ControlName;

        System.Action<IViewFrameInstance> IViewDefinition.OnEnter => OnEnter;

        System.Action<IViewFrameInstance> IViewDefinition.OnLeave => OnLeave;

        bool IViewDefinition.Clear => Clear;
    }
}
