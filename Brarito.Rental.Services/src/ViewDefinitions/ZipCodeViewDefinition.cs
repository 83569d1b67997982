/*
 * Registers zip_code_view with the ZipCodeView control and hands its controller a string callback
 * taken from the frame's ZipCodeViewParameter.
 */
namespace Brarito.Rental.Services.ViewDefinitions
{
    using Brarito.KioskEngine.ComponentModel;
    using Brarito.KioskEngine.Environment;
    using Brarito.Rental.Services.Controllers;
    using System;

    [ViewDefinition(ViewName = "zip_code_view")]
    public class ZipCodeViewDefinition : BaseViewDefinition, IViewDefinition
    {
        public ZipCodeViewDefinition()
        {
            this.ViewName = "zip_code_view";
            this.ActiveFlag = true;
            this.ControlName = "ZipCodeView";
            this.Clear = false;
            // When the parameter is absent or not a ZipCodeViewParameter, the controller receives
            // a null ContinueAction.
            this.OnEnter = (Action<IViewFrameInstance>) (viewFrameInstance => ZipCodeViewController.ConfigureZipCodeView((viewFrameInstance.Parameter as ZipCodeViewParameter)?.ContinueAction));
            this.OnLeave = (Action<IViewFrameInstance>) (viewFrameInstance => ZipCodeViewController.OnLeave(viewFrameInstance));
        }
    }
}
