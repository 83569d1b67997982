/*
 * Registers the swipe view and binds it to the SwipeView control. SwipeViewController configures
 * the view on entry with no arguments and receives the whole frame instance when it is left.
 */
using Brarito.KioskEngine.ComponentModel;
using Brarito.KioskEngine.Environment;
using Brarito.Rental.Services.Controllers;

namespace Brarito.Rental.Services.ViewDefinitions
{
    /// <summary>Definition object for view</summary>
    [ViewDefinition(ViewName = "swipe_view")]
    public class SwipeViewDefinition : BaseViewDefinition, IViewDefinition
    {
        /// <summary>default ctor</summary>
        public SwipeViewDefinition()
        {
            this.ViewName = "swipe_view";
            this.ActiveFlag = true;
            this.ControlName = "SwipeView";
            this.OnEnter = viewFrameInstance => SwipeViewController.ConfigureSwipeView();
            // The frame itself, not its parameter, is handed over, with no null check or cast
            // before the call.
            this.OnLeave = viewFrameInstance => SwipeViewController.LeaveSwipeView(viewFrameInstance);
        }
    }
}
