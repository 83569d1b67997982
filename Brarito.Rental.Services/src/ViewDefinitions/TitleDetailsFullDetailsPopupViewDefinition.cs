/*
 * Registers the full-details popup for a title, bound to TitleDetailsFullDetailsPopupView. On
 * entry it passes the frame's TitleDetailsFullDetailsPopupViewInfo parameter to its controller.
 */
namespace Brarito.Rental.Services.ViewDefinitions
{
    using Brarito.KioskEngine.ComponentModel;
    using Brarito.KioskEngine.Environment;
    using Brarito.Rental.Services.Controllers;
    using Brarito.Rental.UI.Views;
    using System;

    [ViewDefinition(ViewName = "title_details_full_details_popup_view")]
    public class TitleDetailsFullDetailsPopupViewDefinition : BaseViewDefinition, IViewDefinition
    {
        public TitleDetailsFullDetailsPopupViewDefinition()
        {
            this.ViewName = "title_details_full_details_popup_view";
            this.ActiveFlag = true;
            this.ControlName = "TitleDetailsFullDetailsPopupView";
            this.Clear = false;
            // No leave handler is set. A null frame, or a parameter of another type, is passed on
            // as null.
            this.OnEnter = (Action<IViewFrameInstance>) (viewFrameInstance => TitleDetailsFullDetailsPopupViewController.ConfigureTitleDetailsFullDetailsPopupView((viewFrameInstance != null ? viewFrameInstance.Parameter : (object) null) as TitleDetailsFullDetailsPopupViewInfo));
        }
    }
}
