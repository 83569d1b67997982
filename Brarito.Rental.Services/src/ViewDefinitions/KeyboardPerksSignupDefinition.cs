using System;
using Brarito.KioskEngine.ComponentModel;
using Brarito.KioskEngine.Environment;

namespace Brarito.Rental.Services.ViewDefinitions
{
    /// <summary>
    /// Defines the Keyboard Perks Signup View.
    /// </summary>
    [ViewDefinition(ViewName = "keyboard_perks_signup_view")]
    public class KeyboardPerksSignupDefinition : BaseViewDefinition, IViewDefinition
    {
        #region Construction
        /// <summary>
        /// Defines a new instance of the <see cref="KeyboardPerksSignupDefinition" />
        /// </summary>
        public KeyboardPerksSignupDefinition()
        {
            // The view name must match the ViewDefinition attribute's ViewName exactly, since the
            // two are declared separately and nothing here ties them together.
            ViewName = "keyboard_perks_signup_view";
            ActiveFlag = true;
            ControlName = "KeyboardPerksSignupView";
            // The null-conditional passes a null parameter to the controller when no frame
            // instance is given, so ConfigureView receives the raw parameter uncast and must
            // handle null or any type.
            OnEnter = (viewFrameInstance) => Controllers.KeyboardViewController.ConfigureView(viewFrameInstance?.Parameter);
            // Closing receives the same frame parameter as entry, so the controller can tidy up
            // against whatever object the view was opened with; a null frame yields a null
            // parameter.
            OnLeave = (viewFrameInstance) => Controllers.KeyboardViewController.ClosingView(viewFrameInstance?.Parameter);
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
