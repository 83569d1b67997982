/*
 * Registers the apply-promo screen with the kiosk engine by name, binds it to the ApplyPromoView
 * control, and sends entering and leaving to static methods on ApplyPromoViewController. The
 * explicit interface members only hand back the base-class values that the constructor sets.
 */
using Brarito.KioskEngine.ComponentModel;
using Brarito.KioskEngine.Environment;
using Brarito.Rental.Services.Controllers;
using Brarito.Rental.UI.Views;

namespace Brarito.Rental.Services.ViewDefinitions
{
    [ViewDefinition(ViewName = "apply_promo_view")]
    public class ApplyPromoViewDefinition : BaseViewDefinition, IViewDefinition
    {
        public ApplyPromoViewDefinition()
        {
            // This name repeats the one in the attribute, so changing one without the other leaves
            // the two out of step.
            ViewName = "apply_promo_view";
            ActiveFlag = true;
            ControlName = "ApplyPromoView";
            Clear = true;
            // If the frame is null or its Parameter is not an ApplyPromoInfo, the controller gets
            // null instead of an exception being thrown here.
            OnEnter = viewFrameInstance => ApplyPromoViewController.ConfigureApplyPromoView(viewFrameInstance?.Parameter as ApplyPromoInfo);
            // The frame is ignored, so leaving needs no parameter.
            OnLeave = viewFrameInstance => ApplyPromoViewController.LeaveApplyPromoView();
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
