/*
 * Registers the internal title_details_dev_view, bound to TitleDetailsDevView. Its entry handler
 * configures the view through TitleDevDetailsController without reading any frame parameter.
 */
namespace Brarito.Rental.Services.ViewDefinitions
{
    using Brarito.KioskEngine.ComponentModel;
    using Brarito.KioskEngine.Environment;
    using Brarito.Rental.Services.Controllers;
    using System;

    [ViewDefinition(ViewName = "title_details_dev_view")]
    internal class TitleDevDetailsDefenition : BaseViewDefinition, IViewDefinition
    {
        public TitleDevDetailsDefenition()
        {
            this.ViewName = "title_details_dev_view";
            this.ActiveFlag = true;
            this.ControlName = "TitleDetailsDevView";
            this.Clear = false;
            // No OnLeave is assigned.
            this.OnEnter = (Action<IViewFrameInstance>) (viewFrameInstance => TitleDevDetailsController.ConfigureView());
        }
    }
}
