/*
 * Registers the control-panel login screen, bound to the ControlPanelLoginView control. Both the
 * entry hook and the exit hook read the frame's Parameter as LoginInfo and pass it to
 * ControlPanelViewController.
 */
using Brarito.KioskEngine.ComponentModel;
using Brarito.KioskEngine.Environment;
using Brarito.Rental.Services.Controllers;
using Brarito.Rental.UI.Views;

namespace Brarito.Rental.Services.ViewDefinitions
{
    [ViewDefinition(ViewName = "control_panel_login_view")]
    public class ControlPanelDefinitions : BaseViewDefinition, IViewDefinition
    {
        public ControlPanelDefinitions()
        {
            ViewName = "control_panel_login_view";
            ActiveFlag = true;
            ControlName = "ControlPanelLoginView";
            // The as-cast means a null frame, or a Parameter that is not a LoginInfo, gives the
            // controller null.
            OnEnter = viewFrameInstance=>ControlPanelViewController.ConfigureLoginView(viewFrameInstance?.Parameter as LoginInfo);
            // Leaving casts the Parameter again in the same way, so the closing step also receives
            // null when it does not match.
            OnLeave = viewFrameInstance=>ControlPanelViewController.ClosingLoginView(viewFrameInstance?.Parameter as LoginInfo);
        }

        string IViewDefinition.ViewName => ViewName;

        bool IViewDefinition.ActiveFlag => ActiveFlag;

        bool IViewDefinition.IsStartOverView => IsStartOverView;

        bool IViewDefinition.IsMaintenanceModeView => IsMaintenanceModeView;

        string IViewDefinition.ControlName => ControlName;

        System.Action<IViewFrameInstance> IViewDefinition.OnEnter => OnEnter;

        System.Action<IViewFrameInstance> IViewDefinition.OnLeave => OnLeave;

        /// <summary>
        /// Clear is not assigned in this constructor, so this returns the base value.
        /// </summary>
        bool IViewDefinition.Clear => Clear;
    }
}
