using System;
using Brarito.KioskEngine.ComponentModel;
using Brarito.KioskEngine.Environment;
using Brarito.Rental.Services.Controllers;

namespace Brarito.Rental.Services.ViewDefinitions
{
    /// <summary>
    /// Defines the Multi Disc Vend View.
    /// </summary>
    [ViewDefinition(ViewName = "multi_disc_vend_view")]
    public class MultiDiscVendViewDefinition : BaseViewDefinition, IViewDefinition
    {
        #region Construction
        /// <summary>
        /// Defines a new instance of the <see cref="MultiDiscVendViewDefinition" />
        /// </summary>
        public MultiDiscVendViewDefinition()
        {
            // Clear is not set, so it keeps its BaseViewDefinition value.
            ViewName = "multi_disc_vend_view";
            ActiveFlag = true;
            ControlName = "MultiDiscVendView";
            // Unlike the other definitions, there is no null-conditional: a null frame instance
            // throws a NullReferenceException, while a parameter that is not an Action arrives as
            // null, so ConfigureView must tolerate a null callback.
            OnEnter = viewFrameInstance => MultiDiscVendViewController.ConfigureView(viewFrameInstance.Parameter as Action);
            // The exit handler ignores the frame, so leaving never depends on the parameter.
            OnLeave = viewFrameInstance => MultiDiscVendViewController.LeaveView();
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
