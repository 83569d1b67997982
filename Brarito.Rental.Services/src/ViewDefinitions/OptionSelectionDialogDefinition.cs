/*
 * Registers the option-selection dialog, bound to the OptionSelectionDialog control, with Clear
 * set to false. OptionSelectionDialogController configures the dialog from the frame's parameter
 * and is told when the dialog is left.
 */
using Brarito.KioskEngine.ComponentModel;
using Brarito.KioskEngine.Environment;
using Brarito.Rental.Services.Controllers;
using Brarito.Rental.UI.Views;

namespace Brarito.Rental.Services.ViewDefinitions
{
    [ViewDefinition(ViewName = "option_selection_dialog_view")]
    public class OptionSelectionDialogDefinition : BaseViewDefinition, IViewDefinition
    {
        public OptionSelectionDialogDefinition()
        {
            ViewName = "option_selection_dialog_view";
            ActiveFlag = true;
            ControlName = "OptionSelectionDialog";
            // Set to false explicitly, as the popup definitions also do, while apply_promo_view
            // sets it to true.
            Clear = false;
            // A direct cast with plain member access: a null frame throws NullReferenceException,
            // and a Parameter of another type throws InvalidCastException. The as-casts in the
            // other definitions give null in those cases.
            OnEnter = viewFrameInstance => OptionSelectionDialogController.ConfigureDialog((OptionSelectionDialogInfo) viewFrameInstance.Parameter);
            // The frame is ignored when the dialog is left.
            OnLeave = viewFrameInstance => OptionSelectionDialogController.LeaveDialog();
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
