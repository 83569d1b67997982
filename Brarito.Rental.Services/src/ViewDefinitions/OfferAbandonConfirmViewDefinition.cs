using System;
using Brarito.KioskEngine.ComponentModel;
using Brarito.KioskEngine.Environment;
using Brarito.Rental.Services.Controllers;
using Brarito.Rental.UI.Views;

namespace Brarito.Rental.Services.ViewDefinitions
{
    /// <summary>
    /// Defines the Offer Abandon Confirm View.
    /// </summary>
    [ViewDefinition(ViewName = "OfferAbandonConfirmView")]
    public class OfferAbandonConfirmViewDefinition : BaseViewDefinition, IViewDefinition
    {
        #region Construction
        /// <summary>
        /// Defines a new instance of the <see cref="OfferAbandonConfirmViewDefinition" />
        /// </summary>
        public OfferAbandonConfirmViewDefinition()
        {
            // The PascalCase view name must match the attribute and every navigation call exactly;
            // it does not follow the snake_case pattern used by other views.
            ViewName = "OfferAbandonConfirmView";
            ActiveFlag = true;
            ControlName = "OfferAbandonConfirmView";
            // Clear is true, so the prior screen's content is removed on entry rather than left
            // beneath this confirmation.
            Clear = true;
            // The null-conditional plus "as" cast turns a missing frame or a
            // non-OfferAbandonConfirmInfo parameter into null rather than an exception, so
            // ConfigureView must accept null.
            OnEnter = (viewFrameInstance) => OfferAbandonConfirmViewController.ConfigureView(viewFrameInstance?.Parameter as OfferAbandonConfirmInfo);
            // The exit handler ignores the frame instance, so no parameter is needed to leave.
            OnLeave = (viewFrameInstance) => OfferAbandonConfirmViewController.LeaveView();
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
