/*
 * Registers the please-wait view and binds it to the PleaseWaitView control. Entering hands the
 * frame's parameter to PleaseWaitController as PleaseWaitParameters, while leaving passes the
 * whole frame instance.
 */
using Brarito.KioskEngine.ComponentModel;
using Brarito.KioskEngine.Environment;
using Brarito.Rental.Services.Controllers;
using Brarito.Rental.UI.Views;

namespace Brarito.Rental.Services.ViewDefinitions
{
    /// <summary>Definition object for view</summary>
    [ViewDefinition(ViewName = "please_wait_view")]
    public class PleaseWaitDefinition : BaseViewDefinition, IViewDefinition
    {
        /// <summary>default ctor</summary>
        public PleaseWaitDefinition()
        {
            this.ViewName = "please_wait_view";
            this.ActiveFlag = true;
            this.ControlName = "PleaseWaitView";
            // A null frame, or a parameter that is not PleaseWaitParameters, arrives at
            // ConfigureView as null.
            this.OnEnter = viewFrameInstance => PleaseWaitController.ConfigureView(viewFrameInstance?.Parameter as PleaseWaitParameters);
            this.OnLeave = viewFrameInstance => PleaseWaitController.OnLeave(viewFrameInstance);
        }
    }
}
