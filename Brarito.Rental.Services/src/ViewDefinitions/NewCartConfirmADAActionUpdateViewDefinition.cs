using System;
using Brarito.KioskEngine.ComponentModel;
using Brarito.KioskEngine.Environment;
using Brarito.Rental.Model.Promotion;
using Brarito.Rental.Services.Controllers;

namespace Brarito.Rental.Services.ViewDefinitions
{
    /// <summary>
    /// Defines the New Cart Confirm ADA Action Update View.
    /// </summary>
    [ViewDefinition(ViewName = "new_cart_confirm_ada_action_update_view")]
    public class NewCartConfirmADAActionUpdateViewDefinition : BaseViewDefinition, IViewDefinition
    {
        #region Construction
        /// <summary>
        /// Defines a new instance of <see cref="NewCartConfirmADAActionUpdateViewDefinition"/>
        /// </summary>
        public NewCartConfirmADAActionUpdateViewDefinition()
        {
            // This name repeats the attribute value above; a mismatch between the two would
            // register the view under one name while it reports another.
            ViewName = "new_cart_confirm_ada_action_update_view";
            ActiveFlag = true;
            ControlName = "NewCartConfirmADAActionUpdateView";
            // Clear is set false explicitly, so existing content stays in place when this view
            // opens, presumably layered over the cart screen.
            Clear = false;
            // The hard cast has no null-conditional: a null frame instance throws a
            // NullReferenceException, and a parameter that is not a CustomerOffer throws an
            // InvalidCastException, so callers must always navigate here with a CustomerOffer.
            OnEnter = (viewFrameInstance) => NewCartConfirmADAActionUpdateViewController.ConfigureView(
                (CustomerOffer) viewFrameInstance.Parameter);
            // Leaving ignores the frame instance entirely, so it never fails on a null frame or
            // parameter.
            OnLeave = (viewFrameInstance) => NewCartConfirmADAActionUpdateViewController.LeaveView();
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
