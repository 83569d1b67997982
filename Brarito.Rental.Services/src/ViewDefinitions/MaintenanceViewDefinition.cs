using System;
using Brarito.KioskEngine.ComponentModel;
using Brarito.KioskEngine.Environment;
using Brarito.Rental.Services.Controllers;

namespace Brarito.Rental.Services.ViewDefinitions
{
    /// <summary>
    /// Defines the Maintenance View.
    /// </summary>
    [ViewDefinition(ViewName = "maintenance_view")]
    public class MaintenanceViewDefinition : BaseViewDefinition, IViewDefinition
    {
        #region Construction
        /// <summary>
        /// Defines a new instance of the <see cref="MaintenanceViewDefinition" />
        /// </summary>
        public MaintenanceViewDefinition()
        {
            // This name must match the attribute; navigation to maintenance mode depends on this
            // exact string.
            ViewName = "maintenance_view";
            ActiveFlag = true;
            // This is the only definition here that sets IsMaintenanceModeView, which marks this
            // view for the engine's maintenance-mode handling.
            IsMaintenanceModeView = true;
            ControlName = "MaintenanceView";
            // The parameter is read as a string via "as", so a missing frame or a non-string
            // parameter reaches ConfigureView as null; the controller must handle a null message.
            OnEnter = (viewFrameInstance) => MaintenanceViewController.ConfigureView(viewFrameInstance?.Parameter as string);
            // Leaving maintenance mode ignores the frame, so it runs the same way however the view
            // was entered.
            OnLeave = (viewFrameInstance) => MaintenanceViewController.LeaveMaintenanceView();
        }
        #endregion

        #region Properties
        /// <summary>
        /// The view's name.
        /// </summary>
        string IViewDefinition.ViewName => ViewName;

        /// <summary>
        /// Determines whether or not the view is active.
        /// </summary>
        bool IViewDefinition.ActiveFlag => ActiveFlag;

        /// <summary>
        /// Determines whether or not the view should be treated as a start over view.
        /// </summary>
        bool IViewDefinition.IsStartOverView => IsStartOverView;

        /// <summary>
        /// Determines whether or not the view should be treated as maintenance_view.
        /// </summary>
        bool IViewDefinition.IsMaintenanceModeView => IsMaintenanceModeView;

        /// <summary>
        /// The control name.
        /// </summary>
        string IViewDefinition.ControlName => ControlName;

        /// <summary>
        /// The user controls load method.
        /// </summary>
        Action<IViewFrameInstance> IViewDefinition.OnEnter => OnEnter;

        /// <summary>
        /// The user controls exit method.
        /// </summary>
        Action<IViewFrameInstance> IViewDefinition.OnLeave => OnLeave;

        /// <summary>
        /// Determines whether or not the view should clear the current content on view entry.
        /// </summary>
        bool IViewDefinition.Clear => Clear;
        #endregion
    }
}
