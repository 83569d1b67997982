/*
 * Registers the animated_disc_return view, binding it to its user control and running its
 * controller's configuration when the view is entered; IViewDefinition members are exposed by
 * forwarding to the base class.
 */
using System;
using Brarito.KioskEngine.ComponentModel;
using Brarito.KioskEngine.Environment;
using Brarito.Rental.Services.Controllers;

namespace Brarito.Rental.Services.ViewDefinitions
{
    /// <summary>
    /// View definition for the Animated Disc Return
    /// </summary>
    [ViewDefinition(ViewName = "animated_disc_return")]
    public class AnimatedDiscReturnDefinition : BaseViewDefinition, IViewDefinition
    {
		public AnimatedDiscReturnDefinition()
        {
            base.ViewName = "animated_disc_return";
            base.ActiveFlag = true;
            base.ControlName = "AnimatedDiscReturnViewUserControl";

			// The frame instance passed in is ignored; configuration goes through the controller's
			// static method.
			base.OnEnter = viewFrameInstance => {
				AnimatedDiscReturnViewController.ConfigureAnimatedDiscReturnView();
			};
        }

        /// <summary>
        /// Explicit interface members return the values the constructor stored on the base class.
        /// </summary>
        string IViewDefinition.ViewName => base.ViewName;

        bool IViewDefinition.ActiveFlag => base.ActiveFlag;

        bool IViewDefinition.IsStartOverView => base.IsStartOverView;

        bool IViewDefinition.IsMaintenanceModeView => base.IsMaintenanceModeView;

        string IViewDefinition.ControlName => base.ControlName;

        Action<IViewFrameInstance> IViewDefinition.OnEnter => base.OnEnter;

        Action<IViewFrameInstance> IViewDefinition.OnLeave => base.OnLeave;

        bool IViewDefinition.Clear => base.Clear;
    }
}
