/*
 * Registers the return view and binds it to the ReturnView control. ReturnViewController
 * configures the view on entry without arguments and receives the full frame instance on leave.
 */
using Brarito.KioskEngine.ComponentModel;
using Brarito.KioskEngine.Environment;
using Brarito.Rental.Services.Controllers;

namespace Brarito.Rental.Services.ViewDefinitions
{
    /// <summary>Definition object for view</summary>
    [ViewDefinition(ViewName = "return_view")]
    public class ReturnViewDefinition : BaseViewDefinition, IViewDefinition
    {
        /// <summary>default ctor</summary>
        public ReturnViewDefinition()
        {
            this.ViewName = "return_view";
            this.ActiveFlag = true;
            this.ControlName = "ReturnView";
            // The frame parameter is not read on entry, so anything passed when navigating here
            // goes unused by this handler.
            this.OnEnter = viewFrameInstance => ReturnViewController.ConfigureReturnView();
            this.OnLeave = viewFrameInstance => ReturnViewController.OnLeave(viewFrameInstance);
        }
    }
}
