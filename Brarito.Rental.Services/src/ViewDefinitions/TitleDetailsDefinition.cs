namespace Brarito.Rental.Services.ViewDefinitions
{
    using Brarito.KioskEngine.ComponentModel;
    using Brarito.KioskEngine.Environment;
    using Brarito.Rental.Services.Controllers;
    using System;

    /// <summary>
    /// The attribute's ViewName and the one set in the constructor carry the same string, so a
    /// rename has to touch both.
    /// </summary>
    [ViewDefinition(ViewName = "product_detail_view")]
    public class TitleDetailsDefinition : BaseViewDefinition, IViewDefinition
    {
        public TitleDetailsDefinition()
        {
            this.ViewName = "product_detail_view";
            this.ActiveFlag = true;
            this.ControlName = "TitleDetailsView";
            // Clear is false here, as it is on the other title detail screens; the text club, vend
            // and TALRONOR definitions never set it.
            this.Clear = false;
            this.OnEnter = (Action<IViewFrameInstance>) (viewFrameInstance => TitleDetailsController.ConfigureView());
            this.OnLeave = (Action<IViewFrameInstance>) (viewFrameInstance => TitleDetailsController.OnLeave(viewFrameInstance));
        }
    }
}
