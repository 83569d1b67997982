/*
 * Registers upsell_view with the UpsellView control. Entry configures the view for the title type
 * carried by a ShowUpsellViewParameter, and leaving runs the controller's cleanup.
 */
namespace Brarito.Rental.Services.ViewDefinitions
{
    using Brarito.KioskEngine.ComponentModel;
    using Brarito.KioskEngine.Environment;
    using Brarito.Rental.Model.KioskProduct;
    using Brarito.Rental.Services.Controllers;
    using Brarito.Rental.UI.Views;
    using System;

    [ViewDefinition(ViewName = "upsell_view")]
    public class UpsellViewDefinition : BaseViewDefinition, IViewDefinition
    {
        public UpsellViewDefinition()
        {
            this.ViewName = "upsell_view";
            this.ActiveFlag = true;
            this.Clear = false;
            this.ControlName = "UpsellView";
            this.OnEnter = (Action<IViewFrameInstance>) (viewFrameInstance =>
            {
                ShowUpsellViewParameter parameter = viewFrameInstance.Parameter as ShowUpsellViewParameter;
                // With no parameter, or one of another type, the view is left unconfigured.
                if (parameter == null)
                    return;
                UpsellViewController.ConfigureUpsellView(parameter.TitleType);
            });
            // Cleanup runs on every leave, whether or not entry configured the view.
            this.OnLeave = (Action<IViewFrameInstance>) (viewFrameInstance => UpsellViewController.CleanupUpsellView());
        }
    }
}
