using System;
using Brarito.KioskEngine.ComponentModel;
using Brarito.KioskEngine.Environment;
using Brarito.Rental.Services.Controllers;
using Brarito.Rental.UI.Views;

namespace Brarito.Rental.Services.ViewDefinitions
{
    /// <summary>
    /// Defines the Promo Offer Browse View.
    /// </summary>
    [ViewDefinition(ViewName = "promo_offer_browse_view")]
    public class PromoOfferBrowseViewDefinition : BaseViewDefinition, IViewDefinition
    {
        #region Construction
        /// <summary>
        /// Defines a new instance of the <see cref="PromoOfferBrowseViewDefinition" />
        /// </summary>
        public PromoOfferBrowseViewDefinition()
        {
            // The snake_case name here must match the attribute value; the control name differs
            // and is PascalCase.
            ViewName = "promo_offer_browse_view";
            ActiveFlag = true;
            ControlName = "PromoOfferBrowseView";
            // Clear is true, so existing content is cleared when browsing begins.
            Clear = true;
            // A null frame, a null parameter or one that is not a PromoOfferBrowseInfo all reach
            // the controller as null through the "as" cast, never as an exception.
            OnEnter = (viewFrameInstance) => PromoOfferBrowseViewController.ConfigureView(viewFrameInstance?.Parameter as PromoOfferBrowseInfo);
            // Leaving takes nothing from the frame, so it cannot fail on a missing parameter.
            OnLeave = (viewFrameInstance) => PromoOfferBrowseViewController.LeaveView();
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
