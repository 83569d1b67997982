/*
 * Registers the Brarito Plus info popup, binding the name "brarito_plus_info_popup_view" to the
 * BraritoPlusInfoPopupView control with Clear set to false.
 */
using Brarito.KioskEngine.ComponentModel;
using Brarito.KioskEngine.Environment;
using Brarito.Rental.Services.Controllers;

namespace Brarito.Rental.Services.ViewDefinitions
{
    [ViewDefinition(ViewName = "brarito_plus_info_popup_view")]
    public class BraritoPlusInfoPopupViewDefinition : BaseViewDefinition
    {
        public BraritoPlusInfoPopupViewDefinition()
        {
            ViewName = "brarito_plus_info_popup_view";
            ActiveFlag = true;
            ControlName = "BraritoPlusInfoPopupView";
            Clear = false;
            // The frame instance is ignored, and no leave hook is set, so the controller gets no
            // input on entry.
            OnEnter = viewFrameInstance => BraritoPlusInfoPopupViewController.ConfigureBraritoPlusInfoPopupView();
        }
    }
}
