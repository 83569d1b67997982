using System;
using Brarito.KioskEngine.ComponentModel;
using Brarito.KioskEngine.Environment;
using Brarito.Rental.Services.Controllers;

namespace Brarito.Rental.Services.ViewDefinitions
{
    /// <summary>
    /// Defines the Coming Soon View.
    /// </summary>
    [ViewDefinition(ViewName = "coming_soon_view")]
    public class ComingSoonViewDefinition : BaseViewDefinition, IViewDefinition
    {
        #region Construction
        /// <summary>
        /// Defines a new instance of <see cref="ComingSoonViewDefinition"/>
        /// </summary>
        public ComingSoonViewDefinition()
        {
            // Clear and OnLeave keep their BaseViewDefinition values; nothing runs on exit unless
            // the base supplies a handler.
            ViewName = "coming_soon_view";
            ActiveFlag = true;
            ControlName = "ComingSoonView";
            // Entry ignores the frame and its parameter, so any value passed when navigating here
            // is discarded.
            OnEnter = (viewFrameInstance) => ComingSoonViewController.ConfigureComingSoonView();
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
