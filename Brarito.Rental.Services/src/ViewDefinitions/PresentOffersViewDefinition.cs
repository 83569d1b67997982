using System;
using Brarito.KioskEngine.ComponentModel;
using Brarito.KioskEngine.Environment;
using Brarito.Rental.Services.Controllers;
using Brarito.Rental.UI.Views;

namespace Brarito.Rental.Services.ViewDefinitions
{
    /// <summary>
    /// Defines the Present Offers View.
    /// </summary>
    [ViewDefinition(ViewName = "PresentOffersView")]
    public class PresentOffersViewDefinition : BaseViewDefinition, IViewDefinition
    {
        #region Construction
        /// <summary>
        /// Defines a new instance of the <see cref="PresentOffersViewDefinition" />
        /// </summary>
        public PresentOffersViewDefinition()
        {
            // This view uses the PascalCase name for both the view and the attribute, unlike the
            // snake_case names elsewhere; lookups must use this exact string.
            ViewName = "PresentOffersView";
            ActiveFlag = true;
            ControlName = "PresentOffersView";
            // Clear is true, so current content is cleared on entry to this view.
            Clear = true;
            // The "as" cast means a missing frame, a null parameter or a parameter of any other
            // type all reach ConfigureView as null, so the controller must handle a null
            // PresentOffersViewInfo.
            OnEnter = (viewFrameInstance) => PresentOffersViewController.ConfigureView(viewFrameInstance?.Parameter as PresentOffersViewInfo);
            // Leaving takes no parameter, so it runs the same way regardless of how the view was
            // entered.
            OnLeave = (viewFrameInstance) => PresentOffersViewController.LeaveView();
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
