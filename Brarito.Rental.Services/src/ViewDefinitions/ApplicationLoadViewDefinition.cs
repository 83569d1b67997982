/*
 * Declares the application_load_view view definition, naming its control and marking it active,
 * with each IViewDefinition member forwarded to the base class.
 */
using System;
using Brarito.KioskEngine.ComponentModel;
using Brarito.KioskEngine.Environment;

namespace Brarito.Rental.Services.ViewDefinitions
{
    /// <summary>
    /// Defines the presentation of the Kiosk on load.
    /// </summary>
    [ViewDefinition( ViewName = "application_load_view" )]
    public class ApplicationLoadViewDefinition : BaseViewDefinition, IViewDefinition
    {
        /// <summary>
        /// Initializes a new instance of the ApplicationLoadViewDefinition class.
        /// </summary>
        public ApplicationLoadViewDefinition()
        {
            // Matches the ViewName given in the attribute on the class.
            base.ViewName = "application_load_view";
            base.ActiveFlag = true;
            base.ControlName = "ApplicationLoadView";
        }

        /// <summary>
        /// Explicit interface members return the values set on the base class.
        /// </summary>
        string IViewDefinition.ViewName => base.ViewName;

        bool IViewDefinition.ActiveFlag => base.ActiveFlag;

        bool IViewDefinition.IsStartOverView => base.IsStartOverView;

        bool IViewDefinition.IsMaintenanceModeView => base.IsMaintenanceModeView;

        string IViewDefinition.ControlName => base.ControlName;

        /// <summary>
        /// No enter or leave handlers are assigned here, so these return whatever the base class
        /// holds.
        /// </summary>
        Action<IViewFrameInstance> IViewDefinition.OnEnter => base.OnEnter;

        Action<IViewFrameInstance> IViewDefinition.OnLeave => base.OnLeave;

        bool IViewDefinition.Clear => base.Clear;
    }
}
